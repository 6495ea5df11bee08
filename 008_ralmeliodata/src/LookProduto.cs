/*
 * Reads and writes the links between a product and a Look, each side carrying its own image file.
 * The GetQuery view supplies flat rows with dotted column names, and ConvertData reassembles them
 * into LookProduto, Produto, Look and Arquivo objects. QueryAll converts a sample entity into
 * conditions on those dotted columns. The two GetAll overloads, Count and GroupAll all wrap that
 * one query, so listing, paging, counting and grouping see the same rows. Saving is deferred:
 * BuildSaveCommand only queues a LookProduct fragment on the CommandBuilder for later execution.
 */
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;


namespace ralmelio.data
{
    public class LookProduto : Base<ralmelio.entities.LookProduto>
    {
        /// <summary>
        /// The name LookProduct given to the base class matches the table written in
        /// BuildSaveCommand. The parameterless overload passes only that name.
        /// </summary>
        public LookProduto(ralmelio.data.SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("LookProduct", commandBuilder, syncTaskProvider) { }
        public LookProduto() : base("LookProduct") { }

        /// <summary>
        /// Selection happens against the CLookProduto view, whose column names such as
        /// Look.Imagem.Url are what QueryAll filters on.
        /// </summary>
        protected override string GetQuery() => @"
                select a.*
                    from [CLookProduto] a
                ";

        /// <summary>
        /// Turns each ' into '' so user text stays inside its SQL string literal, for example x'y
        /// becomes x''y. Null passes through as null.
        /// </summary>
        private static string Escape(string value) => value?.Replace("'", "''");

        /// <summary>
        /// Text columns use ?.ToString(), so a null column value yields a null string instead of an
        /// exception. Guid columns go through ToGuid. Produto, Look and both Imagem objects are
        /// created for every row whether or not the row has those values.
        /// </summary>
        protected override List<entities.LookProduto> ConvertData(List<Dictionary<string, object>> data) =>
            data.Select(item => new entities.LookProduto
            {
                ID = item["ID"].ToGuid(),

                Produto = new entities.Produto
                {
                    ID = item["Produto.ID"].ToGuid(),
                    Codigo = item["Produto.Codigo"]?.ToString(),
                    Nome = item["Produto.Nome"]?.ToString(),
                    Imagem = new entities.Arquivo
                    {
                        ID = item["Produto.Imagem.ID"].ToGuid(),
                        Codigo = item["Produto.Imagem.Codigo"]?.ToString(),
                        Nome = item["Produto.Imagem.Nome"]?.ToString(),
                        Url = item["Produto.Imagem.Url"]?.ToString()
                    }
                },

                Look = new entities.Look
                {
                    ID = item["Look.ID"].ToGuid(),
                    Codigo = item["Look.Codigo"]?.ToString(),
                    Nome = item["Look.Nome"]?.ToString(),
                    Imagem = new entities.Arquivo
                    {
                        ID = item["Look.Imagem.ID"].ToGuid(),
                        Codigo = item["Look.Imagem.Codigo"]?.ToString(),
                        Nome = item["Look.Imagem.Nome"]?.ToString(),
                        Url = item["Look.Imagem.Url"]?.ToString()
                    }
                }
            }).ToList();

        /// <summary>
        /// Conditions are appended in a fixed order: the record's own ID, then product fields,
        /// product image, Look fields and Look image. An empty Guid or a blank string skips its
        /// field, and a null nested object skips its whole group. Codigo is an exact match; Nome
        /// and Url are prefix matches, with % added after the escaped value.
        /// </summary>
        public string QueryAll(entities.LookProduto filtro)
        {
            var query = Query;
            var where = string.Empty;

            if (filtro != null)
            {
                if (filtro.ID != Guid.Empty) where += string.Format(" and [ID] = '{0}'", filtro.ID);

                if (filtro.Produto != null)
                {
                    if (filtro.Produto.ID != Guid.Empty) where += string.Format(" and [Produto.ID] = '{0}'", filtro.Produto.ID);
                    if (!string.IsNullOrWhiteSpace(filtro.Produto.Codigo)) where += " and [Produto.Codigo] = '" + Escape(filtro.Produto.Codigo) + "'";
                    if (!string.IsNullOrWhiteSpace(filtro.Produto.Nome)) where += " and [Produto.Nome] like '" + Escape(filtro.Produto.Nome) + "%'";
                    if (filtro.Produto.Imagem != null)
                    {
                        if (filtro.Produto.Imagem.ID != Guid.Empty) where += string.Format(" and [Produto.Imagem.ID] = '{0}'", filtro.Produto.Imagem.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.Produto.Imagem.Codigo)) where += " and [Produto.Imagem.Codigo] = '" + Escape(filtro.Produto.Imagem.Codigo) + "'";
                        if (!string.IsNullOrWhiteSpace(filtro.Produto.Imagem.Nome)) where += " and [Produto.Imagem.Nome] like '" + Escape(filtro.Produto.Imagem.Nome) + "%'";
                        // Here the image Url is escaped and prefix-matched like Nome, for example
                        // "img" becomes like 'img%'.
                        if (!string.IsNullOrWhiteSpace(filtro.Produto.Imagem.Url)) where += " and [Produto.Imagem.Url] like '" + Escape(filtro.Produto.Imagem.Url) + "%'";
                    }
                }

                if (filtro.Look != null)
                {
                    if (filtro.Look.ID != Guid.Empty) where += string.Format(" and [Look.ID] = '{0}'", filtro.Look.ID);
                    if (!string.IsNullOrWhiteSpace(filtro.Look.Codigo)) where += " and [Look.Codigo] = '" + Escape(filtro.Look.Codigo) + "'";
                    if (!string.IsNullOrWhiteSpace(filtro.Look.Nome)) where += " and [Look.Nome] like '" + Escape(filtro.Look.Nome) + "%'";
                    // The Look's image gets the same four filters as the product's image, applied
                    // to the Look.Imagem columns.
                    if (filtro.Look.Imagem != null)
                    {
                        if (filtro.Look.Imagem.ID != Guid.Empty) where += string.Format(" and [Look.Imagem.ID] = '{0}'", filtro.Look.Imagem.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.Look.Imagem.Codigo)) where += " and [Look.Imagem.Codigo] = '" + Escape(filtro.Look.Imagem.Codigo) + "'";
                        if (!string.IsNullOrWhiteSpace(filtro.Look.Imagem.Nome)) where += " and [Look.Imagem.Nome] like '" + Escape(filtro.Look.Imagem.Nome) + "%'";
                        if (!string.IsNullOrWhiteSpace(filtro.Look.Imagem.Url)) where += " and [Look.Imagem.Url] like '" + Escape(filtro.Look.Imagem.Url) + "%'";
                    }
                }
            }

