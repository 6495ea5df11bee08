/*
 * Reads and writes the links between a sale operation and a payment term it allows, each carrying
 * a discount percentage. Reads start from the unfiltered view query in GetQuery. QueryAll wraps
 * that query in an outer filter, and GetAll and Count run the result and turn rows into entities
 * through ConvertData. Writes go through BuildSaveCommand, which adds one table fragment to the
 * command builder given at construction. OperacaoVenda builds one of these over its own builder
 * and calls BuildSaveCommand for each payment term of the operation it saves.
 */
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
    public class CondicaoPagamentoOperacao : Base<ralmelio.entities.CondicaoPagamentoOperacao>
    {
        public CondicaoPagamentoOperacao(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("SalePresetPaymentTermAllowed", commandBuilder, syncTaskProvider) { }

        public CondicaoPagamentoOperacao() : base("SalePresetPaymentTermAllowed") { }

        /// <summary>
        /// Selects every column of the view without a filter. The nolock hint makes the read skip
        /// waiting on locks, so rows from uncommitted work can show up. ConvertData expects the
        /// dotted column names such as "OperacaoVenda.ID" to come from this view.
        /// </summary>
        protected override string GetQuery()
        {
            return @"
                select * 
                    from [COperacaoVendaCondicaoPagamentoPermitida] a (nolock)
                    ";
        }

        /// <summary>
        /// Each row must hold every dotted key read here, because indexing a missing key on a
        /// Dictionary throws. The nested OperacaoVenda and CondicaoPagamento are always created and
        /// get only their ID, Codigo and Nome. Only PercentualDesconto is read through GetValue,
        /// with 0 as the fallback.
        /// </summary>
        protected override List<ralmelio.entities.CondicaoPagamentoOperacao> ConvertData(List<Dictionary<string, object>> data)
        {
            var lista = (from item in data
                         select (new ralmelio.entities.CondicaoPagamentoOperacao()
                         {
                             ID = item["ID"].ToGuid(),
                             OperacaoVenda = new ralmelio.entities.OperacaoVenda()
                             {
                                 ID = item["OperacaoVenda.ID"].ToGuid(),
                                 Codigo = item["OperacaoVenda.Codigo"].ToString(),
                                 Nome = item["OperacaoVenda.Nome"].ToString(),
                             },
                             CondicaoPagamento = new ralmelio.entities.CondicaoPagamento()
                             {
                                 ID = item["CondicaoPagamento.ID"].ToGuid(),
                                 Codigo = item["CondicaoPagamento.Codigo"].ToString(),
                                 Nome = item["CondicaoPagamento.Nome"].ToString(),
                             },
                             PercentualDesconto = item.GetValue("PercentualDesconto").ToSingle(0f)
                         })).ToList();

            return lista;
        }

        /// <summary>
        /// Each filter property that has a value appends a clause beginning with " and ". The
        /// leading one is stripped before use, and the clauses are combined with AND over the
        /// wrapped base query.
        /// </summary>
        public string QueryAll( ralmelio.entities.CondicaoPagamentoOperacao filtro, ralmelio.entities.CondicaoPagamentoOperacao filtroDe, ralmelio.entities.CondicaoPagamentoOperacao filtroAte, List<ralmelio.entities.CondicaoPagamentoOperacao> filtroEm)
        {
            string sql = this.Query;

            string where = string.Empty;

            if (filtro != null)
            {
                if (filtro.ID.ToHasValue()) where += string.Format(" and ID = '{0}'", filtro.ID);
            
                if (filtro.OperacaoVenda != null)
                {
                    if (filtro.OperacaoVenda.ID.ToHasValue()) where += string.Format(" and [OperacaoVenda.ID] = '{0}'", filtro.OperacaoVenda.ID);
                    // Codigo is matched with like and no wildcard is added, while Nome gets a
                    // trailing % so it matches as a prefix; "Ab" finds "Abc" and "Abacate".
                    if (filtro.OperacaoVenda.Codigo.ToHasValue()) where += " and [OperacaoVenda.Codigo] like '" + filtro.OperacaoVenda.Codigo.ToSqlString(true) + "'";
                    if (filtro.OperacaoVenda.Nome.ToHasValue()) where += " and [OperacaoVenda.Nome] like '" + filtro.OperacaoVenda.Nome.ToSqlString(true) + "%'";
                }
                if (filtro.CondicaoPagamento != null)
                {
                    if (filtro.CondicaoPagamento.ID.ToHasValue()) where += string.Format(" and [CondicaoPagamento.ID] = '{0}'", filtro.CondicaoPagamento.ID);
                    if (filtro.CondicaoPagamento.Codigo.ToHasValue()) where += " and [CondicaoPagamento.Codigo] like '" + filtro.CondicaoPagamento.Codigo.ToSqlString(true) + "'";
                    if (filtro.CondicaoPagamento.Nome.ToHasValue()) where += " and [CondicaoPagamento.Nome] like '" + filtro.CondicaoPagamento.Nome.ToSqlString(true) + "%'";
                }
            }
            if (filtroDe != null)
            {
            }
            if (filtroAte != null)
            {

            }
            if (filtroEm != null)
            {

            }

            // Substring(5) drops the five characters of the first " and ". For example, a filter
            // holding only CondicaoPagamento.ID = X yields "select * from (<query>) sw where
            // [CondicaoPagamento.ID] = 'X'". With no filters, the base query is returned
            // unchanged.
            if (where.ToHasValue()) sql = "select * from (" + sql + ") sw where " + where.Substring(5);
            return sql;
        }

        public virtual List<ralmelio.entities.CondicaoPagamentoOperacao> GetAll(ralmelio.entities.CondicaoPagamentoOperacao filtro, ralmelio.entities.CondicaoPagamentoOperacao filtroDe, ralmelio.entities.CondicaoPagamentoOperacao filtroAte, List<ralmelio.entities.CondicaoPagamentoOperacao> filtroEm)
        {
            var sql = this.QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            var data = this.Command.ExecuteReader(sql);
            var result = this.ConvertData(data);
            return result;
        }

        /// <summary>
        /// The sort expression is passed on as given. Unlike OperacaoVenda, no default order is
        /// supplied here.
        /// </summary>
        public virtual List<ralmelio.entities.CondicaoPagamentoOperacao> GetAll(ralmelio.entities.CondicaoPagamentoOperacao filtro, ralmelio.entities.CondicaoPagamentoOperacao filtroDe, ralmelio.entities.CondicaoPagamentoOperacao filtroAte, List<ralmelio.entities.CondicaoPagamentoOperacao> filtroEm, string sortExpression, int skip, int take)
        {
            var sql = this.QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            var data = this.Command.ExecuteReader(sql, sortExpression, skip, take);
            var result = this.ConvertData(data);
            return result;
        }

        public virtual int Count( ralmelio.entities.CondicaoPagamentoOperacao filtro, ralmelio.entities.CondicaoPagamentoOperacao filtroDe, ralmelio.entities.CondicaoPagamentoOperacao filtroAte, List<ralmelio.entities.CondicaoPagamentoOperacao> filtroEm)
        {
            // Counts over the same filtered query that GetAll runs, so the count and the list
            // agree. A scalar that cannot be converted gives 0.
            string sql = "select count(0) from (" + this.QueryAll(filtro, filtroDe, filtroAte, filtroEm) + ") sc";
            var result = this.Command.ExecuteScalar(sql).ToInt32(0);
            return result;
        }
        public override entities.CondicaoPagamentoOperacao Save(entities.CondicaoPagamentoOperacao item)
        {
            return base.Save(item);
        }
        /// <summary>
        /// The base step runs first, then this entity's own table fragment is added. A null
        /// PercentualDesconto is written as 0. SalePresetID and PaymentTermID are added only when
        /// the nested object exists, so saving without one leaves that column out of the command.
        /// The where item keys the fragment on ID.
        /// </summary>
        public override void BuildSaveCommand(entities.CondicaoPagamentoOperacao entity)
        {
            base.BuildSaveCommand(entity);
            var table = CommandBuilder.AddTableFragment(TableName, ChangeKind);

            table.DataQuery.AddColumnItem("ID", entity.ID, true);
            table.DataQuery.AddColumnItem("DiscountRate", entity.PercentualDesconto.GetValueOrDefault());
            if (entity.OperacaoVenda != null)
            {
                table.DataQuery.AddColumnItem("SalePresetID", entity.OperacaoVenda.ID.ToNullIfEmpty());
            }
            if (entity.CondicaoPagamento != null)
            {
                table.DataQuery.AddColumnItem("PaymentTermID", entity.CondicaoPagamento.ID.ToNullIfEmpty());
            }

            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
        
    }
}
