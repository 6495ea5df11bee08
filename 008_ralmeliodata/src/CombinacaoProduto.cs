/*
 * Reads and writes product-to-product associations, where each record pairs a Produto with a
 * Combinado product and carries the combined product's image. Reads go through the view text from
 * GetQuery, and ConvertData rebuilds its flattened dotted columns into nested entities. QueryAll
 * turns a sample filter entity into a wrapped WHERE clause. GetAll, Count and GroupAll all start
 * from that same text, so their filters always agree. BuildSaveCommand runs no SQL itself; it only
 * registers a ProductAssociation table fragment with the shared CommandBuilder.
 */
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;


namespace ralmelio.data
{
    public class CombinacaoProduto : Base<ralmelio.entities.CombinacaoProduto>
    {
        /// <summary>
        /// Both constructors pass the base class the name ProductAssociation, the same table
        /// BuildSaveCommand writes. The parameterless one supplies no command builder or sync task
        /// provider.
        /// </summary>
        public CombinacaoProduto(ralmelio.data.SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("ProductAssociation", commandBuilder, syncTaskProvider) { }
        public CombinacaoProduto() : base("ProductAssociation") { }

        /// <summary>
        /// Reads come from the CCombinacaoProduto view rather than the table. Its result columns
        /// carry dotted names such as Produto.ID, which ConvertData and QueryAll use verbatim.
        /// </summary>
        protected override string GetQuery() => @"
                select a.*
                    from [CCombinacaoProduto] a
                ";

        /// <summary>
        /// Doubles every single quote so it survives inside a quoted SQL literal, for example a'b
        /// becomes a''b. A null input returns null.
        /// </summary>
        private static string Escape(string value) => value?.Replace("'", "''");

        /// <summary>
        /// Builds one entity per row dictionary and always creates the Produto, Combinado and
        /// Combinado.Imagem objects, even when their IDs come back empty. A column key absent from
        /// the row makes the dictionary indexer throw KeyNotFoundException.
        /// </summary>
        protected override List<entities.CombinacaoProduto> ConvertData(List<Dictionary<string, object>> data) =>
            data.Select(item => new entities.CombinacaoProduto
            {
                ID = item["ID"].ToGuid(),

                Produto = new entities.Produto
                {
                    ID = item["Produto.ID"].ToGuid(),
                    Codigo = item["Produto.Codigo"].ToString(),
                    Nome = item["Produto.Nome"].ToString()
                },

                Combinado = new entities.Produto
                {
                    ID = item["Combinado.ID"].ToGuid(),
                    Codigo = item["Combinado.Codigo"].ToString(),
                    Nome = item["Combinado.Nome"].ToString(),
                    Imagem = new entities.Arquivo
                    {
                        ID = item["Combinado.Imagem.ID"].ToGuid(),
                        Codigo = item["Combinado.Imagem.Codigo"].ToString(),
                        Nome = item["Combinado.Imagem.Nome"].ToString(),
                        Url = item["Combinado.Imagem.Url"].ToString()
                    }
                }
            }).ToList();

        /// <summary>
        /// Each populated field of the sample adds one " and ..." condition. Guid.Empty and null or
        /// whitespace strings mean "no filter". Codigo fields match exactly, and Nome fields match
        /// as a prefix through the appended %. A null filter, or a null nested object, contributes
        /// nothing.
        /// </summary>
        public string QueryAll(entities.CombinacaoProduto filtro)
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
                }

                if (filtro.Combinado != null)
                {
                    if (filtro.Combinado.ID != Guid.Empty) where += string.Format(" and [Combinado.ID] = '{0}'", filtro.Combinado.ID);
                    if (!string.IsNullOrWhiteSpace(filtro.Combinado.Codigo)) where += " and [Combinado.Codigo] = '" + Escape(filtro.Combinado.Codigo) + "'";
                    if (!string.IsNullOrWhiteSpace(filtro.Combinado.Nome)) where += " and [Combinado.Nome] like '" + Escape(filtro.Combinado.Nome) + "%'";
                    if (filtro.Combinado.Imagem != null)
                    {
                        if (filtro.Combinado.Imagem.ID != Guid.Empty) where += string.Format(" and [Combinado.Imagem.ID] = '{0}'", filtro.Combinado.Imagem.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.Combinado.Imagem.Codigo)) where += " and [Combinado.Imagem.Codigo] = '" + Escape(filtro.Combinado.Imagem.Codigo) + "'";
                        if (!string.IsNullOrWhiteSpace(filtro.Combinado.Imagem.Nome)) where += " and [Combinado.Imagem.Nome] like '" + Escape(filtro.Combinado.Imagem.Nome) + "%'";
                        // This image Url goes through ToSqlSearchKey instead of Escape, and no %
                        // is appended here, unlike the Nome filters above.
                        if (!string.IsNullOrWhiteSpace(filtro.Combinado.Imagem.Url)) where += " and [Combinado.Imagem.Url] like '" + filtro.Combinado.Imagem.Url.ToSqlSearchKey() + "'";
                    }
                }
            }

            // The base query becomes a derived table aliased sw so the conditions can name the
            // view's dotted columns. Substring(5) strips the leading " and " (five characters): "
            // and [ID] = 'x'" becomes "[ID] = 'x'". With no conditions, the bare view query is
            // returned.
            if (!string.IsNullOrWhiteSpace(where)) query = "select * from (" + query + ") as sw where " + where.Substring(5);
            return query;
        }
        public List<entities.CombinacaoProduto> GetAll(entities.CombinacaoProduto filtro)
        {
            var query = QueryAll(filtro);
            var data = Command.ExecuteReader(query);
            var result = ConvertData(data);
            return result;
        }
        /// <summary>
        /// Uses the same filter as the overload above, but sorting and skip/take paging are handled
        /// by Command.ExecuteReader.
        /// </summary>
        public List<entities.CombinacaoProduto> GetAll(entities.CombinacaoProduto filtro, string sortExpression, int skip, int take)
        {
            var query = QueryAll(filtro);
            var data = Command.ExecuteReader(query, sortExpression, skip, take);
            var result = ConvertData(data);
            return result;
        }
        public int Count(entities.CombinacaoProduto filtro)
        {
            var query = QueryAll(filtro);
            // Counting over the filtered query as derived table sc keeps the count consistent with
            // the rows GetAll would return.
            query = "select count(0) from (" + query + ") sc";
            var result = Command.ExecuteScalar(query).ToInt32(0);
            return result;
        }
        public List<Dictionary<string, object>> GroupAll(entities.CombinacaoProduto filtro, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            var query = QueryAll(filtro);
            // Hands the filtered SQL to the base GroupAll overload; the expression, grouping and
            // ordering arrays pass through untouched.
            var result = GroupAll(query, expressoes, agrupamentos, ordem);
            return result;
        }

        public override void BuildSaveCommand(entities.CombinacaoProduto item)
        {
            // The base step runs first; the fragment added next uses the base member ChangeKind as
            // its kind of change.
            base.BuildSaveCommand(item);

            var table = CommandBuilder.AddTableFragment("ProductAssociation", ChangeKind);
            table.DataQuery.AddColumnItem("ID", item.ID, true);
            // Entity properties map onto the table's own column names. A null Produto or Combinado
            // yields a null ID value instead of throwing.
            table.DataQuery.AddColumnItem("ProductID", item.Produto?.ID);
            table.DataQuery.AddColumnItem("ProductAssociationID", item.Combinado?.ID);

            // The target row is matched on ID alone, the same column added above with the true
            // flag.
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", item.ID), Conditional.Equal);
        }
    }
}