            // Wrapping the view as derived table sw lets the dotted names be referenced as plain
            // columns. Substring(5) removes the first " and ", so a filter with only Look.ID set
            // produces "where [Look.ID] = '...'".
            if (!string.IsNullOrWhiteSpace(where)) query = "select * from (" + query + ") as sw where " + where.Substring(5);
            return query;
        }
        public List<entities.LookProduto> GetAll(entities.LookProduto filtro)
        {
            var query = QueryAll(filtro);
            var data = Command.ExecuteReader(query);
            var result = ConvertData(data);
            return result;
        }
        /// <summary>
        /// Paging and ordering are delegated to Command.ExecuteReader through sortExpression, skip
        /// and take. The WHERE text is still built by QueryAll.
        /// </summary>
        public List<entities.LookProduto> GetAll(entities.LookProduto filtro, string sortExpression, int skip, int take)
        {
            var query = QueryAll(filtro);
            var data = Command.ExecuteReader(query, sortExpression, skip, take);
            var result = ConvertData(data);
            return result;
        }
        public int Count(entities.LookProduto filtro)
        {
            var query = QueryAll(filtro);
            // The filtered query is nested as derived table sc under count(0), so the total
            // honours every filter GetAll applies. ExecuteScalar's result is converted with
            // ToInt32(0).
            query = "select count(0) from (" + query + ") sc";
            var result = Command.ExecuteScalar(query).ToInt32(0);
            return result;
        }
        public List<Dictionary<string, object>> GroupAll(entities.LookProduto filtro, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            var query = QueryAll(filtro);
            // Calls the inherited GroupAll that accepts raw SQL, supplying the filtered query
            // together with the caller's expression, grouping and order arrays.
            var result = GroupAll(query, expressoes, agrupamentos, ordem);
            return result;
        }

        public override void BuildSaveCommand(entities.LookProduto item)
        {
            // The base BuildSaveCommand runs before this fragment is added. ChangeKind from the
            // base class then tags the LookProduct fragment.
            base.BuildSaveCommand(item);

            var table = CommandBuilder.AddTableFragment("LookProduct", ChangeKind);
            table.DataQuery.AddColumnItem("ID", item.ID, true);
            // ProductID and LookID come from the nested objects' IDs. A missing Produto or Look
            // writes a null instead of failing.
            table.DataQuery.AddColumnItem("ProductID", item.Produto?.ID);
            table.DataQuery.AddColumnItem("LookID", item.Look?.ID);

            // Only ID identifies the row to change; ProductID and LookID play no part in locating
            // it.
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", item.ID), Conditional.Equal);
        }
    }
}
