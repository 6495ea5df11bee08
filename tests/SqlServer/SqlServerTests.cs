using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using ralmelio.data;
using ralmelio.entities;
using Xunit;

namespace ralmelio.tests.SqlServer
{
    /// <summary>
    /// The tables and view the tests below read and write, made through ralmelio.data.Command on the
    /// database of DefaultConnection (the SQL Server stand-in started by run.sh test).
    /// </summary>
    public class SqlServerTables
    {
        /// <summary>
        /// Fixed keys of the three seeded brands, so tests can name a seeded row and check
        /// references such as CreatedByID.
        /// </summary>
        public static readonly Guid Um = new Guid("5A000000-0000-0000-0000-000000000001");
        public static readonly Guid Dois = new Guid("5A000000-0000-0000-0000-000000000002");
        public static readonly Guid Tres = new Guid("5A000000-0000-0000-0000-000000000003");

        public SqlServerTables()
        {
            // Dropped first so each run of the fixture starts from the same objects and rows,
            // whatever an earlier run left behind.
            Command.ExecuteNonQuery(@"
                drop view if exists [CSqlTestMarca]
                drop table if exists [SqlTestItem]
                drop table if exists [SqlTestMarca]
                drop procedure if exists dbo.GetSqlTestMarca");
            Command.ExecuteNonQuery(@"
                create table [SqlTestMarca] (
                    [ID] uniqueidentifier primary key,
                    [Code] nvarchar(50),
                    [Name] nvarchar(100),
                    [Description] nvarchar(max) null,
                    [Active] bit default '1',
                    [CreatedByID] uniqueidentifier,
                    [CreatedOn] datetime default getdate(),
                    [Rate] decimal(18,4),
                    [Qtty] int)");
            Command.ExecuteNonQuery(@"
                create table [SqlTestItem] (
                    [ID] uniqueidentifier primary key,
                    [MarcaID] uniqueidentifier,
                    [Code] nvarchar(50),
                    [Qtty] decimal(18,2))");
            // The tests read through this view, so rows come back under its Portuguese names.
            // [CriadoPor.ID] has a dot inside its name and must come back as that exact key.
            Command.ExecuteNonQuery(@"
                create view [CSqlTestMarca] as
                select a.[ID], a.[Code] as [Codigo], a.[Name] as [Nome], a.[Description] as [Descricao], a.[Active] as [Ativo],
                       [CriadoPor.ID] = a.[CreatedByID], a.[CreatedOn] as [CriadoEm], a.[Rate] as [Taxa], a.[Qtty] as [Quantidade]
                  from [SqlTestMarca] a");
            // Filters on the view's [Codigo], so the match follows that column's collation.
            Command.ExecuteNonQuery(@"
                create procedure dbo.GetSqlTestMarca @codigo nvarchar(50)
                as
                begin
                    select [ID], [Nome] from [CSqlTestMarca] where [Codigo] = @codigo
                end");

            // CreatedOn is given rather than left to getdate() because the tests compare exact
            // times. Description is never set, so it stays null for the coalesce check.
            string insert = "insert into [SqlTestMarca] ([ID], [Code], [Name], [Active], [CreatedByID], [CreatedOn], [Rate], [Qtty]) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)";
            // The apostrophe in the name goes in as a parameter and must come back unchanged.
            Command.ExecuteNonQuery(insert, Um, "M-01", "Marca d'Um", true, Um, new DateTime(2024, 1, 31, 10, 15, 0), 1.5m, 3);
            // Lower-case code, inactive, with null Rate and Qtty. The case-insensitive matches and
            // the isnull paths depend on this row.
            Command.ExecuteNonQuery(insert, Dois, "m-02", "Marca Dois", false, Um, new DateTime(2024, 2, 29, 23, 59, 0), null, null);
            Command.ExecuteNonQuery(insert, Tres, "M-03", "Outra", true, Dois, new DateTime(2023, 12, 1, 8, 0, 0), 10m, 7);
        }
    }

    /// <summary>In the Database collection: its fixture rebuilds the same database, so these run after it, not beside it.</summary>
    [Collection("Database")]
    public class SqlServerTests : IClassFixture<SqlServerTables>
    {
        [Fact]
        public void ExecuteReader_Paged_ReturnsThePageInSortOrderUnderTheViewsColumnNames()
        {
            // Ordered by Codigo descending without regard to case, the rows are M-03 (1), m-02 (2)
            // and M-01 (3). The arguments 1, 2 must yield rows 2 and 3.
            var rows = Command.ExecuteReader("select a.* from [CSqlTestMarca] a (nolock)", "Codigo desc", 1, 2);

            Assert.Equal(new[] { "m-02", "M-01" }, rows.Select(r => (string)r["Codigo"]));
            // The paging adds a row_number column. It is compared as long because ROW_NUMBER
            // returns bigint.
            Assert.Equal(new object[] { 2L, 3L }, rows.Select(r => r["row_number"]));
            Assert.Equal(SqlServerTables.Um, rows[1]["CriadoPor.ID"]);
            Assert.Equal(new DateTime(2024, 1, 31, 10, 15, 0), rows[1]["CriadoEm"]);
            Assert.Equal(1.5m, rows[1]["Taxa"]);
            Assert.Equal(true, rows[1]["Ativo"]);
            Assert.Contains("CriadoPor.ID", rows[0].Keys.ToList());
        }

        [Fact]
        public void ExecuteScalar_CountsIgnoringCaseInLikeAndEquals()
        {
            // Written with no spaces around from, the table name or where. 'm-0%' matches all
            // three codes regardless of case, and only M-01 and M-03 are active, so the count is
            // 2.
            object count = Command.ExecuteScalar("select count(0)from[SqlTestMarca](nolock)where[Code] like @p0 and [Active] = @p1", "m-0%", true);
            // Lower-case table and column names, and M-02 against the stored m-02, give a count of
            // 1 only under a case-insensitive collation.
            object equal = Command.ExecuteScalar("select count(0) from dbo.[sqltestmarca] where code = @p0", "M-02");

            Assert.Equal(2, count);
            Assert.Equal(1, equal);
        }

        [Fact]
        public void ExecuteNonQuery_BuilderBatch_CommitsEveryFragment()
        {
            var id = Guid.NewGuid();
            var builder = new SQLCommandBuilder();
            var table = builder.AddTableFragment("SqlTestMarca", ChangeKind.AppendingItem);
            table.DataQuery.AddColumnItem("ID", id, true);
            table.DataQuery.AddColumnItem("Code", "B-01");
            table.DataQuery.AddColumnItem("Name", "Lote");
            table.DataQuery.AddColumnItem("Active", false);
            table.DataQuery.AddColumnItem("CreatedOn", new DateTime(2024, 3, 5, 14, 7, 59));
            table.DataQuery.AddColumnItem("Rate", 2.25m);
            // Runs after the insert in the same batch, so it sees the new row. Name "Lote" becomes
            // "Lote 2", and null Qtty becomes isnull(null, 0) + 1 = 1.
            builder.AddConstantFragment($"update [SqlTestMarca] set [Name] = [Name] + ' 2', [Qtty] = isnull([Qtty], 0) + 1 where [ID] = '{id}'");

            Command.ExecuteNonQuery(builder.Build());

            var row = Command.ExecuteReader("select * from [CSqlTestMarca] where ID = @p0", id).Single();
            Assert.Equal("Lote 2", row["Nome"]);
            Assert.Equal(1, row["Quantidade"]);
            Assert.Equal(false, row["Ativo"]);
            Assert.Equal(new DateTime(2024, 3, 5, 14, 7, 59), row["CriadoEm"]);
            // Removes the row so the other tests see only the three seeded brands.
            Command.ExecuteNonQuery("delete from [SqlTestMarca] where ID = @p0", id);
        }

        [Fact]
        public void ExecuteNonQuery_BuilderBatch_RollsBackAllAndRaisesTheError()
        {
            var id = Guid.NewGuid();
            var builder = new SQLCommandBuilder();
            var first = builder.AddTableFragment("SqlTestMarca", ChangeKind.AppendingItem);
            first.DataQuery.AddColumnItem("ID", id, true);
            first.DataQuery.AddColumnItem("Code", "R-01");
            // Sits between two inserts of the same ID, and the second insert fails. The asserts
            // below expect neither the first insert nor this update to remain.
            builder.AddConstantFragment($"update [SqlTestMarca] set [Name] = 'mudou' where [ID] = '{SqlServerTables.Tres}'");
            var again = builder.AddTableFragment("SqlTestMarca", ChangeKind.AppendingItem);
            again.DataQuery.AddColumnItem("ID", id, true);

            var ex = Assert.Throws<SqlException>(() => Command.ExecuteNonQuery(builder.Build()));

            Assert.Contains("duplicate key", ex.Message);
            // The error arrives as a user-defined message (number 50000) whose text still carries
            // the server's duplicate key message.
            Assert.Equal(50000, ex.Number);
            Assert.Equal(0, Command.ExecuteScalar("select count(0) from [SqlTestMarca] where [ID] = @p0", id));
            Assert.Equal("Outra", Command.ExecuteScalar("select [Name] from [SqlTestMarca] where [ID] = @p0", SqlServerTables.Tres));
        }

        [Fact]
        public void ExecuteReader_TranslatesTSqlFunctionsAndSelectForms()
        {
            // Ativo = 'True' converts to bit 1. 'm%' matches every code, the active ones are M-01
            // and M-03, and top 1 by Codigo keeps M-01.
            var row = Command.ExecuteReader(@"
                select top 1
                    [Texto] = a.Codigo + ' - ' + a.Nome,
                    isnull(a.Taxa, 0) as Taxa,
                    coalesce(a.Descricao, 'sem') as Descricao,
                    convert(varchar(10), a.CriadoEm, 103) as Dia,
                    year(a.CriadoEm) as Ano, month(a.CriadoEm) as Mes, day(a.CriadoEm) as DiaDoMes,
                    datepart(hour, a.CriadoEm) as Hora,
                    datediff(day, a.CriadoEm, @p0) as Dias,
                    case when a.CriadoEm < getdate() then 'passado' else 'futuro' end as Quando,
                    user_name() as Usuario,
                    convert(uniqueidentifier, @p1) as Chave
                from [CSqlTestMarca] a
                where a.Ativo = 'True' and a.Codigo like 'm%'
                order by a.Codigo", new DateTime(2024, 2, 10), SqlServerTables.Dois).Single();

            Assert.Equal("M-01 - Marca d'Um", row["Texto"]);
            Assert.Equal(1.5m, row["Taxa"]);
            Assert.Equal("sem", row["Descricao"]);
            // Style 103 is dd/mm/yyyy, so 2024-01-31 gives "31/01/2024".
            Assert.Equal("31/01/2024", row["Dia"]);
            // From 2024-01-31 10:15 the hour is 10. datediff(day) to 2024-02-10 counts 10 day
            // boundaries and ignores the time of day.
            Assert.Equal(new object[] { 2024, 1, 31, 10, 10 }, new[] { row["Ano"], row["Mes"], row["DiaDoMes"], row["Hora"], row["Dias"] });
            Assert.Equal("passado", row["Quando"]);
            // user_name() gives "dbo" only when the connection maps to the database owner.
            Assert.Equal("dbo", row["Usuario"]);
            Assert.Equal(SqlServerTables.Dois, row["Chave"]);
        }

        [Fact]
        public void ExecuteNonQuery_RunsUpdateFromJoinDeleteJoinAndRowcountControlFlow()
        {
            // Items a and b belong to M-01, and c belongs to m-02.
            Command.ExecuteNonQuery($@"
                insert into [SqlTestItem] values (newid(), '{SqlServerTables.Um}', 'a', 1)
                insert into [SqlTestItem] values (newid(), '{SqlServerTables.Um}', 'b', 2)
                insert into [SqlTestItem] values (newid(), '{SqlServerTables.Dois}', 'c', 3)");

            // '10' converts to decimal, so a goes from 1 to 11 and b from 2 to 12. @@rowcount is 2
            // after the update and is read before anything resets it. Because c exists, m-02's
            // items are deleted and 'n' gets Qtty 2. The delete of 'zz' finds nothing, so 'z' is
            // inserted with 0.
            Command.ExecuteNonQuery(@"
                update a set Qtty = a.Qtty + '10'
                  from [SqlTestItem] a
                  join [SqlTestMarca] b on b.ID = a.MarcaID
                 where b.Code = 'M-01'
                declare @n int
                set @n = @@rowcount
                if exists(select null from [SqlTestItem] where Code = 'c')
                begin
                    delete a from [SqlTestItem] a join [SqlTestMarca] b on b.ID = a.MarcaID where b.Code = 'm-02'
                    insert into [SqlTestItem] (ID, Code, Qtty) values (newid(), 'n', @n)
                end
                delete top (1) from [SqlTestItem] where Code = 'zz'
                if(@@ROWCOUNT = 0)
                    insert into [SqlTestItem] (ID, Code, Qtty) values (newid(), 'z', 0)");

            var rows = Command.ExecuteReader("select Code, Qtty from [SqlTestItem] order by Code");
            // Emptied before the asserts, so a failing assert still leaves no items for the next
            // run.
            Command.ExecuteNonQuery("delete from [SqlTestItem]");
            Assert.Equal(new[] { "a", "b", "n", "z" }, rows.Select(r => (string)r["Code"]));
            Assert.Equal(new[] { 11m, 12m, 2m, 0m }, rows.Select(r => (decimal)r["Qtty"]));
        }

        [Fact]
        public void ExecuteReader_ExecOfAProcedureReturnsItsRows()
        {
            // The lower-case "m-01" still finds M-01 through the procedure's equality.
            var rows = Command.ExecuteReader("exec dbo.GetSqlTestMarca @p0", "m-01");

            Assert.Equal(SqlServerTables.Um, rows.Single()["ID"]);
            Assert.Equal("Marca d'Um", rows.Single()["Nome"]);
        }

        [Fact]
        public void Parametro_KeepsExtendedPropertiesOfTheDatabase()
        {
            var parametro = new ralmelio.data.Parametro();
            // A fresh name per run, so a value left by an earlier run cannot answer the first
            // read.
            string nome = "Teste.SqlServer." + Guid.NewGuid().ToString("N");

            parametro.SetExtendedProperty(nome, "primeiro");
            string first = parametro.GetExtendedProperty(nome);
            // A second set on the same name must replace the value.
            parametro.SetExtendedProperty(nome, "segundo valor");

            Assert.Equal("primeiro", first);
            Assert.Equal("segundo valor", parametro.GetExtendedProperty(nome));
            // A name that was never set reads as null.
            Assert.Null(parametro.GetExtendedProperty(nome + ".outro"));
        }
    }
}
