using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.data;
using Xunit;
using entities = ralmelio.entities;

namespace ralmelio.tests.Entities
{
    /// <summary>
    /// The conversion helpers of ralmelio.entities as the data layer uses them: filter text and
    /// dates turned into SQL literals, and database values turned into enum members.
    /// </summary>
    public class ConversionTests
    {
        /// <summary>Exposes the data class's own row conversion.</summary>
        class ContaContabilRows : ralmelio.data.ContaContabil
        {
            /// <summary>
            /// ConvertData is reached through a subclass, so the test runs the data class's own
            /// conversion of dictionary rows without a database.
            /// </summary>
            public List<entities.ContaContabil> Read(List<Dictionary<string, object>> rows) => ConvertData(rows);
        }

        static Dictionary<string, object> Row(object tipo, object grupo)
        {
            // Every column the conversion reads is present as DBNull, so only Tipo and Grupo vary
            // between rows.
            var row = new Dictionary<string, object>();
            foreach (var column in new[] { "ID", "Codigo", "Nome", "Descricao", "Ativo", "ChaveExterna", "CriadoEm", "CriadoPor.ID",
                "ModificadoEm", "ModificadoPor.ID", "Banco.ID", "Banco.Codigo", "Banco.Nome", "Agencia.Codigo", "Agencia.Nome",
                "ContaCorrente", "ContaSuperior.ID", "ContaSuperior.Codigo", "ContaSuperior.Nome" })
                row[column] = DBNull.Value;
            row["Tipo"] = tipo;
            row["Grupo"] = grupo;
            return row;
        }

        [Fact]
        public void ConvertData_ReadsEnumsByNumberAndFallsBackToTheDefaultForNullOrUnknownValues()
        {
            // The first row holds numbers boxed as int and byte. The second holds DBNull and 42, a
            // value no member has.
            var contas = new ContaContabilRows().Read(new List<Dictionary<string, object>>
            {
                Row(1, (byte)2),
                Row(DBNull.Value, 42),
            });

            Assert.Equal(entities.ContaContabilTipo.Conta_Corrente, contas[0].Tipo);
            Assert.Equal(entities.ContaContabilGrupo.Passivo, contas[0].Grupo);
            // Both values that match no member fall back to each enum's default member.
            Assert.Equal(entities.ContaContabilTipo.Credito, contas[1].Tipo);
            Assert.Equal(entities.ContaContabilGrupo.ContaComum, contas[1].Grupo);
        }

        [Fact]
        public void QueryAll_WritesDatesAsSqlLiteralsAndTurnsTypedWildcardsIntoLikePatterns()
        {
            // The command builder and the null sync provider let QueryAll write SQL with no
            // connection, which is why this class is outside the Database collection.
            var data = new ralmelio.data.Grade(new SQLCommandBuilder(), new NullSyncTaskProvider());

            // The second filter matches by value, the third is the lower bound and the fourth the
            // upper bound.
            string sql = data.QueryAll(null,
                new entities.Grade { Codigo = "G*", ChaveExterna = "x'1" },
                new entities.Grade { CriadoEm = new DateTime(2026, 1, 5, 10, 30, 15, 250) },
                new entities.Grade { CriadoEm = new DateTime(2026, 2, 1) },
                null);

            // A typed * becomes %, and a quote in the value is doubled.
            Assert.Contains(" where [Codigo] like 'G%' and [ChaveExterna] like 'x''1'", sql);
            Assert.Contains(" and [CriadoEm] >= '2026/01/05 10:30:15.250'", sql);
            // Dates are written as yyyy/MM/dd HH:mm:ss.fff, so a date without a time becomes
            // midnight.
            Assert.Contains(" and [CriadoEm] <= '2026/02/01 00:00:00.000'", sql);
        }
    }
}

namespace ralmelio.tests.Entities
{
    /// <summary>Identifier lists written into an SQL in (...) clause, against the seeded database.</summary>
    [Collection("Database")]
    public class InClauseTests
    {
        [Fact]
        public void GetAll_ByIds_ReturnsExactlyTheListedRows()
        {
            var data = new ralmelio.data.Marca { Credentials = ralmelio.tests.Database.DatabaseFixture.Administrador };
            var chave = "IN" + Guid.NewGuid().ToString("N").Substring(0, 10);
            var primeira = data.Save(new entities.Marca { Nome = chave + " 1", Ativo = true });
            var segunda = data.Save(new entities.Marca { Nome = chave + " 2", Ativo = true });
            // The third row is saved but not listed, so it turning up in the result would show the
            // list was ignored.
            data.Save(new entities.Marca { Nome = chave + " 3", Ativo = true });

            var lidas = data.GetAll(new List<Guid> { primeira.ID, segunda.ID });

            // Both sides are sorted because in (...) returns rows in no set order.
            Assert.Equal(new[] { primeira.ID, segunda.ID }.OrderBy(id => id), lidas.Select(a => a.ID).OrderBy(id => id));
        }
    }
}
