using System;
using System.Data.SqlClient;
using ralmelio.data;
using Xunit;

namespace ralmelio.tests.Data
{
    public class CommandTests
    {
        [Fact]
        public void CreateInstance_WritesParametersAsLiterals()
        {
            // The parameters are written into the text. Quotes are doubled, a date keeps only the
            // minute (14:07:59 becomes '14:07'), null stays bare and a number is quoted.
            SqlCommand command = Command.CreateInstance(
                "select * from [CMarca] where Nome = @p0 and ModificadoEm >= @p1 and Descricao = @p2 and Sequencia = @p3",
                "D'Ávila", new DateTime(2024, 3, 5, 14, 7, 59), null, 12);

            Assert.Equal("select * from [CMarca] where Nome = 'D''Ávila' and ModificadoEm >= '2024/03/05 14:07' and Descricao = null and Sequencia = '12'", command.CommandText);
            Assert.Empty(command.Parameters);
        }

        [Fact]
        public void CreateInstance_Paged_KeepsAValidSortAndReplacesAnyOther()
        {
            // A sort made only of columns, brackets, dots, desc and commas is kept. Anything else
            // becomes getdate(), while the page index and page size still go as real parameters.
            SqlCommand valid = Command.CreateInstance("select * from [CMarca]", "[UltimoAcompanhamento.Status.Nome] desc, Codigo", 20, 10);
            SqlCommand injected = Command.CreateInstance("select * from [CMarca]", "Nome; drop table [Object]", 20, 10);

            Assert.Contains("row_number() over (order by [UltimoAcompanhamento.Status.Nome] desc, Codigo)", valid.CommandText);
            Assert.Contains("row_number() over (order by getdate())", injected.CommandText);
            Assert.DoesNotContain("drop table", injected.CommandText);
            Assert.Contains("from (select * from [CMarca]) as innercur", injected.CommandText);
            Assert.Equal(20, injected.Parameters["@pageindex"].Value);
            Assert.Equal(10, injected.Parameters["@pagesize"].Value);
        }
    }
}
