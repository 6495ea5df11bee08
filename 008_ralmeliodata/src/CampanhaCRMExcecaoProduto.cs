/*
 * Reads and saves the product exceptions of a CRM campaign, each with three level values. GetAll
 * wraps the base Query in a subselect filtered by campaign ID, runs it through the Command and
 * maps the rows with ConvertData. BuildSaveCommand adds a fragment for TableName with the entity's
 * columns and an ID filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ralmelio.entities;

namespace ralmelio.data
{
    public class CampanhaCRMExcecaoProduto : Base<ralmelio.entities.CampanhaCRMExcecaoProduto>
    {
        public CampanhaCRMExcecaoProduto(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("CRMCampaignProductException", commandBuilder, syncTaskProvider)
        {
        }

        public List<ralmelio.entities.CampanhaCRMExcecaoProduto> GetAll(Guid campanhaCRMID)
        {
            // The campaign ID is written into the SQL as quoted text, and the outer filter
            // requires the inner query to return a column named CampanhaCRM.ID.
            string q = string.Format("select * from ({0}) as sub where sub.[CampanhaCRM.ID] = '{1}'", Query, campanhaCRMID);
            var result = this.Command.ExecuteReader(q);
            var list = this.ConvertData(result);

            return list;
        }

        protected override string GetQuery()
        {
            string q = @"select a.*
                    from [CCampanhaCRMExcecaoProduto] a
                ";

            return q;
        }

        protected override List<ralmelio.entities.CampanhaCRMExcecaoProduto> ConvertData(List<Dictionary<string, object>> data)
        {
            // Each row must hold the keys ID, Produto.ID, Produto.Codigo, Produto.Nome and
            // ValorNivel1 to ValorNivel3; a null code or name stays null.
            List<ralmelio.entities.CampanhaCRMExcecaoProduto> list = data.Select(item => new ralmelio.entities.CampanhaCRMExcecaoProduto
            {
                ID = item["ID"].ToGuid(),
                Produto = new entities.Produto
                {
                    ID = item["Produto.ID"].ToGuid(),
                    Codigo = item["Produto.Codigo"]?.ToString(),
                    Nome = item["Produto.Nome"]?.ToString()
                },
                ValorNivel1 = item["ValorNivel1"].ToDouble(),
                ValorNivel2 = item["ValorNivel2"].ToDouble(),
                ValorNivel3 = item["ValorNivel3"].ToDouble()
            }).ToList();

            return list;
        }

        public override void BuildSaveCommand(ralmelio.entities.CampanhaCRMExcecaoProduto entity)
        {
            base.BuildSaveCommand(entity);

            var i = CommandBuilder.AddTableFragment(TableName, ChangeKind);

            i.DataQuery.AddColumnItem("ID", entity.ID, true);

            i.DataQuery.AddColumnItem("Level1Value", entity.ValorNivel1);
            i.DataQuery.AddColumnItem("Level2Value", entity.ValorNivel2);
            i.DataQuery.AddColumnItem("Level3Value", entity.ValorNivel3);

            // CampanhaCRM must be set, while a null Produto writes a null ProductID.
            i.DataQuery.AddColumnItem("CRMCampaignID", entity.CampanhaCRM.ID);
            i.DataQuery.AddColumnItem("ProductID", entity.Produto?.ID);

            // Filtering on ID ties the command to this entity's row.
            i.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
    }
}
