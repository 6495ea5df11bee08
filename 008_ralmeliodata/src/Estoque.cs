/*
 * Reads and writes stock records. Reads run the CEstoque query, optionally wrapped in a where
 * clause built from search keys, a filter entity, quantity bounds and a list of company IDs. Each
 * result row becomes a stock entity with nested company, product, variant, quantity and last
 * in/out dates, and its positions are loaded through the PosicaoEstoque member. GetAll, Count and
 * GroupAll all take their text from QueryAll, so they filter the same way. Saving adds the stock
 * row to the shared CommandBuilder first, then has PosicaoEstoque add each position to that same
 * builder.
 */
using ralmelio.entities;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ralmelio.data
{
    public class Estoque : Base<ralmelio.entities.Estoque>
    {
        /// <summary>
        /// Passes "Stock" and the caller's builder and sync provider to the base, so saves join
        /// whatever command the caller is assembling.
        /// </summary>
        public Estoque(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("Stock", commandBuilder, syncTaskProvider)
        {
            // Runs after the base constructor, so the positions object receives the base's
            // CommandBuilder and SyncTaskProvider, and its save fragments land in the same builder
            // as the stock row's.
            PosicaoEstoque = new PosicaoEstoque(this.CommandBuilder, this.SyncTaskProvider);
        }

        /// <summary>
        /// Reads whatever CommandBuilder and SyncTaskProvider the base holds after its one-argument
        /// constructor, so positions still share them with this object.
        /// </summary>
        public Estoque() : base("Stock")
        {
            PosicaoEstoque = new PosicaoEstoque(this.CommandBuilder, this.SyncTaskProvider);
        }

        /// <summary>
        /// ConvertData loads positions through this property and BuildSaveCommand saves through it,
        /// so replacing it redirects both.
        /// </summary>
        public PosicaoEstoque PosicaoEstoque { get; set; }

        /// <summary>
        /// ConvertData and QueryAll address columns by dotted names such as [Produto.Codigo], so
        /// CEstoque must expose its columns under those names; nolock reads without taking shared
        /// locks.
        /// </summary>
        protected override string GetQuery()
        {
            return @"select a.*
	                from [CEstoque] a (nolock)
                ";
        }

        /// <summary>
        /// Maps each row dictionary to one entity. Filial is filled only with its Empresa, so
        /// fields such as CodigoLoja stay unset even though QueryAll can filter on them.
        /// UltimaEntrada and UltimaSaida are always created, holding a null Emissao when the date
        /// is missing. Posicoes makes one PosicaoEstoque.GetAll call per row, filtered by that
        /// row's ID.
        /// </summary>
        protected override List<ralmelio.entities.Estoque> ConvertData(List<Dictionary<string, object>> data)
        {
            var query = (from item in data
                         select new entities.Estoque()
                         {
                             // The same "ID" value also builds the Estoque filter for Posicoes
                             // below, which ties each position list to its own row.
                             ID = item.GetValue("ID").ToGuid(),
                             Filial = new entities.Filial
                             {
                                 Empresa = new entities.Empresa
                                 {
                                     ID = item.GetValue("Filial.Empresa.ID").ToGuid(),
                                     Codigo = item.GetValue("Filial.Empresa.Codigo").ToString(),
                                     Nome = item.GetValue("Filial.Empresa.Nome").ToString(),
                                 }
                             },
                             Produto = new entities.Produto
                             {
                                 ID = item.GetValue("Produto.ID").ToGuid(),
                                 Codigo = item.GetValue("Produto.Codigo").ToString(),
                                 Nome = item.GetValue("Produto.Nome").ToString(),
                             },
                             Variante = new entities.Variante
                             {
                                 ID = item.GetValue("Variante.ID").ToGuid(),
                                 Codigo = item.GetValue("Variante.Codigo").ToString(),
                                 Nome = item.GetValue("Variante.Nome").ToString()
                             },
                             Quantidade = item.GetValue("Quantidade").ToDouble(),
                             UltimaEntrada = new entities.Entrada
                             {
                                 Emissao = item.GetValue("UltimaEntrada.Emissao").ToDateTimeNullable()
                             },
                             UltimaSaida = new entities.Saida
                             {
                                 Emissao = item.GetValue("UltimaSaida.Emissao").ToDateTimeNullable()
                             },
                             Posicoes = PosicaoEstoque.GetAll(
                                new entities.PosicaoEstoque
                                {
                                    Estoque = new entities.Estoque
                                    {
                                        ID = item.GetValue("ID").ToGuid()
                                    }
                                })
                         }
             ).ToList();

            // ToList runs the projection immediately, so every row's positions have been fetched
            // before the list is returned.
            return query;
        }

        /// <summary>
        /// Each condition is appended with a leading " and ". Substring(5) at the end removes the
        /// first one. For example, with only Produto.ID set, where is " and [Produto.ID] = 'x'",
        /// which becomes "[Produto.ID] = 'x'". The result is "select * from (&lt;Query&gt;) as sw
        /// where [Produto.ID] = 'x'". With no conditions, Query is returned unchanged.
        /// </summary>
        public string QueryAll(string chaves, entities.Estoque filtro, entities.Estoque filtroDe, entities.Estoque filtroAte, List<entities.Estoque> filtroEm)
        {
            var q = Query;
            var where = string.Empty;

            // The six code and name columns are concatenated and matched against a single pattern,
            // so one search key can match across field boundaries.
            if (chaves.ToHasValue())
                where += " and [Filial.Empresa.Codigo] + [Filial.Empresa.Nome] + [Produto.Codigo] + [Produto.Nome] + [Variante.Codigo] + [Variante.Nome] like '" + chaves.ToSqlSearchKey() + "'";

            if (filtro != null)
            {
                if (filtro.Filial != null)
                {
                    // Codes are matched with like on the ToSqlString(true) value, so the pattern
                    // has no added wildcards.
                    if (filtro.Filial.CodigoLoja.ToHasValue())
                        where += " and [Filial.CodigoLoja] like '" + filtro.Filial.CodigoLoja.ToSqlString(true) + "'";

                    if (filtro.Filial.Empresa != null)
                    {
                        // IDs are compared with equality on their formatted value, not with like.
                        if (filtro.Filial.Empresa.ID.ToHasValue())
                            where += string.Format(" and [Filial.Empresa.ID] = '{0}'", filtro.Filial.Empresa.ID);

                        if (filtro.Filial.Empresa.Codigo.ToHasValue())
                            where += " and [Filial.Empresa.Codigo] like '" + filtro.Filial.Empresa.Codigo.ToSqlString(true) + "'";

                        // This is the only name filter that uses ToSqlString with a trailing '%',
                        // making it a prefix match. The other Nome filters use ToSqlSearchKey
                        // instead.
                        if (filtro.Filial.Empresa.Nome.ToHasValue())
                            where += " and [Filial.Empresa.Nome] like '" + filtro.Filial.Empresa.Nome.ToSqlString(true) + "%'";

                        if (filtro.Filial.Empresa.CNPJ.ToHasValue())
                            where += " and [Filial.Empresa.CNPJ] like '" + filtro.Filial.Empresa.CNPJ.ToSqlString(true) + "'";
                    }
                }

                if (filtro.Produto != null)
                {
                    if (filtro.Produto.ID.ToHasValue())
                        where += string.Format(" and [Produto.ID] = '{0}'", filtro.Produto.ID);

                    if (filtro.Produto.Codigo.ToHasValue())
                        where += " and [Produto.Codigo] like '" + filtro.Produto.Codigo.ToSqlString(true) + "'";

                    if (filtro.Produto.Nome.ToHasValue())
                        where += " and [Produto.Nome] like '" + filtro.Produto.Nome.ToSqlSearchKey() + "'";

                    // Each product category (Tipo, Colecao, Grupo, Subgrupo, Linha, Marca, Grade)
                    // repeats the same ID/Codigo/Nome pattern. Each one is checked only when that
                    // nested object is non-null.
                    if (filtro.Produto.Tipo != null)
                    {
                        if (filtro.Produto.Tipo.ID.ToHasValue())
                            where += string.Format(" and [Produto.Tipo.ID] = '{0}'", filtro.Produto.Tipo.ID);

                        if (filtro.Produto.Tipo.Codigo.ToHasValue())
                            where += " and [Produto.Tipo.Codigo] like '" + filtro.Produto.Tipo.Codigo.ToSqlString(true) + "'";

                        if (filtro.Produto.Tipo.Nome.ToHasValue())
                            where += " and [Produto.Tipo.Nome] like '" + filtro.Produto.Tipo.Nome.ToSqlSearchKey() + "'";
                    }

                    if (filtro.Produto.Colecao != null)
                    {
                        if (filtro.Produto.Colecao.ID.ToHasValue())
                            where += string.Format(" and [Produto.Colecao.ID] = '{0}'", filtro.Produto.Colecao.ID);

                        if (filtro.Produto.Colecao.Codigo.ToHasValue())
                            where += " and [Produto.Colecao.Codigo] like '" + filtro.Produto.Colecao.Codigo.ToSqlString(true) + "'";

                        if (filtro.Produto.Colecao.Nome.ToHasValue())
                            where += " and [Produto.Colecao.Nome] like '" + filtro.Produto.Colecao.Nome.ToSqlSearchKey() + "'";
                    }

                    if (filtro.Produto.Grupo != null)
                    {
                        if (filtro.Produto.Grupo.ID.ToHasValue())
                            where += string.Format(" and [Produto.Grupo.ID] = '{0}'", filtro.Produto.Grupo.ID);

                        if (filtro.Produto.Grupo.Codigo.ToHasValue())
                            where += " and [Produto.Grupo.Codigo] like '" + filtro.Produto.Grupo.Codigo.ToSqlString(true) + "'";

                        if (filtro.Produto.Grupo.Nome.ToHasValue())
                            where += " and [Produto.Grupo.Nome] like '" + filtro.Produto.Grupo.Nome.ToSqlSearchKey() + "'";
                    }

                    if (filtro.Produto.Subgrupo != null)
                    {
                        if (filtro.Produto.Subgrupo.ID.ToHasValue())
                            where += string.Format(" and [Produto.Subgrupo.ID] = '{0}'", filtro.Produto.Subgrupo.ID);

                        if (filtro.Produto.Subgrupo.Codigo.ToHasValue())
                            where += " and [Produto.Subgrupo.Codigo] like '" + filtro.Produto.Subgrupo.Codigo.ToSqlString(true) + "'";

                        if (filtro.Produto.Subgrupo.Nome.ToHasValue())
                            where += " and [Produto.Subgrupo.Nome] like '" + filtro.Produto.Subgrupo.Nome.ToSqlSearchKey() + "'";
                    }

                    if (filtro.Produto.Linha != null)
                    {
                        if (filtro.Produto.Linha.ID.ToHasValue())
                            where += string.Format(" and [Produto.Linha.ID] = '{0}'", filtro.Produto.Linha.ID);

                        if (filtro.Produto.Linha.Codigo.ToHasValue())
                            where += " and [Produto.Linha.Codigo] like '" + filtro.Produto.Linha.Codigo.ToSqlString(true) + "'";

                        if (filtro.Produto.Linha.Nome.ToHasValue())
                            where += " and [Produto.Linha.Nome] like '" + filtro.Produto.Linha.Nome.ToSqlSearchKey() + "'";
                    }

                    if (filtro.Produto.Marca != null)
                    {
                        if (filtro.Produto.Marca.ID.ToHasValue())
                            where += string.Format(" and [Produto.Marca.ID] = '{0}'", filtro.Produto.Marca.ID);

                        if (filtro.Produto.Marca.Codigo.ToHasValue())
                            where += " and [Produto.Marca.Codigo] like '" + filtro.Produto.Marca.Codigo.ToSqlString(true) + "'";

                        if (filtro.Produto.Marca.Nome.ToHasValue())
                            where += " and [Produto.Marca.Nome] like '" + filtro.Produto.Marca.Nome.ToSqlSearchKey() + "'";
                    }

                    if (filtro.Produto.Grade != null)
                    {
                        if (filtro.Produto.Grade.ID.ToHasValue())
                            where += string.Format(" and [Produto.Grade.ID] = '{0}'", filtro.Produto.Grade.ID);

                        if (filtro.Produto.Grade.Codigo.ToHasValue())
                            where += " and [Produto.Grade.Codigo] like '" + filtro.Produto.Grade.Codigo.ToSqlString(true) + "'";

                        if (filtro.Produto.Grade.Nome.ToHasValue())
                            where += " and [Produto.Grade.Nome] like '" + filtro.Produto.Grade.Nome.ToSqlSearchKey() + "'";
                    }
                }

                if (filtro.Variante != null)
                {
                    if (filtro.Variante.ID.ToHasValue())
                        where += string.Format(" and [Variante.ID] = '{0}'", filtro.Variante.ID);

                    if (filtro.Variante.Codigo.ToHasValue())
                        where += " and [Variante.Codigo] like '" + filtro.Variante.Codigo.ToSqlString(true) + "'";

                    if (filtro.Variante.Nome.ToHasValue())
                        where += " and [Variante.Nome] like '" + filtro.Variante.Nome.ToSqlSearchKey() + "'";
                }
            }

            // Only Quantidade is read from filtroDe and filtroAte; both bounds are inclusive.
            // InvariantCulture writes the value with a '.' decimal separator, so 2.5 becomes '2.5'
            // whatever the current culture is.
            if (filtroDe != null)
            {
                if (filtroDe.Quantidade.HasValue)
                    where += string.Format(CultureInfo.InvariantCulture, " and [Quantidade] >= '{0}'", filtroDe.Quantidade.Value);
            }

            if (filtroAte != null)
            {
                if (filtroAte.Quantidade.HasValue)
                    where += string.Format(CultureInfo.InvariantCulture, " and [Quantidade] <= '{0}'", filtroAte.Quantidade.Value);
            }

            if (filtroEm != null)
            {
                // Keeps only entries with a company ID and quotes each one, so two IDs a and b
                // give "'a','b'" and the condition "in ('a','b')". Every entry must have Filial
                // and Empresa set, or the lambda throws NullReferenceException.
                var i = string.Join(",", filtroEm.Where(a => a.Filial.Empresa.ID.ToHasValue()).Select(a => string.Format("'{0}'", a.Filial.Empresa.ID)).ToArray());
                // A list with no usable IDs adds no condition, so it filters nothing instead of
                // returning no rows.
                if (i.ToHasValue())
                    where += " and [Filial.Empresa.ID] in (" + i + ")";
            }

            // Wrapping the query as the derived table sw lets the where clause refer to the inner
            // result's dotted column names.
            if (where.ToHasValue())
                q = "select * from (" + q + ") as sw where " + where.Substring(5);

            return q;
        }

        /// <summary>
        /// An empty sortExpression falls back, via ToDefault, to ordering by product code, variant
        /// code and company code.
        /// </summary>
        public override List<ralmelio.entities.Estoque> GetAll(string sortExpression, int skip, int take)
        {
            var result = base.GetAll(sortExpression.ToDefault("[Produto.Codigo], [Variante.Codigo], [Filial.Empresa.Codigo]"), skip, take);
            return result;
        }

        /// <summary>
        /// No sort expression or paging is passed, so row order is whatever the database returns.
        /// </summary>
        public List<ralmelio.entities.Estoque> GetAll(string chaves, ralmelio.entities.Estoque filtro, ralmelio.entities.Estoque filtroDe, ralmelio.entities.Estoque filtroAte, List<ralmelio.entities.Estoque> filtroEm)
        {
            var q = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            var data = Command.ExecuteReader(q);
            var result = ConvertData(data);
            return result;
        }

        /// <summary>
        /// Uses the same default ordering as the unfiltered GetAll, so pages line up whether or not
        /// filters are given.
        /// </summary>
        public List<ralmelio.entities.Estoque> GetAll(string chaves, ralmelio.entities.Estoque filtro, ralmelio.entities.Estoque filtroDe, ralmelio.entities.Estoque filtroAte, List<ralmelio.entities.Estoque> filtroEm, string sortExpression, int skip, int take)
        {
            var q = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            var data = Command.ExecuteReader(q, sortExpression.ToDefault("[Produto.Codigo], [Variante.Codigo], [Filial.Empresa.Codigo]"), skip, take);
            var result = ConvertData(data);
            return result;
        }

        /// <summary>
        /// Counts over the full filtered text with no paging, so the result is the total that the
        /// paged GetAll is sliced from.
        /// </summary>
        public int Count(string chaves, ralmelio.entities.Estoque filtro, ralmelio.entities.Estoque filtroDe, ralmelio.entities.Estoque filtroAte, List<ralmelio.entities.Estoque> filtroEm)
        {
            var q = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            q = string.Format("select count(0) from ({0}) sc", q);
            var result = Command.ExecuteScalar(q).ToInt32();
            return result;
        }

        /// <summary>
        /// Passes the filtered query text and the expression, grouping, ordering and having arrays
        /// to the base GroupAll overload unchanged.
        /// </summary>
        public List<Dictionary<string, object>> GroupAll(string chaves, ralmelio.entities.Estoque filtro, ralmelio.entities.Estoque filtroDe, ralmelio.entities.Estoque filtroAte, List<ralmelio.entities.Estoque> filtroEm, string[] expressoes, string[] agrupamentos, string[] ordem, string[] contendo)
        {
            var q = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            var result = GroupAll(q, expressoes, agrupamentos, ordem, contendo);
            return result;
        }

        /// <summary>
        /// Calls the base first, then adds this entity's fragment with TableName and ChangeKind.
        /// Entity properties map to differently named columns (Filial.Empresa.ID to BusinessUnitID,
        /// Quantidade to Qtty). Null-conditional access stores null for a missing Filial, Empresa,
        /// Produto, Variante or entry/exit object instead of throwing.
        /// </summary>
        public override void BuildSaveCommand(entities.Estoque entity)
        {
            base.BuildSaveCommand(entity);

            var table = CommandBuilder
                .AddTableFragment(TableName, ChangeKind);

            // ID is marked as the primary key and is also the where condition below, which ties
            // the fragment to this row.
            table.DataQuery.AddColumnItem("ID", entity.ID, isPrimaryKey: true);
            table.DataQuery.AddColumnItem("BusinessUnitID", entity.Filial?.Empresa?.ID);
            table.DataQuery.AddColumnItem("ProductID", entity.Produto?.ID);
            table.DataQuery.AddColumnItem("ProductVariantID", entity.Variante?.ID);
            table.DataQuery.AddColumnItem("Qtty", entity.Quantidade);
            table.DataQuery.AddColumnItem("LastIn", entity.UltimaEntrada?.Emissao);
            table.DataQuery.AddColumnItem("LastOut", entity.UltimaSaida?.Emissao);

            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

            // A null Posicoes is treated as an empty list. Position fragments are added after the
            // stock fragment, in the same builder that PosicaoEstoque received in the constructor.
            foreach (var item in entity.Posicoes ?? new List<entities.PosicaoEstoque>())
                this.PosicaoEstoque.BuildSaveCommand(item);
        }
    }
}
