using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
    /// <summary>
    /// Data access for supply order items. Reads go through the CItemPedidoAbastecimento view, and
    /// writes go to the SupplyOrderItem table.
    /// </summary>
    public class ItemPedidoAbastecimento : Base<entities.ItemPedidoAbastecimento>
    {
        public ItemPedidoAbastecimento(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("SupplyOrderItem", commandBuilder, syncTaskProvider)
        {

        }

        public ItemPedidoAbastecimento() : base("SupplyOrderItem")
        {
        }


        /// <summary>
        /// This text is wrapped as a derived table by QueryAll and Count, so it must stay a single
        /// select with no order by.
        /// </summary>
        protected override string GetQuery()
        {
            return @"
                select a.*
                    from [CItemPedidoAbastecimento] a (nolock)
                    ";
        }

        #region ConvertData
        /// <summary>
        /// Qtty is filled from the "Quantidade" column. EstoqueCritico and EstoqueIdeal come from
        /// the "PlanoReposicaoItem." columns. SaldoLoja, SaldoOrigem and the stock levels are read
        /// only; BuildSaveCommand never writes them. Each key must be present in the row, or the
        /// indexer throws.
        /// </summary>
        protected override List<entities.ItemPedidoAbastecimento> ConvertData(List<Dictionary<string, object>> data)
        {

            var list = data.Select(item => new entities.ItemPedidoAbastecimento()
            {
                ID = item["ID"].ToGuid(),
                Produto = new entities.Produto()
                {
                    ID = item["Produto.ID"].ToGuid(),
                    Codigo = item["Produto.Codigo"]?.ToString(),
                    Nome = item["Produto.Nome"]?.ToString(),
                    Imagem = new entities.Arquivo()
                    {
                        ID = item["Produto.Imagem.ID"].ToGuid(),
                        Url = item["Produto.Imagem.Url"]?.ToString()
                    }
                },
                SaldoLoja = item["SaldoLoja"].ToDouble(0),
                SaldoOrigem = item["SaldoOrigem"].ToDouble(0),
                PedidoAbastecimento = new entities.PedidoAbastecimento()
                {
                    ID = item["PedidoAbastecimento.ID"].ToGuid(),
                    Codigo = item["PedidoAbastecimento.Codigo"]?.ToString(),
                    Nome = item["PedidoAbastecimento.Nome"]?.ToString()
                },
                Qtty = item["Quantidade"].ToDouble(0),

                EstoqueCritico = item["PlanoReposicaoItem.EstoqueCritico"].ToDouble(0),
                EstoqueIdeal = item["PlanoReposicaoItem.EstoqueIdeal"].ToDouble(0),

            }).ToList();

            return list;
        }
        #endregion

        #region QueryAll
        /// <summary>
        /// Each set field of filtro adds an " and " condition. Guid.Empty, null or blank values add
        /// nothing.
        /// </summary>
        public string QueryAll(entities.ItemPedidoAbastecimento filtro, entities.ItemPedidoAbastecimento filtroDe, entities.ItemPedidoAbastecimento filtroAte)
        {
            string _result = Query;

            string _where = string.Empty;


            if (filtro != null)
            {

                if (filtro.ID != System.Guid.Empty) _where += string.Format(" and [ID] = '{0}'", filtro.ID);

                if (filtro.PedidoAbastecimento != null)
                {
                    if (filtro.PedidoAbastecimento.ID != System.Guid.Empty) _where += string.Format(" and [PedidoAbastecimento.ID] = '{0}'", filtro.PedidoAbastecimento.ID);
                    // Order code uses like through ToSqlWildcard, while product code and name
                    // match exactly with single quotes doubled.
                    if (!string.IsNullOrWhiteSpace(filtro.PedidoAbastecimento.Codigo)) _where += " and [PedidoAbastecimento.Codigo] like '" + filtro.PedidoAbastecimento.Codigo.ToSqlWildcard() + "'";
                }

                if (filtro.Produto != null)
                {
                    if (filtro.Produto.ID != System.Guid.Empty) _where += string.Format(" and [Produto.ID] = '{0}'", filtro.Produto.ID);
                    if (!string.IsNullOrEmpty(filtro.Produto.Codigo)) _where += " and [Produto.Codigo] = '" + filtro.Produto.Codigo.Replace("'", "''") + "'";
                    if (!string.IsNullOrEmpty(filtro.Produto.Nome)) _where += " and [Produto.Nome] = '" + filtro.Produto.Nome.Replace("'", "''") + "'";
                }



            }



            // Substring(5) removes the leading " and ", so " and [ID] = 'x'" becomes "[ID] = 'x'".
            // With no conditions, the base query is returned as is.
            if (!string.IsNullOrWhiteSpace(_where)) _result = "select * from (" + _result + ") as sw where " + _where.Substring(5);


            return _result;

        }
        #endregion
        #region GetAll
        /// <summary>
        /// Pesquisa uma lista de CItemPedidoAbastecimento
        /// <para>
        /// Banco de Dados: CItemPedidoAbastecimento
        /// </para>
        /// </summary>
        /// <param name="filtro">Entidade onde as propriedades são compradas por 'igual'</param>	
        /// <param name="filtroDe">Entidade onde as propriedades são compradas por 'maior ou igual'</param>
        /// <param name="filtroAte">Entidade onde as propriedades são compradas por 'menor'</param>

        /// <returns>Lista de Item do Pedido de Abastecimento</returns>
        public virtual List<entities.ItemPedidoAbastecimento> GetAll(entities.ItemPedidoAbastecimento filtro, entities.ItemPedidoAbastecimento filtroDe, entities.ItemPedidoAbastecimento filtroAte)
        {
            string _sql = QueryAll(filtro, filtroDe, filtroAte);

            var _data = Command.ExecuteReader(_sql);
            var result = ConvertData(_data);
            return result;
        }

        /// <summary>
        /// Pesquisa uma lista de CItemPedidoAbastecimento
        /// <para>
        /// Banco de Dados: CItemPedidoAbastecimento
        /// </para>
        /// </summary>
        /// <param name="filtro">Entidade onde as propriedades são compradas por 'igual'</param>	
        /// <param name="filtroDe">Entidade onde as propriedades são compradas por 'maior ou igual'</param>
        /// <param name="filtroAte">Entidade onde as propriedades são compradas por 'menor'</param>
         /// <param name="sortExpression">Expressão de ordenação. Ex: 'Campo1 DESC, Campo2 ASC'</param>
         /// <param name="skip">Qtde de registros a pular na paginação</param>
         /// <param name="take">Qtde de registros a retornar na paginação</param>

        /// <returns>Lista de Item do Pedido de Abastecimento</returns>
        public virtual List<entities.ItemPedidoAbastecimento> GetAll(entities.ItemPedidoAbastecimento filtro, entities.ItemPedidoAbastecimento filtroDe, entities.ItemPedidoAbastecimento filtroAte, string sortExpression, int skip, int take)
        {
            string _sql = QueryAll(filtro, filtroDe, filtroAte);

            // An empty sort expression falls back to order code descending, then Sequencia.
            var _data = Command.ExecuteReader(_sql, sortExpression.ToDefault("[PedidoAbastecimento.Codigo] desc, Sequencia"), skip, take);
            var result = ConvertData(_data);
            return result;
        }
        #endregion

        #region Count
        /// <summary>
        /// Retorna a qtde de registros de CItemPedidoAbastecimento
        /// <para>
        /// Banco de Dados: CItemPedidoAbastecimento
        /// </para>
        /// </summary>
        /// <returns>Qtde de Item do Pedido de Abastecimento</returns>

        /// <param name="filtro">Entidade onde as propriedades são compradas por 'igual'</param>	
        /// <param name="filtroDe">Entidade onde as propriedades são compradas por 'maior ou igual'</param>
        /// <param name="filtroAte">Entidade onde as propriedades são compradas por 'menor'</param>
        public virtual int Count(entities.ItemPedidoAbastecimento filtro, entities.ItemPedidoAbastecimento filtroDe, entities.ItemPedidoAbastecimento filtroAte)
        {
            var _sqlQuery = QueryAll(filtro, filtroDe, filtroAte);
            // This counts the unpaged result of the same filter that GetAll uses.
            string _sql = "select count(0) from (" + _sqlQuery + ") sc";

            int _data = Command.ExecuteScalar(_sql).ToInt32();
            return _data;
        }
        #endregion

        /// <summary>
        /// Only ID, product, order and qtty are written. Produto and PedidoAbastecimento must be
        /// set, because their IDs are read directly.
        /// </summary>
        public override void BuildSaveCommand(entities.ItemPedidoAbastecimento entity)
        {
            base.BuildSaveCommand(entity);
            var table = CommandBuilder.AddTableFragment(TableName, ChangeKind);


            table.DataQuery.AddColumnItem("ID", entity.ID, true);
            table.DataQuery.AddColumnItem("ProductID", entity.Produto.ID);
            table.DataQuery.AddColumnItem("SupplyOrderID", entity.PedidoAbastecimento.ID);
            table.DataQuery.AddColumnItem("qtty", entity.Qtty);

            // The ID condition limits an update to this single item.
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }


        /// <summary>
        /// Grouping runs over the filtered query, with the given expressions, groupings and order.
        /// </summary>
        public List<Dictionary<string, object>> GroupAll(entities.ItemPedidoAbastecimento filtro, entities.ItemPedidoAbastecimento filtroDe, entities.ItemPedidoAbastecimento filtroAte, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            string _sql = QueryAll(filtro, filtroDe, filtroAte);

            var result = GroupAll(_sql, expressoes, agrupamentos, ordem, null);

            return result;
        }
    }
}
