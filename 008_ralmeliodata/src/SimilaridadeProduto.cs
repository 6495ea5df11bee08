using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
    /// <summary>
    /// Links a product to a similar product. Reads come from the CSimilaridadeProduto view and
    /// saves go to ProductSimilar.
    /// </summary>
    public class SimilaridadeProduto : Base<entities.SimilaridadeProduto>
    {
        public SimilaridadeProduto(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("ProductSimilar", commandBuilder, syncTaskProvider)
        {
        }

        public SimilaridadeProduto() : base("ProductSimilar")
        {
        }

        protected override string GetQuery()
        {
            return @"
                select a.*
                    from [CSimilaridadeProduto] a
                ";
        }

        /// <summary>
        /// Similar is filled with its Imagem. Every key read here must be a column of the view.
        /// </summary>
        protected override List<entities.SimilaridadeProduto> ConvertData(List<Dictionary<string, object>> data)
        {
            var query = data.Select(item => new entities.SimilaridadeProduto
            {
                ID = item["ID"].ToGuid(),
                Produto = new entities.Produto
                {
                    ID = item["Produto.ID"].ToGuid(),
                    Codigo = item["Produto.Codigo"].ToString(),
                    Nome = item["Produto.Nome"].ToString()
                },
                Similar = new entities.Produto
                {
                    ID = item["Similar.ID"].ToGuid(),
                    Codigo = item["Similar.Codigo"].ToString(),
                    Nome = item["Similar.Nome"].ToString(),
                    Imagem = new entities.Arquivo
                    {
                        ID = item["Similar.Imagem.ID"].ToGuid(),
                        Codigo = item["Similar.Imagem.Codigo"].ToString(),
                        Nome = item["Similar.Imagem.Nome"].ToString(),
                        Url = item["Similar.Imagem.Url"].ToString()
                    }
                }
            });

            return query.ToList();
        }

        private static string EscapeSql(string value)
        {
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Produto and Similar are both products, but they are filtered on separate column
        /// prefixes. Empty Guids and blank strings add no condition.
        /// </summary>
        public string QueryAll(entities.SimilaridadeProduto filtro)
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

                if (filtro.Similar != null)
                {
                    if (filtro.Similar.ID != Guid.Empty)
                        where += string.Format(" and [Similar.ID] = '{0}'", filtro.Similar.ID);

                    if (!string.IsNullOrWhiteSpace(filtro.Similar.Codigo))
                        where += " and [Similar.Codigo] = '" + EscapeSql(filtro.Similar.Codigo) + "'";

                    if (!string.IsNullOrWhiteSpace(filtro.Similar.Nome))
                        where += " and [Similar.Nome] like '" + EscapeSql(filtro.Similar.Nome) + "%'";

                    if (filtro.Similar.Imagem != null)
                    {
                        if (filtro.Similar.Imagem.ID != Guid.Empty)
                            where += string.Format(" and [Similar.Imagem.ID] = '{0}'", filtro.Similar.Imagem.ID);

                        if (!string.IsNullOrWhiteSpace(filtro.Similar.Imagem.Codigo))
                            where += " and [Similar.Imagem.Codigo] = '" + EscapeSql(filtro.Similar.Imagem.Codigo) + "'";

                        if (!string.IsNullOrWhiteSpace(filtro.Similar.Imagem.Nome))
                            where += " and [Similar.Imagem.Nome] like '" + EscapeSql(filtro.Similar.Imagem.Nome) + "%'";

                        // The Url pattern comes entirely from ToSqlSearchKey, with no EscapeSql
                        // and no appended %.
                        if (!string.IsNullOrWhiteSpace(filtro.Similar.Imagem.Url))
                            where += " and [Similar.Imagem.Url] like '" + filtro.Similar.Imagem.Url.ToSqlSearchKey() + "'";
                    }
                }
            }

            // Substring(5) removes the leading " and " of the first clause. The derived table lets
            // the dotted columns be filtered.
            if (!string.IsNullOrWhiteSpace(where))
                query = "select * from (" + query + ") as sw where " + where.Substring(5);

            return query;
        }

        public List<entities.SimilaridadeProduto> GetAll(entities.SimilaridadeProduto filtro)
        {
            var query = QueryAll(filtro);

            var data = Command.ExecuteReader(query);
            var relacoes = ConvertData(data);

            return relacoes;
        }

        public List<entities.SimilaridadeProduto> GetAll(entities.SimilaridadeProduto filtro, string sortExpression, int skip, int take)
        {
            var query = QueryAll(filtro);
            var data = Command.ExecuteReader(query, sortExpression, skip, take);
            var produtos = ConvertData(data);

            return produtos;
        }

        /// <summary>
        /// The filtered query is wrapped in a derived table, and SQL Server requires the sc alias
        /// on it.
        /// </summary>
        public int Count(entities.SimilaridadeProduto filtro)
        {
            var query = QueryAll(filtro);
            query = "select count(0) from (" + query + ") sc";

            var cont = Command.ExecuteScalar(query).ToInt32();

            return cont;
        }

        public List<Dictionary<string, object>> GroupAll(entities.SimilaridadeProduto filtro, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            var query = QueryAll(filtro);

            var data = GroupAll(query, expressoes, agrupamentos, ordem);

            return data;
        }

        /// <summary>
        /// Unlike the other relations, rows are matched on ID. A null Produto or Similar writes a
        /// null for its column.
        /// </summary>
        public override void BuildSaveCommand(entities.SimilaridadeProduto item)
        {
            base.BuildSaveCommand(item);

            var tableFragment = CommandBuilder
                .AddTableFragment("ProductSimilar", ChangeKind);

            // ProductSimilarID holds the ID of Similar, not of the relation.
            tableFragment.DataQuery
                .AddColumnItem("ID", item.ID, isPrimaryKey: true)
                .AddColumnItem("ProductID", item.Produto?.ID)
                .AddColumnItem("ProductSimilarID", item.Similar?.ID)
                .AddWhereItem(new PairColumnValue("ID", item.ID), Conditional.Equal);
        }
    }
}
