using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
    /// <summary>
    /// Data access for rows of the CGrupoFiscalProdutoFilial view. Saves go to the
    /// TaxGroupOfProductBusinessUnit table.
    /// </summary>
    public class GrupoFiscalProdutoFilial : Base<entities.GrupoFiscalProdutoFilial>
    {
        public GrupoFiscalProdutoFilial(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("TaxGroupOfProductBusinessUnit", commandBuilder, syncTaskProvider)
        {
        }

        public GrupoFiscalProdutoFilial() : base("TaxGroupOfProductBusinessUnit")
        {
        }

        protected override string GetQuery()
        {
            return @"select a.*
                    from [CGrupoFiscalProdutoFilial] a
                ";
        }

        /// <summary>
        /// Every key read here must be a column of the view, or the dictionary indexer throws
        /// KeyNotFoundException. Filial is filled only with its Empresa and CodigoLoja.
        /// </summary>
        protected override List<entities.GrupoFiscalProdutoFilial> ConvertData(List<Dictionary<string, object>> data)
        {
            var query = data.Select(item => new entities.GrupoFiscalProdutoFilial
            {
                ID = item["ID"].ToGuid(),
                Produto = new entities.Produto
                {
                    ID = item["Produto.ID"].ToGuid(),
                    Codigo = item["Produto.Codigo"].ToString(),
                    Nome = item["Produto.Nome"].ToString()
                },
                GrupoFiscalProduto = new entities.GrupoFiscalProduto
                {
                    ID = item["GrupoFiscalProduto.ID"].ToGuid(),
                    Codigo = item["GrupoFiscalProduto.Codigo"].ToString(),
                    Nome = item["GrupoFiscalProduto.Nome"].ToString()
                },
                Filial = new entities.Filial
                {
                    Empresa = new entities.Empresa
                    {
                        ID = item["Filial.Empresa.ID"].ToGuid(),
                        Codigo = item["Filial.Empresa.Codigo"].ToString(),
                        Nome = item["Filial.Empresa.Nome"].ToString()
                    },
                    CodigoLoja = item["Filial.CodigoLoja"].ToString()
                }
            });

            return query.ToList();
        }

        /// <summary>
        /// Doubling each single quote keeps the value inside its quoted literal. For example,
        /// O'Neil becomes O''Neil.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value.Replace("'", "''");
        }

        /// <summary>
        /// A null filter adds no condition, and neither does an empty Guid or a null or blank
        /// string. With no conditions the base query is returned unchanged. Codigo fields match
        /// exactly and Nome fields match by prefix.
        /// </summary>
        public string QueryAll(entities.GrupoFiscalProdutoFilial filtro)
        {
            var query = Query;
            var where = string.Empty;

            if (filtro != null)
            {
                if (filtro.ID != Guid.Empty)
                    where += string.Format(" and [ID] = '{0}'", filtro.ID);

                if (filtro.Produto != null)
                {
                    if (filtro.Produto.ID != Guid.Empty)
                        where += string.Format(" and [Produto.ID] = '{0}'", filtro.Produto.ID);

                    if (!string.IsNullOrWhiteSpace(filtro.Produto.Codigo))
                        where += " and [Produto.Codigo] = '" + EscapeSql(filtro.Produto.Codigo) + "'";

                    if (!string.IsNullOrWhiteSpace(filtro.Produto.Nome))
                        where += " and [Produto.Nome] like '" + EscapeSql(filtro.Produto.Nome) + "%'";
                }

                if (filtro.GrupoFiscalProduto != null)
                {
                    if (filtro.GrupoFiscalProduto.ID != Guid.Empty)
                        where += string.Format(" and [GrupoFiscalProduto.ID] = '{0}'", filtro.GrupoFiscalProduto.ID);

                    if (!string.IsNullOrWhiteSpace(filtro.GrupoFiscalProduto.Codigo))
                        where += " and [GrupoFiscalProduto.Codigo] = '" + EscapeSql(filtro.GrupoFiscalProduto.Codigo) + "'";

                    if (!string.IsNullOrWhiteSpace(filtro.GrupoFiscalProduto.Nome))
                        where += " and [GrupoFiscalProduto.Nome] like '" + EscapeSql(filtro.GrupoFiscalProduto.Nome) + "%'";
                }

                if (filtro.Filial != null)
                {
                    if (filtro.Filial.Empresa != null)
                    {
                        if (filtro.Filial.Empresa.ID != Guid.Empty)
                            where += string.Format(" and [Filial.Empresa.ID] = '{0}'", filtro.Filial.Empresa.ID);

                        if (!string.IsNullOrWhiteSpace(filtro.Filial.Empresa.Codigo))
                            where += " and [Filial.Empresa.Codigo] = '" + EscapeSql(filtro.Filial.Empresa.Codigo) + "'";

                        if (!string.IsNullOrWhiteSpace(filtro.Filial.Empresa.Nome))
                            where += " and [Filial.Empresa.Nome] like '" + EscapeSql(filtro.Filial.Empresa.Nome) + "%'";
                    }

                    if(!string.IsNullOrWhiteSpace(filtro.Filial.CodigoLoja))
                        where += " and [Filial.CodigoLoja] = '" + EscapeSql(filtro.Filial.CodigoLoja) + "'";
                }
            }

            // Each clause starts with " and ", which is five characters, so Substring(5) drops
            // only the first one: " and [ID] = 'x' and ..." becomes "[ID] = 'x' and ...". The
            // derived table lets the dotted view columns be filtered by name.
            if (!string.IsNullOrWhiteSpace(where))
                query = "select * from (" + query + ") as sw where " + where.Substring(5);

            return query;
        }

        public List<entities.GrupoFiscalProdutoFilial> GetAll(entities.GrupoFiscalProdutoFilial filtro)
        {
            var query = QueryAll(filtro);

            var data = Command.ExecuteReader(query);
            var produtos = ConvertData(data);

            return produtos;
        }

        public List<entities.GrupoFiscalProdutoFilial> GetAll(entities.GrupoFiscalProdutoFilial filtro, string sortExpression, int skip, int take)
        {
            var query = QueryAll(filtro);
            var data = Command.ExecuteReader(query, sortExpression, skip, take);
            var produtos = ConvertData(data);

            return produtos;
        }

        /// <summary>
        /// This always updates, and rows are matched on product, tax group and business unit rather
        /// than on ID. If Produto, GrupoFiscalProduto, Filial or Empresa is null, that column and
        /// its condition get a null value.
        /// </summary>
        public override void BuildSaveCommand(entities.GrupoFiscalProdutoFilial entity)
        {
            base.BuildSaveCommand(entity);

            var tableFragment = CommandBuilder
                .AddTableFragment(TableName, ChangeKind.Update);

            // BusinessUnitID is taken from Filial.Empresa.ID. CodigoLoja is never written.
            tableFragment.DataQuery
                .AddColumnItem("ID", entity.ID, isPrimaryKey: true)
                .AddColumnItem("ProductID", entity.Produto?.ID)
                .AddColumnItem("TaxGroupOfProductID", entity.GrupoFiscalProduto?.ID)
                .AddColumnItem("BusinessUnitID", entity.Filial?.Empresa?.ID)
                .AddWhereItem(new PairColumnValue("ProductID", entity.Produto?.ID), Conditional.Equal, Logical.And)
                .AddWhereItem(new PairColumnValue("TaxGroupOfProductID", entity.GrupoFiscalProduto?.ID), Conditional.Equal, Logical.And)
                .AddWhereItem(new PairColumnValue("BusinessUnitID", entity.Filial?.Empresa?.ID), Conditional.Equal);
        }

        /// <summary>
        /// The filter is applied before grouping because grouping runs over the filtered query.
        /// </summary>
        public List<Dictionary<string, object>> GroupAll(entities.GrupoFiscalProdutoFilial filtro, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            var query = QueryAll(filtro);

            var data = GroupAll(query, expressoes, agrupamentos, ordem);

            return data;
        }
    }
}
