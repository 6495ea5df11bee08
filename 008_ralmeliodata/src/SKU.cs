using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
    /// <summary>
    /// Data access for the CSKU view. Saves go to the SKU table.
    /// </summary>
    public class SKU : Base<entities.SKU>
    {
        public SKU(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("SKU", commandBuilder, syncTaskProvider)
        {
        }

        public SKU() : base("SKU")
        {
        }

        protected override string GetQuery()
        {
            return @"
                select a.*
                    from [CSKU] a
                ";
        }

        /// <summary>
        /// Codigo and Nome are read with ?., so null values stay null. Every key must still exist
        /// in the view.
        /// </summary>
        protected override List<entities.SKU> ConvertData(List<Dictionary<string, object>> data)
        {
            var query = data.Select(item => new entities.SKU()
            {
                ID = item["ID"].ToGuid(),
                Produto = new entities.Produto()
                {
                    ID = item["Produto.ID"].ToGuid(),
                    Codigo = item["Produto.Codigo"]?.ToString(),
                    Nome = item["Produto.Nome"]?.ToString()
                },
                Variante = new entities.Variante()
                {
                    ID = item["Variante.ID"].ToGuid(),
                    Codigo = item["Variante.Codigo"]?.ToString(),
                    Nome = item["Variante.Nome"]?.ToString()
                },
                Posicao = new entities.Posicao()
                {
                    ID = item["Posicao.ID"].ToGuid(),
                    Codigo = item["Posicao.Codigo"]?.ToString(),
                    Nome = item["Posicao.Nome"]?.ToString(),
                    Ativa = item["Posicao.Ativa"].ToBoolean()
                }
            });

            return query.ToList();
        }

        private static string EscapeSql(string value)
        {
            return value.Replace("'", "''");
        }

        /// <summary>
        /// A null filter adds no condition, and neither does an empty Guid or a blank string.
        /// Conditions are joined with and.
        /// </summary>
        public string QueryAll(entities.SKU filtro)
        {
            var query = GetQuery();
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

                if (filtro.Variante != null)
                {
                    if (filtro.Variante.ID != Guid.Empty)
                        where += string.Format(" and [Variante.ID] = '{0}'", filtro.Variante.ID);

                    if (!string.IsNullOrWhiteSpace(filtro.Variante.Codigo))
                        where += " and [Variante.Codigo] = '" + EscapeSql(filtro.Variante.Codigo) + "'";

                    if (!string.IsNullOrWhiteSpace(filtro.Variante.Nome))
                        where += " and [Variante.Nome] like '" + EscapeSql(filtro.Variante.Nome) + "%'";
                }

                if (filtro.Posicao != null)
                {
                    if (filtro.Posicao.ID != Guid.Empty)
                        where += string.Format(" and [Posicao.ID] = '{0}'", filtro.Posicao.ID);

                    if(!string.IsNullOrWhiteSpace(filtro.Posicao.Codigo))
                        where += " and [Posicao.Codigo] = '" + EscapeSql(filtro.Posicao.Codigo) + "'";

                    // Posicao.Nome is matched exactly, unlike the other Nome filters, which match
                    // by prefix.
                    if (!string.IsNullOrWhiteSpace(filtro.Posicao.Nome))
                        where += " and [Posicao.Nome] = '" + EscapeSql(filtro.Posicao.Nome) + "'";
                }
            }

            // Substring(5) removes the leading " and " of the first clause. The derived table lets
            // the dotted column names be filtered.
            if (!string.IsNullOrWhiteSpace(where))
                query = "select * from (" + query + ") sw where " + where.Substring(5);

            return query;
        }

        public List<entities.SKU> GetAll(entities.SKU filtro)
        {
            var query = QueryAll(filtro);

            var data = Command.ExecuteReader(query);
            var skuItens = ConvertData(data);

            return skuItens;
        }

        public List<entities.SKU> GetAll(entities.SKU filtro, string sortExpression, int skip, int take)
        {
            var query = QueryAll(filtro);
            var data = Command.ExecuteReader(query, sortExpression, skip, take);
            var produtos = ConvertData(data);

            return produtos;
        }

        /// <summary>
        /// The filtered query is wrapped in a derived table. SQL Server requires the sc alias on
        /// it, and count(0) counts every row.
        /// </summary>
        public int Count(entities.SKU filtro)
        {
            var query = QueryAll(filtro);
            query = "select count(0) from (" + query + ") sc";

            var cont = Command.ExecuteScalar(query).ToInt32();

            return cont;
        }

        /// <summary>
        /// A null list throws at skuIds.Count.
        /// </summary>
        public List<entities.SKU> GetListSKUs(List<Guid> skuIds)
        {
            // An empty list returns early. Remove(0, 2) would throw on an empty string, and IN ()
            // is not valid SQL.
            if (skuIds.Count == 0)
                return new List<entities.SKU>();

            var query = GetQuery();
            var whereIn = string.Empty;

            foreach (var skuID in skuIds)
            {
                whereIn += string.Format(", '{0}'", skuID);
            }

            // This drops the leading ", ". For example, two IDs a and b leave "'a', 'b'".
            var ids = whereIn.Remove(0, 2);

            // The base query becomes part of the format string, so it must contain no { or }, or
            // string.Format throws FormatException.
            var where = string.Format("select * from (" + query + ") sw where ID IN ({0})", ids);

            var data = Command.ExecuteReader(where);
            var skuItens = ConvertData(data);

            return skuItens;
        }

        /// <summary>
        /// This always updates, with rows matched on product, variant and grid position. Produto,
        /// Variante and Posicao are dereferenced directly, so none may be null.
        /// </summary>
        public override void BuildSaveCommand(entities.SKU entity)
        {
            base.BuildSaveCommand(entity);

            var tableFragment = CommandBuilder
                .AddTableFragment(TableName, ChangeKind.Update);

            tableFragment.DataQuery
                .AddColumnItem("ID", entity.ID, isPrimaryKey: true)
                .AddColumnItem("ProductID", entity.Produto.ID)
                .AddColumnItem("ProductVariantID", entity.Variante.ID)
                .AddColumnItem("GridOfProductItemID", entity.Posicao.ID)
                .AddWhereItem(new PairColumnValue("ProductID", entity.Produto.ID), Conditional.Equal, Logical.And)
                .AddWhereItem(new PairColumnValue("ProductVariantID", entity.Variante.ID), Conditional.Equal, Logical.And)
                .AddWhereItem(new PairColumnValue("GridOfProductItemID", entity.Posicao.ID), Conditional.Equal);
        }

        /// <summary>
        /// This runs at once against the SKU table, outside the command builder. It removes every
        /// SKU of the product.
        /// </summary>
        public void DeleteAll(Guid produtoID)
        {
            var query = string.Format("delete from [SKU] where [ProductID] = '{0}'", produtoID);

            Command.ExecuteNonQuery(query);
        }

        public List<Dictionary<string, object>> GroupAll(entities.SKU filtro, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            var query = QueryAll(filtro);

            var data = GroupAll(query, expressoes, agrupamentos, ordem);

            return data;
        }
    }
}
