/*
 * Reads and writes product media entries: ordered images or embedded HTML tied to a product and
 * optionally a variant, with an Arquivo file and per-channel display flags. Reads use the
 * CMidiaProduto view; ConvertData maps its dotted columns into MidiaProduto with nested Produto,
 * Variante, Arquivo and MidiaProdutoExibir objects. QueryAll translates a sample entity, including
 * nullable numbers, enum and booleans, into WHERE conditions that both GetAll overloads, Count and
 * GroupAll reuse. BuildSaveCommand maps the entity onto the ProductMedia table's English column
 * names and queues that fragment on the CommandBuilder.
 */
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;


namespace ralmelio.data
{
    public class MidiaProduto : Base<ralmelio.entities.MidiaProduto>
    {
        /// <summary>
        /// ProductMedia, passed here to the base class, is the same table name BuildSaveCommand
        /// writes to.
        /// </summary>
        public MidiaProduto(ralmelio.data.SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("ProductMedia", commandBuilder, syncTaskProvider) { }
        public MidiaProduto() : base("ProductMedia") { }

        /// <summary>
        /// The view exposes flat columns, with nested data under names like Exibir.B2C. These are
        /// the keys ConvertData reads and QueryAll filters.
        /// </summary>
        protected override string GetQuery() => @"
                select a.*
                    from [CMidiaProduto] a
                ";

        /// <summary>
        /// Escapes by doubling single quotes, for example it's becomes it''s, so the text cannot
        /// end the literal early. Null returns null.
        /// </summary>
        private static string Escape(string value) => value?.Replace("'", "''");

        /// <summary>
        /// Every row yields a full object graph; Produto, Variante, Arquivo and Exibir are
        /// instantiated even when their columns are empty. Sequencia uses ToInt32(0), and Tipo uses
        /// ToEnum with MidiaProdutoTipo.Imagem as its argument.
        /// </summary>
        protected override List<entities.MidiaProduto> ConvertData(List<Dictionary<string, object>> data) =>
            data.Select(item => new entities.MidiaProduto
            {
                ID = item["ID"].ToGuid(),
                Sequencia = item["Sequencia"].ToInt32(0),
                Tipo = item["Tipo"].ToEnum(MidiaProdutoTipo.Imagem),
                Titulo = item["Titulo"].ToString(),
                HtmlEmbutido = item["HtmlEmbutido"].ToString(),
                Url = item["Url"].ToString(),
                IndicaPrincipal = item["IndicaPrincipal"].ToBoolean(),
                Ativa = item["Ativa"].ToBoolean(),

                Produto = new entities.Produto
                {
                    ID = item["Produto.ID"].ToGuid(),
                    Codigo = item["Produto.Codigo"].ToString(),
                    Nome = item["Produto.Nome"].ToString()
                },
                Variante = new entities.Variante
                {
                    ID = item["Variante.ID"].ToGuid(),
                    Codigo = item["Variante.Codigo"].ToString(),
                    Nome = item["Variante.Nome"].ToString()
                },

                Arquivo = new entities.Arquivo
                {
                    ID = item["Arquivo.ID"].ToGuid(),
                    Codigo = item["Arquivo.Codigo"].ToString(),
                    Nome = item["Arquivo.Nome"].ToString(),
                    Url = item["Arquivo.Url"].ToString()
                },

                Exibir = new MidiaProdutoExibir
                {
                    AFV = item["Exibir.AFV"].ToBoolean(),
                    B2B = item["Exibir.B2B"].ToBoolean(),
                    B2C = item["Exibir.B2C"].ToBoolean(),
                    Catalogo = item["Exibir.Catalogo"].ToBoolean(),
                    Franquia = item["Exibir.Franquia"].ToBoolean(),
                    Loja = item["Exibir.Loja"].ToBoolean()
                }
            }).ToList();

        /// <summary>
        /// Only fields that carry a value become conditions. Nullable Sequencia, Tipo, Ativa and
        /// IndicaPrincipal are checked with HasValue; strings must be non-blank; Guids must differ
        /// from Guid.Empty. Titulo and Codigo are exact matches, and Nome fields are prefix matches
        /// with a trailing %.
        /// </summary>
        public string QueryAll(entities.MidiaProduto filtro)
        {
            var query = Query;
            var where = string.Empty;

            if (filtro != null)
            {
                if (filtro.ID != Guid.Empty) where += string.Format(" and [ID] = '{0}'", filtro.ID);
                if (filtro.Sequencia.HasValue) where += string.Format(" and [Sequencia] = '{0}'", filtro.Sequencia.Value);
                // The enum is cast to int, so the condition compares the stored numeric code
                // rather than the enum's name.
                if (filtro.Tipo.HasValue) where += string.Format(" and [Tipo] = '{0}'", (int)filtro.Tipo.Value);
                if (!string.IsNullOrWhiteSpace(filtro.Titulo)) where += " and [Titulo] = '" + Escape(filtro.Titulo) + "'";
                // string.Format renders a bool as True or False, so this condition reads [Ativa] =
                // 'True' or [Ativa] = 'False'.
                if (filtro.Ativa.HasValue) where += string.Format(" and [Ativa] = '{0}'", filtro.Ativa.Value);
                if (filtro.IndicaPrincipal.HasValue) where += string.Format(" and [IndicaPrincipal] = '{0}'", filtro.IndicaPrincipal.Value);
                // HtmlEmbutido and Url go through ToSqlSearchKey rather than Escape, and this
                // method adds no % to them.
                if (!string.IsNullOrWhiteSpace(filtro.HtmlEmbutido)) where += " and [HtmlEmbutido] like '" + filtro.HtmlEmbutido.ToSqlSearchKey() + "'";
                if (!string.IsNullOrWhiteSpace(filtro.Url)) where += " and [Url] like '" + filtro.Url.ToSqlSearchKey() + "'";

                if (filtro.Produto != null)
                {
                    if (filtro.Produto.ID != Guid.Empty) where += string.Format(" and [Produto.ID] = '{0}'", filtro.Produto.ID);
                    if (!string.IsNullOrWhiteSpace(filtro.Produto.Codigo)) where += " and [Produto.Codigo] = '" + Escape(filtro.Produto.Codigo) + "'";
                    if (!string.IsNullOrWhiteSpace(filtro.Produto.Nome)) where += " and [Produto.Nome] like '" + Escape(filtro.Produto.Nome) + "%'";
                }
                // Variante filters mirror Produto's: exact ID and Codigo, and Nome as a prefix.
                if (filtro.Variante != null)
                {
                    if (filtro.Variante.ID != Guid.Empty) where += string.Format(" and [Variante.ID] = '{0}'", filtro.Variante.ID);
                    if (!string.IsNullOrWhiteSpace(filtro.Variante.Codigo)) where += " and [Variante.Codigo] = '" + Escape(filtro.Variante.Codigo) + "'";
                    if (!string.IsNullOrWhiteSpace(filtro.Variante.Nome)) where += " and [Variante.Nome] like '" + Escape(filtro.Variante.Nome) + "%'";
                }

                if (filtro.Arquivo != null)
                {
                    if (filtro.Arquivo.ID != Guid.Empty) where += string.Format(" and [Arquivo.ID] = '{0}'", filtro.Arquivo.ID);
                    if (!string.IsNullOrWhiteSpace(filtro.Arquivo.Codigo)) where += " and [Arquivo.Codigo] = '" + Escape(filtro.Arquivo.Codigo) + "'";
                    if (!string.IsNullOrWhiteSpace(filtro.Arquivo.Nome)) where += " and [Arquivo.Nome] like '" + Escape(filtro.Arquivo.Nome) + "%'";
                    if (!string.IsNullOrWhiteSpace(filtro.Arquivo.Url)) where += " and [Arquivo.Url] like '" + filtro.Arquivo.Url.ToSqlSearchKey() + "'";
                }

                // Each of the six channel flags is filtered independently. A null flag leaves that
                // channel unconstrained, and a false flag filters for 'False' rows.
                if (filtro.Exibir != null)
                {
                    if (filtro.Exibir.AFV.HasValue) where += string.Format(" and [Exibir.AFV] = '{0}'", filtro.Exibir.AFV.Value);
                    if (filtro.Exibir.B2B.HasValue) where += string.Format(" and [Exibir.B2B] = '{0}'", filtro.Exibir.B2B.Value);
                    if (filtro.Exibir.B2C.HasValue) where += string.Format(" and [Exibir.B2C] = '{0}'", filtro.Exibir.B2C.Value);
                    if (filtro.Exibir.Catalogo.HasValue) where += string.Format(" and [Exibir.Catalogo] = '{0}'", filtro.Exibir.Catalogo.Value);
                    if (filtro.Exibir.Franquia.HasValue) where += string.Format(" and [Exibir.Franquia] = '{0}'", filtro.Exibir.Franquia.Value);
                    if (filtro.Exibir.Loja.HasValue) where += string.Format(" and [Exibir.Loja] = '{0}'", filtro.Exibir.Loja.Value);
                }
            }

            // The view query becomes derived table sw so its dotted columns can be filtered
            // directly. Substring(5) strips the first " and "; for example " and [Tipo] = '1'"
            // becomes "[Tipo] = '1'".
            if (!string.IsNullOrWhiteSpace(where)) query = "select * from (" + query + ") as sw where " + where.Substring(5);
            return query;
        }
        public List<entities.MidiaProduto> GetAll(entities.MidiaProduto filtro)
        {
            var query = QueryAll(filtro);
            var data = Command.ExecuteReader(query);
            var result = ConvertData(data);
            return result;
        }
        /// <summary>
        /// The paged overload lets Command.ExecuteReader apply sortExpression, skip and take on top
        /// of the filtered query.
        /// </summary>
        public List<entities.MidiaProduto> GetAll(entities.MidiaProduto filtro, string sortExpression, int skip, int take)
        {
            var query = QueryAll(filtro);
            var data = Command.ExecuteReader(query, sortExpression, skip, take);
            var result = ConvertData(data);
            return result;
        }
        public int Count(entities.MidiaProduto filtro)
        {
            var query = QueryAll(filtro);
            // Counting wraps the same filtered query as derived table sc, keeping totals aligned
            // with GetAll. The scalar goes through ToInt32(0).
            query = "select count(0) from (" + query + ") sc";
            var result = Command.ExecuteScalar(query).ToInt32(0);
            return result;
        }
        public List<Dictionary<string, object>> GroupAll(entities.MidiaProduto filtro, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            // Passes the filtered SQL to the base GroupAll overload along with the caller's
            // expressions, groupings and ordering, unchanged.
            var query = QueryAll(filtro);
            var result = GroupAll(query, expressoes, agrupamentos, ordem);
            return result;
        }

        /// <summary>
        /// Writes to the ProductMedia table. The ID column is passed with true and is also the
        /// where key, so updates target exactly one row.
        /// </summary>
        public override void BuildSaveCommand(entities.MidiaProduto item)
        {
            // Base preparation happens before the ProductMedia fragment is added, and that
            // fragment uses the inherited ChangeKind.
            base.BuildSaveCommand(item);

            var table = CommandBuilder.AddTableFragment("ProductMedia", ChangeKind);
            table.DataQuery.AddColumnItem("ID", item.ID, true);
            table.DataQuery.AddColumnItem("Sequence", item.Sequencia);
            table.DataQuery.AddColumnItem("Title", item.Titulo);
            // Tipo must have a value here; reading .Value on an empty nullable throws
            // InvalidOperationException. The enum is stored as its int code in TypeCode.
            table.DataQuery.AddColumnItem("TypeCode", (int)item.Tipo.Value);
            table.DataQuery.AddColumnItem("MediaHtml", item.HtmlEmbutido);
            table.DataQuery.AddColumnItem("MainMedia", item.IndicaPrincipal);
            table.DataQuery.AddColumnItem("Active", item.Ativa);
            // Product, variant and file links are written from the nested objects' IDs. A null
            // nested object writes a null instead of throwing.
            table.DataQuery.AddColumnItem("ProductID", item.Produto?.ID);
            table.DataQuery.AddColumnItem("ProductVariantID", item.Variante?.ID);
            table.DataQuery.AddColumnItem("MediaID", item.Arquivo?.ID);
            // Only the B2B and B2C display flags are written, and only when set. If Exibir is
            // null, the ?. chain yields null, the == true test is false, and the column is left
            // out. AFV, Catalogo, Franquia and Loja are never written by this method.
            if (item.Exibir?.B2B.HasValue == true) table.DataQuery.AddColumnItem("AllowedToB2B", item.Exibir?.B2B);
            if (item.Exibir?.B2C.HasValue == true) table.DataQuery.AddColumnItem("AllowedToB2C", item.Exibir?.B2C);
            table.DataQuery.AddColumnItem("Url", item.Url);

            table.DataQuery.AddWhereItem(new PairColumnValue("ID", item.ID), Conditional.Equal);
        }
    }
}
