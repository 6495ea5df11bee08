using System;
using ralmelio.data;
using Xunit;
using entities = ralmelio.entities;

namespace ralmelio.tests.Data
{
    public class BaseObjectFilterTests
    {
        [Fact]
        public void QueryAll_FiltersByEntityFieldsAndSearchKeysOverColumnsAndTags()
        {
            // Fixed credentials make the expected SQL exact; QueryAll only builds text, and no
            // database is needed.
            var credentials = new Guid("0F1E2D3C-4B5A-6978-8796-A5B4C3D2E1F0");
            var data = new ralmelio.data.Arquivo(new SQLCommandBuilder(), new NullSyncTaskProvider()) { Credentials = credentials };

            // Quotes in filter values are doubled and booleans become 'True'. The search words are
            // joined with % over the columns, with nulls coalesced, or each word must begin some
            // tag of the row.
            string sql = data.QueryAll("nota fiscal", new entities.Arquivo { Nome = "d'água", Ativo = true });

            Assert.StartsWith("select * from (", sql);
            Assert.Contains($"join dbo.GetItem('{credentials}') b on a.ID = b.ID", sql);
            Assert.EndsWith(") as sw where " +
                "[Nome] like '%d''água%'" +
                " and [Ativo] = 'True'" +
                " and ((Nome+Codigo+coalesce(Descricao, '')+coalesce(TipoConteudo, '')) like '%nota%fiscal%' " +
                " or (exists(select null from [Tag] t0 (nolock) where t0.[ObjectID] = [sw].[ID] and t0.[Name] like 'nota%')" +
                " and exists(select null from [Tag] t0 (nolock) where t0.[ObjectID] = [sw].[ID] and t0.[Name] like 'fiscal%')) )", sql);
        }
    }
}
