using System;
using System.Collections.Generic;
using ralmelio.data;
using ralmelio.entities;
using Xunit;
using entities = ralmelio.entities;

namespace ralmelio.tests.Data
{
    /// <summary>
    /// The batch a BaseObject save hands to the database, built without one: an empty ID means insert,
    /// Deleted means delete, and GetChangeKindFor (virtual) stands for the count(0) lookup of an update.
    /// </summary>
    public class SQLCommandBuilderTests
    {
        /// <summary>
        /// A fixed user makes the expected SQL exact.
        /// </summary>
        private static readonly Guid Usuario = new Guid("0F1E2D3C-4B5A-6978-8796-A5B4C3D2E1F0");

        /// <summary>
        /// Forcing Update skips the count(0) lookup, which would need a database.
        /// </summary>
        private class PedidoVarejoExistente : ralmelio.data.PedidoVarejo
        {
            public PedidoVarejoExistente(SQLCommandBuilder commandBuilder) : base(commandBuilder, new NullSyncTaskProvider()) { }

            public override ChangeKind GetChangeKindFor(string tableName, Entity entity) => ChangeKind.Update;
        }

        private static entities.PedidoVarejo NovoPedido() => new entities.PedidoVarejo
        {
            Codigo = "PV-0001",
            Nome = "Pedido d'Ávila",
            Emissao = new DateTime(2024, 3, 5, 14, 7, 0),
            Itens = new List<entities.ItemPedidoVarejo>(),
            Pagamentos = new List<entities.PagamentoPedidoVarejo>()
        };

        [Fact]
        public void Save_NewEntity_BuildsInsertsOfObjectAndClassTableInsideTransaction()
        {
            var builder = new SQLCommandBuilder();
            var data = new ralmelio.data.PedidoVarejo(builder, new NullSyncTaskProvider()) { Credentials = Usuario };
            var pedido = NovoPedido();

            // An empty ID makes the builder assign a new one and mark the save as an insert.
            data.BuildSaveCommand(pedido);
            string sql = builder.Build();

            Assert.NotEqual(Guid.Empty, pedido.ID);
            Assert.Equal(ChangeKind.Insert, data.ChangeKind);
            // The whole batch runs in one transaction; a failing statement rolls it back and is
            // raised again with severity 16.
            Assert.StartsWith("BEGIN TRY" + Environment.NewLine + "  BEGIN TRANSACTION" + Environment.NewLine, sql);
            Assert.Contains("  COMMIT" + Environment.NewLine + "END TRY" + Environment.NewLine + "BEGIN CATCH" + Environment.NewLine + "  ROLLBACK;", sql);
            Assert.Contains("RAISERROR (@ErrorMessage, 16, 1);", sql);

            // A null description is written as '', ModifiedOn comes from GETDATE(), and CreatedOn
            // from the entity's CriadoEm.
            Assert.Contains("INSERT INTO [Object] ([ID], [ClassID], [Code], [Name], [Description], [PictureID], [Rate], [ModifiedByID], [ModifiedOn], [Active], [ExternalKey], [CreatedByID], [CreatedOn]) VALUES " +
                $"('{pedido.ID}', '836653d2-eb85-4731-a1cd-d2f6f1869b3f', 'PV-0001', 'Pedido d''Ávila', '', NULL, NULL, '{Usuario}', GETDATE(), 'True', NULL, '{Usuario}', '{pedido.CriadoEm.ToSqlString()}')", sql);
            Assert.Contains($"INSERT INTO [RetailOrder] ([ID], ", sql);
            Assert.Contains("[DateOfIssue]", sql);
            // DateOfIssue keeps its seconds and milliseconds, unlike the literals of
            // Command.CreateInstance, which stop at the minute.
            Assert.Contains("'2024/03/05 14:07:00.000'", sql);
            // The RetailOrder row shares the Object row's ID, so the Object insert comes first.
            Assert.True(sql.IndexOf("INSERT INTO [Object]") < sql.IndexOf("INSERT INTO [RetailOrder]"));
            Assert.DoesNotContain("UPDATE ", sql);
        }

        [Fact]
        public void Save_ExistingEntity_BuildsUpdatesByID()
        {
            var builder = new SQLCommandBuilder();
            var data = new PedidoVarejoExistente(builder) { Credentials = Usuario };
            var pedido = NovoPedido();
            pedido.ID = new Guid("11111111-2222-3333-4444-555555555555");

            data.BuildSaveCommand(pedido);
            string sql = builder.Build();

            // An update leaves out CreatedByID and CreatedOn, so the creation stamp is kept.
            Assert.Contains("UPDATE [Object] SET [ClassID] = '836653d2-eb85-4731-a1cd-d2f6f1869b3f', [Code] = 'PV-0001', [Name] = 'Pedido d''Ávila', [Description] = '', [PictureID] = NULL, [Rate] = NULL, " +
                $"[ModifiedByID] = '{Usuario}', [ModifiedOn] = GETDATE(), [Active] = 'True', [ExternalKey] = NULL WHERE [ID] = '11111111-2222-3333-4444-555555555555'", sql);
            Assert.Contains("UPDATE [RetailOrder] SET ", sql);
            // The RetailOrder update ends its line with the WHERE on the ID, so no other row is
            // touched.
            Assert.EndsWith("WHERE [ID] = '11111111-2222-3333-4444-555555555555'", sql.Substring(0, sql.IndexOf(Environment.NewLine, sql.IndexOf("UPDATE [RetailOrder]"))));
            Assert.DoesNotContain("INSERT ", sql);
            Assert.DoesNotContain("CreatedByID", sql);
        }

        [Fact]
        public void Save_DeletedEntity_BuildsDeletesByID()
        {
            var builder = new SQLCommandBuilder();
            var data = new ralmelio.data.PedidoVarejo(builder, new NullSyncTaskProvider()) { Credentials = Usuario };
            var pedido = NovoPedido();
            pedido.ID = new Guid("11111111-2222-3333-4444-555555555555");
            // Deleted outweighs the set ID: both tables get a delete, and nothing is inserted or
            // updated.
            pedido.Deleted = true;

            data.BuildSaveCommand(pedido);
            string sql = builder.Build();

            Assert.Contains("DELETE FROM [Object] WHERE [ID] = '11111111-2222-3333-4444-555555555555'", sql);
            Assert.Contains("DELETE FROM [RetailOrder] WHERE [ID] = '11111111-2222-3333-4444-555555555555'", sql);
            Assert.DoesNotContain("INSERT ", sql);
            Assert.DoesNotContain("UPDATE ", sql);
        }
    }
}
