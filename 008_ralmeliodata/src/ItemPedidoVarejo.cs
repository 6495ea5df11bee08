/*
 * Builds, runs and maps queries for retail order items, and fills the save command for their
 * table. GetQuery gives the base select over the item view, and QueryAll wraps it in an outer
 * select filtered by three sample entities: exact matches, inclusive lower bounds and inclusive
 * upper bounds. GetAll, Count and GroupAll all start from QueryAll, so listing, counting and
 * grouping see the same filters. ConvertData turns each flat row, keyed by dotted column names,
 * into a nested entity graph. BuildSaveCommand goes the other way and maps an entity's fields to
 * the item table's columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;

using ralmelio.entities;

namespace ralmelio.data
{
    /// <summary>
    /// Data access for order items. The entity's dotted column names, such as "SKU.Produto.ID", are
    /// what the filters in QueryAll and the keys in ConvertData both rely on.
    /// </summary>
    public class ItemPedidoVarejo : Base<ralmelio.entities.ItemPedidoVarejo>
	{
        /// <summary>
        /// Passes "RetailOrderItem" as the table name, along with the command builder and sync
        /// provider that BuildSaveCommand writes into.
        /// </summary>
        public ItemPedidoVarejo(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("RetailOrderItem", commandBuilder, syncTaskProvider) {
        }

        /// <summary>
        /// Gives only the table name, with no command builder or sync provider.
        /// </summary>
        public ItemPedidoVarejo()
            : base("RetailOrderItem") {
        }

        /// <summary>
        /// The nolock hint reads without taking shared locks, so results can include rows from
        /// transactions that have not committed yet. The view already exposes dotted column
        /// aliases, so no join is written here.
        /// </summary>
        protected override string GetQuery() {
            return @"
                select a.*
                    from [CItemPedidoVarejo] a (nolock)
                    ";
        }

        /// <summary>
        /// Builds one entity per row by reading each dotted key into the matching nested object.
        /// The seller is built with only its contact filled. Keys read with the Dictionary indexer
        /// throw KeyNotFoundException if the view lacks that column. The product's line, type,
        /// collection, group, subgroup and brand columns are read through GetValue instead of the
        /// indexer.
        /// </summary>
        protected override List<ralmelio.entities.ItemPedidoVarejo> ConvertData(List<Dictionary<string, object>> data) {
            var result = data.Select(item => new ralmelio.entities.ItemPedidoVarejo
            {
                ID = item["ID"].ToGuid(),
                PedidoVarejo = new entities.PedidoVarejo() { ID = item["PedidoVarejo.ID"].ToGuid(), Codigo = item["PedidoVarejo.Codigo"].ToString(), Emissao = item["PedidoVarejo.Emissao"].ToDateTime() },
                Sequencia = item["Sequencia"].ToInt32(0),
                SKU = new entities.SKU()
                {
                    ID = item["SKU.ID"].ToGuid(),
                    Produto = new entities.Produto()
                    {
                        ID = item["SKU.Produto.ID"].ToGuid(),
                        Codigo = item["SKU.Produto.Codigo"]?.ToString(),
                        Nome = item["SKU.Produto.Nome"]?.ToString(),
                        Linha = new entities.Linha() { ID = item.GetValue("SKU.Produto.Linha.ID").ToGuid(), Codigo = item.GetValue("SKU.Produto.Linha.Codigo")?.ToString(), Nome = item.GetValue("SKU.Produto.Linha.Nome")?.ToString() },
                        Tipo = new entities.TipoProduto() { ID = item.GetValue("SKU.Produto.Tipo.ID").ToGuid(), Codigo = item.GetValue("SKU.Produto.Tipo.Codigo")?.ToString(), Nome = item.GetValue("SKU.Produto.Tipo.Nome")?.ToString() },
                        Colecao = new entities.Colecao() { ID = item.GetValue("SKU.Produto.Colecao.ID").ToGuid(), Codigo = item.GetValue("SKU.Produto.Colecao.Codigo")?.ToString(), Nome = item.GetValue("SKU.Produto.Colecao.Nome")?.ToString() },
                        Grupo = new entities.Grupo() { ID = item.GetValue("SKU.Produto.Grupo.ID").ToGuid(), Codigo = item.GetValue("SKU.Produto.Grupo.Codigo")?.ToString(), Nome = item.GetValue("SKU.Produto.Grupo.Nome")?.ToString() },
                        Subgrupo = new entities.Grupo() { ID = item.GetValue("SKU.Produto.Subgrupo.ID").ToGuid(), Codigo = item.GetValue("SKU.Produto.Subgrupo.Codigo")?.ToString(), Nome = item.GetValue("SKU.Produto.Subgrupo.Nome")?.ToString() },
                        Marca = new entities.Marca() { ID = item.GetValue("SKU.Produto.Marca.ID").ToGuid(), Codigo = item.GetValue("SKU.Produto.Marca.Codigo")?.ToString(), Nome = item.GetValue("SKU.Produto.Marca.Nome")?.ToString() }
                    },
                    Variante = new entities.Variante() { ID = item["SKU.Variante.ID"].ToGuid(), Codigo = item["SKU.Variante.Codigo"]?.ToString(), Nome = item["SKU.Variante.Nome"]?.ToString() },
                    Posicao = new entities.Posicao() { ID = item["SKU.Posicao.ID"].ToGuid(), Codigo = item["SKU.Posicao.Codigo"]?.ToString(), Nome = item["SKU.Posicao.Nome"]?.ToString() },
                },
                PrecoUnitario = item["PrecoUnitario"].ToDecimal(),
                PrecoLiquido = item["PrecoLiquido"].ToDecimal(),
                PercentualDesconto = item["PercentualDesconto"].ToSingle(0),
                Quantidade = item["Quantidade"].ToDouble(0),
                DescontoUnitario = item["DescontoUnitario"].ToDecimal(),
                ValorTotal = item["ValorTotal"].ToDecimal(),
                CustoUnitario = item["CustoUnitario"].ToDecimal(),        
                Vendedor = new Vendedor()
                {
                    Contato = new entities.Contato()
                    {
                        ID = item["Vendedor.Contato.ID"].ToGuid(), Codigo = item["Vendedor.Contato.Codigo"]?.ToString(), Nome = item["Vendedor.Contato.Nome"]?.ToString()
                    },
                },
                PercentualComissao = item["PercentualComissao"].ToSingle(0),
                IndicaCancelado = item["IndicaCancelado"].ToBoolean(),
                IndicaTroca = item["IndicaTroca"].ToBoolean(),
                CodigoBarra = item["CodigoBarra"]?.ToString(),                
            }).ToList();
            return result;
        }

        /// <summary>
        /// Doubles single quotes so text stays inside a quoted SQL literal. For example, O'Brien
        /// becomes O''Brien. A null value comes back as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }
        
        /// <summary>
        /// Returns SQL text, not results. Every condition is appended with a leading " and " so
        /// they can be chained without tracking which one is first. Only members that are set add a
        /// condition: non-empty Guids, non-null flags and dates, and non-blank strings. Text
        /// filters use like on ToSqlWildcard output, and names get a trailing % so they match by
        /// prefix.
        /// </summary>
        public string QueryAll(ralmelio.entities.ItemPedidoVarejo filtro, ralmelio.entities.ItemPedidoVarejo filtroDe, ralmelio.entities.ItemPedidoVarejo filtroAte)
        {
            string query = Query;
            string where = string.Empty;
            if (filtro != null)
            {
                // The Guid is formatted straight into a quoted literal, so no escaping is applied
                // to it.
                if (filtro.ID != Guid.Empty) where += string.Format(" and [ID] = '{0}'", filtro.ID);
                // A bool formats as 'True' or 'False', which SQL Server converts when it compares
                // the value with a bit column.
                if (filtro.IndicaCancelado != null) where += string.Format(" and [IndicaCancelado] = '{0}'", filtro.IndicaCancelado.Value);
                if (filtro.IndicaTroca != null) where += string.Format(" and [IndicaTroca] = '{0}'", filtro.IndicaTroca.Value);

                if (filtro.PedidoVarejo != null)
                {
                    if (filtro.PedidoVarejo.ID != Guid.Empty) where += string.Format(" and [PedidoVarejo.ID] = '{0}'", filtro.PedidoVarejo.ID);
                    if (!string.IsNullOrWhiteSpace(filtro.PedidoVarejo.Codigo)) where += " and [PedidoVarejo.Codigo] like '" + EscapeSql(filtro.PedidoVarejo.Codigo.ToSqlWildcard()) + "'";
                    if (filtro.PedidoVarejo.Filial != null)
                    {
                        // The company ID is compared with like rather than =, unlike the other ID
                        // filters.
                        if (filtro.PedidoVarejo.Filial.Empresa?.ID.ToNullIfEmpty() != null) where += string.Format(" and [PedidoVarejo.Filial.Empresa.ID] like '{0}'", filtro.PedidoVarejo.Filial.Empresa.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.PedidoVarejo.Filial.CodigoLoja)) where += " and [PedidoVarejo.Filial.CodigoLoja] like '" + EscapeSql(filtro.PedidoVarejo.Filial.CodigoLoja.ToSqlWildcard()) + "'";
                    }

                    // Matches the issue timestamp exactly, using the text produced by ToSqlString.
                    if (filtro.PedidoVarejo?.Emissao != null) where += " and [PedidoVarejo.Emissao] = '" + filtro.PedidoVarejo.Emissao.Value.ToSqlString() + "'";
                }

                // Checks only that the contact exists, so a seller with no contact adds no seller
                // filter.
                if (filtro.Vendedor?.Contato != null)
                {
                    if (filtro.Vendedor.Contato.ID != Guid.Empty) where += string.Format(" and [Vendedor.Contato.ID] = '{0}'", filtro.Vendedor.Contato.ID);
                    if (!string.IsNullOrWhiteSpace(filtro.Vendedor.Contato.Codigo)) where += " and [Vendedor.Contato.Codigo] like '" + EscapeSql(filtro.Vendedor.Contato.Codigo.ToSqlWildcard()) + "'";
                    // The added % after the escaped, wildcarded name makes a search for "Ana" also
                    // match "Ana Paula".
                    if (!string.IsNullOrWhiteSpace(filtro.Vendedor.Contato.Nome)) where += " and [Vendedor.Contato.Nome] like '" + EscapeSql(filtro.Vendedor.Contato.Nome.ToSqlWildcard()) + "%'";
                }

                // Each SKU part (product, variant, position) is checked for null on its own, so
                // any mix of them can be filtered.
                if (filtro.SKU != null)
                {
                    if (filtro.SKU.Produto != null)
                    {
                        if (filtro.SKU.Produto.ID != Guid.Empty) where += string.Format(" and [SKU.Produto.ID] = '{0}'", filtro.SKU.Produto.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.SKU.Produto.Codigo)) where += " and [SKU.Produto.Codigo] like '" + EscapeSql(filtro.SKU.Produto.Codigo.ToSqlWildcard()) + "'";
                        if (!string.IsNullOrWhiteSpace(filtro.SKU.Produto.Nome)) where += " and [SKU.Produto.Nome] like '" + EscapeSql(filtro.SKU.Produto.Nome.ToSqlWildcard()) + "%'";
                    }

                    if (filtro.SKU.Variante != null)
                    {
                        if (filtro.SKU.Variante.ID != Guid.Empty) where += string.Format(" and [SKU.Variante.ID] = '{0}'", filtro.SKU.Variante.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.SKU.Variante.Codigo)) where += " and [SKU.Variante.Codigo] like '" + EscapeSql(filtro.SKU.Variante.Codigo.ToSqlWildcard()) + "'";
                        if (!string.IsNullOrWhiteSpace(filtro.SKU.Variante.Nome)) where += " and [SKU.Variante.Nome] like '" + EscapeSql(filtro.SKU.Variante.Nome.ToSqlWildcard()) + "%'";
                    }

                    if (filtro.SKU.Posicao != null)
                    {
                        if (filtro.SKU.Posicao.ID != Guid.Empty) where += string.Format(" and [SKU.Posicao.ID] = '{0}'", filtro.SKU.Posicao.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.SKU.Posicao.Codigo)) where += " and [SKU.Posicao.Codigo] like '" + EscapeSql(filtro.SKU.Posicao.Codigo.ToSqlWildcard()) + "'";
                        if (!string.IsNullOrWhiteSpace(filtro.SKU.Posicao.Nome)) where += " and [SKU.Posicao.Nome] like '" + EscapeSql(filtro.SKU.Posicao.Nome.ToSqlWildcard()) + "%'";
                    }
                }
                
            }

            // Lower bounds are inclusive (>=). Combined with the same field in filtroAte, they
            // give a closed range on issue date or end date.
            if (filtroDe != null)
            {
                if (filtroDe.PedidoVarejo != null)
                {
                    if (filtroDe.PedidoVarejo.Emissao != null) where += " and [PedidoVarejo.Emissao] >= '" + filtroDe.PedidoVarejo.Emissao.Value.ToSqlString() + "'";
                    if (filtroDe.PedidoVarejo.TerminoEm != null) where += " and [PedidoVarejo.TerminoEm] >= '" + filtroDe.PedidoVarejo.TerminoEm.Value.ToSqlString() + "'";
                }
            }

            // Upper bounds are inclusive (<=). If filtro also sets Emissao, both the exact match
            // and the range apply.
            if (filtroAte != null)
            {
                if (filtroAte.PedidoVarejo != null)
                {
                    if (filtroAte.PedidoVarejo.Emissao != null) where += " and [PedidoVarejo.Emissao] <= '" + filtroAte.PedidoVarejo.Emissao.Value.ToSqlString() + "'";
                    if (filtroAte.PedidoVarejo.TerminoEm != null) where += " and [PedidoVarejo.TerminoEm] <= '" + filtroAte.PedidoVarejo.TerminoEm.Value.ToSqlString() + "'";
                }
            }

            // The outer select lets the conditions refer to the inner select's dotted column
            // names. Substring(5) removes the first " and ". For example, " and [ID] = 'x'"
            // becomes "[ID] = 'x'". With no filters, the base query is returned unchanged.
            if (!string.IsNullOrWhiteSpace(where))
                query = "select * from (" + query + ") as sw where " + where.Substring(5);

            return query;
        }
        
        /// <summary>
        /// Runs the filtered query without paging and maps every row returned.
        /// </summary>
        public virtual List<ralmelio.entities.ItemPedidoVarejo> GetAll(ralmelio.entities.ItemPedidoVarejo filtro, ralmelio.entities.ItemPedidoVarejo filtroDe, ralmelio.entities.ItemPedidoVarejo filtroAte)
        {
            string query = QueryAll(filtro, filtroDe, filtroAte);
            var data = Command.ExecuteReader(query);
            var result = ConvertData(data);
            return result;
        }

        /// <summary>
        /// Passes the sort, skip and take to the command. If sortExpression is not given, ToDefault
        /// supplies the sort: store code, then order code descending, then sequence. That keeps
        /// page boundaries stable.
        /// </summary>
        public virtual List<ralmelio.entities.ItemPedidoVarejo> GetAll(ralmelio.entities.ItemPedidoVarejo filtro, ralmelio.entities.ItemPedidoVarejo filtroDe, ralmelio.entities.ItemPedidoVarejo filtroAte, string sortExpression, int skip, int take)
        {
            string query = QueryAll(filtro, filtroDe, filtroAte);
            var data = Command.ExecuteReader(query, sortExpression.ToDefault("[PedidoVarejo.Filial.CodigoLoja], [PedidoVarejo.Codigo] desc, Sequencia"), skip, take);
            var result = ConvertData(data);
            return result;
        }

        /// <summary>
        /// Wraps the same filtered query in count(0), so the total matches what the paged GetAll
        /// walks through. The scalar result is converted with ToInt32(0).
        /// </summary>
        public virtual int Count(ralmelio.entities.ItemPedidoVarejo filtro, ralmelio.entities.ItemPedidoVarejo filtroDe, ralmelio.entities.ItemPedidoVarejo filtroAte)
        {
            string countQuery = "select count(0) from (" + QueryAll(filtro, filtroDe, filtroAte) + ") sc";
            var count = Command.ExecuteScalar(countQuery).ToInt32(0);
            return count;
        }

        /// <summary>
        /// Calls the base first, then adds a fragment for TableName using ChangeKind as it stands
        /// after that call.
        /// </summary>
        public override void BuildSaveCommand(entities.ItemPedidoVarejo entity)
        {
            base.BuildSaveCommand(entity);

            var tableFragment = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            tableFragment.DataQuery.AddColumnItem("ID", entity.ID, true);
            // The order ID is read without a null check, so the entity must have its PedidoVarejo
            // set before it is saved.
            tableFragment.DataQuery.AddColumnItem("RetailOrderID", entity.PedidoVarejo.ID);
            tableFragment.DataQuery.AddColumnItem("Sequence", entity.Sequencia);
            // The SKU ID goes through ToNullIfEmpty, and a missing SKU yields null, so the column
            // receives null rather than a failure.
            tableFragment.DataQuery.AddColumnItem("SKUID", entity.SKU?.ID.ToNullIfEmpty());
            tableFragment.DataQuery.AddColumnItem("UnitPrice", entity.PrecoUnitario);
            tableFragment.DataQuery.AddColumnItem("UnitDiscount", entity.DescontoUnitario);
            tableFragment.DataQuery.AddColumnItem("NetPrice", entity.PrecoLiquido);
            tableFragment.DataQuery.AddColumnItem("DiscountRate", entity.PercentualDesconto);
            tableFragment.DataQuery.AddColumnItem("Qtty", entity.Quantidade);
            tableFragment.DataQuery.AddColumnItem("Amount", entity.ValorTotal);
            tableFragment.DataQuery.AddColumnItem("UnitCost", entity.CustoUnitario);
            // Both the seller and its contact are null-checked, so an item with no seller writes
            // null to SellerID.
            tableFragment.DataQuery.AddColumnItem("SellerID", entity.Vendedor?.Contato?.ID.ToNullIfEmpty());
            tableFragment.DataQuery.AddColumnItem("CommissionRate", entity.PercentualComissao);
            tableFragment.DataQuery.AddColumnItem("IsCancelled", entity.IndicaCancelado);
            tableFragment.DataQuery.AddColumnItem("IsChanged", entity.IndicaTroca);
            tableFragment.DataQuery.AddColumnItem("BarCode", entity.CodigoBarra);
            // The ID condition ties the fragment to this item's row, matching the ID column added
            // first.
            tableFragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }

        /// <summary>
        /// Builds the same filtered query as GetAll and hands it to the base GroupAll overload.
        /// That overload receives the expressions, grouping columns and order, plus null as its
        /// last argument.
        /// </summary>
        public List<Dictionary<string, object>> GroupAll(entities.ItemPedidoVarejo filtro, entities.ItemPedidoVarejo filtroDe, entities.ItemPedidoVarejo filtroAte, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            string query = QueryAll(filtro, filtroDe, filtroAte);
            var list = GroupAll(query, expressoes, agrupamentos, ordem, null);
            return list;
        }
    }
}
