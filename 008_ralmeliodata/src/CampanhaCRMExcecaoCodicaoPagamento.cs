/*
 * Reads and writes the payment-term exceptions of a CRM campaign. GetAll narrows the base query to
 * one campaign and hands the raw rows to ConvertData, which turns each row dictionary into an
 * entity with its nested payment term. BuildSaveCommand registers a column-by-column write of one
 * entity with the shared command builder, under the name CRMCampaignPaymentTermException that the
 * constructor passes to the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ralmelio.entities;

namespace ralmelio.data
{
    public class CampanhaCRMExcecaoCodicaoPagamento : Base<ralmelio.entities.CampanhaCRMExcecaoCodicaoPagamento>
    {
        public CampanhaCRMExcecaoCodicaoPagamento(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("CRMCampaignPaymentTermException", commandBuilder, syncTaskProvider)
        {
        }

        public List<ralmelio.entities.CampanhaCRMExcecaoCodicaoPagamento> GetAll(Guid campanhaCRMID)
        {
            // The base query is wrapped as a subquery so its dotted alias [CampanhaCRM.ID] can be
            // filtered like a plain column; the Guid is written in its default hyphenated form
            // between quotes.
            string q = string.Format("select * from ({0}) as sub where sub.[CampanhaCRM.ID] = '{1}'", Query, campanhaCRMID);
            var result = this.Command.ExecuteReader(q);
            var list = this.ConvertData(result);

            return list;
        }

        protected override string GetQuery()
        {
            string q = @"select a.*
                    from CCampanhaCRMExcecaoCondicaoPagamento a
                ";

            return q;
        }

        protected override List<ralmelio.entities.CampanhaCRMExcecaoCodicaoPagamento> ConvertData(List<Dictionary<string, object>> data)
        {
            // Each row is read by column name through the dictionary indexer, so a column missing
            // from the result throws KeyNotFoundException; CampanhaCRM is left unassigned on the
            // mapped entities.
            List<ralmelio.entities.CampanhaCRMExcecaoCodicaoPagamento> list = data.Select(item => new ralmelio.entities.CampanhaCRMExcecaoCodicaoPagamento
            {
                ID = item["ID"].ToGuid(),
                CondicaoPagamento = new entities.CondicaoPagamento
                {
                    ID = item["CondicaoPagamento.ID"].ToGuid(),
                    Codigo = item["CondicaoPagamento.Codigo"]?.ToString(),
                    Nome = item["CondicaoPagamento.Nome"]?.ToString()
                },
                ValorNivel1 = item["ValorNivel1"].ToDouble(),
                ValorNivel2 = item["ValorNivel2"].ToDouble(),
                ValorNivel3 = item["ValorNivel3"].ToDouble()
            }).ToList();

            return list;
        }

        public override void BuildSaveCommand(ralmelio.entities.CampanhaCRMExcecaoCodicaoPagamento entity)
        {
            base.BuildSaveCommand(entity);

            var i = CommandBuilder.AddTableFragment(TableName, ChangeKind);

            // ID is the only column given the extra true argument, and it is also the WHERE key,
            // so the write targets the row whose ID equals entity.ID.
            i.DataQuery.AddColumnItem("ID", entity.ID, true);

            // Entity properties map to English column names: ValorNivel1 to Level1Value,
            // ValorNivel2 to Level2Value, ValorNivel3 to Level3Value.
            i.DataQuery.AddColumnItem("Level1Value", entity.ValorNivel1);
            i.DataQuery.AddColumnItem("Level2Value", entity.ValorNivel2);
            i.DataQuery.AddColumnItem("Level3Value", entity.ValorNivel3);

            // entity.CampanhaCRM must be non-null here because its ID is read, so an entity loaded
            // through ConvertData needs its campaign assigned before it is saved.
            i.DataQuery.AddColumnItem("CRMCampaignID", entity.CampanhaCRM.ID);

            i.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
    }
}
