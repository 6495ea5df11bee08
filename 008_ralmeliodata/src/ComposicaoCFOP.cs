/*
 * Loads tax code compositions together with their product, company and operation fiscal groups,
 * and lets callers search, page and count them. QueryAll turns a free-text key and a sample entity
 * into SQL conditions around the base query. GetAll runs that SQL and maps the rows through
 * ConvertData, and its paged overload adds a sort expression plus skip and take. Count wraps the
 * same SQL in a count, so a total always matches the filters used for the listed rows.
 */
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
    public class ComposicaoCFOP : BaseRestrict<ralmelio.entities.ComposicaoCFOP>
    {
        public ComposicaoCFOP()
            : base("TaxCodeComposition")
        {
        }

        protected override string GetQuery()
        {
            string q = @"select a.*
                    from [CComposicaoCFOP] a
                ";

            return q;
        }

        protected override List<ralmelio.entities.ComposicaoCFOP> ConvertData(List<Dictionary<string, object>> data)
        {
            // Every row yields one composition and three freshly built group objects, filled from
            // the dotted columns of the same row, so group data is never shared between entities;
            // TipoMovimentacao is converted with ToEnum into IndicadorTipoMovimentacao.
            List<ralmelio.entities.ComposicaoCFOP> list = data.Select(item =>
            {
                var model = new ralmelio.entities.ComposicaoCFOP
                {
                    ID = item["ID"].ToGuid(),
                    Codigo = item["Codigo"]?.ToString(),
                    CodigoExterior = item["CodigoExterior"]?.ToString(),
                    CodigoInterestadual = item["CodigoInterestadual"]?.ToString(),
                    Ativo = item["Ativo"].ToBoolean(),
                    GrupoFiscalProduto = new entities.GrupoFiscalProduto()
                    {
                        ID = item["GrupoFiscalProduto.ID"].ToGuid(),
                        Codigo = item["GrupoFiscalProduto.Codigo"]?.ToString(),
                        Nome = item["GrupoFiscalProduto.Nome"]?.ToString(),
                        Descricao = item["GrupoFiscalProduto.Descricao"]?.ToString(),
                        Ativo = item["GrupoFiscalProduto.Ativo"].ToBoolean()
                    },
                    GrupoFiscalEmpresa = new entities.GrupoFiscalEmpresa()
                    {
                        ID = item["GrupoFiscalEmpresa.ID"].ToGuid(),
                        Codigo = item["GrupoFiscalEmpresa.Codigo"]?.ToString(),
                        Nome = item["GrupoFiscalEmpresa.Nome"]?.ToString(),
                        Descricao = item["GrupoFiscalEmpresa.Descricao"]?.ToString(),
                        Ativo = item["GrupoFiscalEmpresa.Ativo"].ToBoolean()
                    },
                    GrupoFiscalOperacao = new entities.GrupoFiscalOperacao()
                    {
                        ID = item["GrupoFiscalOperacao.ID"].ToGuid(),
                        Codigo = item["GrupoFiscalOperacao.Codigo"]?.ToString(),
                        Nome = item["GrupoFiscalOperacao.Nome"]?.ToString(),
                        Descricao = item["GrupoFiscalOperacao.Descricao"]?.ToString(),
                        Ativo = item["GrupoFiscalOperacao.Ativo"].ToBoolean(),
                        GerarFinanceiro = item["GrupoFiscalOperacao.GerarFinanceiro"].ToBoolean(),
                        TipoMovimentacao = item["GrupoFiscalOperacao.TipoMovimentacao"].ToEnum<IndicadorTipoMovimentacao>()
                    }
                };

                return model;
            }).ToList();

            return list;
        }

        public string QueryAll(string chaves, ralmelio.entities.ComposicaoCFOP filtro, ralmelio.entities.ComposicaoCFOP filtroDe, ralmelio.entities.ComposicaoCFOP filtroAte, List<ralmelio.entities.ComposicaoCFOP> filtroEm)
        {
            string q = Query;
            // Every clause appended below starts with " and ", so clauses can be added in any
            // order and the leading connector is removed once at the end.
            string filter = string.Empty;

            // The searchable columns are joined into one string, with coalesce turning nulls into
            // empty text so one null column does not make the whole concatenation null; a single
            // LIKE then matches the key against any of them, or across their boundaries.
            if (chaves.ToHasValue())
                filter += @" and (coalesce(Codigo, '') + coalesce(CodigoInterestadual, '') + coalesce(CodigoExterior, '') + coalesce([GrupoFiscalProduto.Codigo], '') + coalesce([GrupoFiscalProduto.Nome], '') + coalesce([GrupoFiscalProduto.Descricao], '') + coalesce([GrupoFiscalEmpresa.Codigo], '') + coalesce([GrupoFiscalEmpresa.Nome], '') + coalesce([GrupoFiscalEmpresa.Descricao], '') + coalesce([GrupoFiscalOperacao.Codigo], '') + coalesce([GrupoFiscalOperacao.Nome], '') + coalesce([GrupoFiscalOperacao.Descricao], '') like '" + chaves.ToSqlSearchKey() + "')";

            // Each property of the sample entity adds a condition only when it holds a value, so
            // an empty sample filters nothing.
            if (filtro != null)
            {
                if (filtro.ID.ToHasValue())
                    filter += string.Format(" and ID = '{0}'", filtro.ID);

                // Ativo is nullable: null skips the filter, while a value is written through
                // string.Format, for example " and Ativo = 'True'".
                if (filtro.Ativo.HasValue)
                    filter += string.Format(" and Ativo = '{0}'", filtro.Ativo);

                // Codigo fields use LIKE on whatever ToSqlString returns, with no wildcard
                // appended, while the Nome fields further down get a trailing % added, which makes
                // them prefix matches.
                if (filtro.Codigo.ToHasValue())
                    filter += " and Codigo like '" + filtro.Codigo.ToSqlString(true) + "'";

                if (filtro.CodigoInterestadual.ToHasValue())
                    filter += " and CodigoInterestadual like '" + filtro.CodigoInterestadual.ToSqlString(true) + "'";

                if (filtro.CodigoExterior.ToHasValue())
                    filter += " and CodigoExterior like '" + filtro.CodigoExterior.ToSqlString(true) + "'";

                // Group conditions are only considered when the group object itself is non-null,
                // which avoids a NullReferenceException on its properties.
                if (filtro.GrupoFiscalOperacao != null)
                {
                    if (filtro.GrupoFiscalOperacao.ID.ToHasValue())
                        filter += string.Format(" and [GrupoFiscalOperacao.ID] = '{0}'", filtro.GrupoFiscalOperacao.ID);

                    if (filtro.GrupoFiscalOperacao.Codigo.ToHasValue())
                        filter += " and [GrupoFiscalOperacao.Codigo] like '" + filtro.GrupoFiscalOperacao.Codigo.ToSqlString(true) + "'";

                    if (filtro.GrupoFiscalOperacao.Nome.ToHasValue())
                        filter += " and [GrupoFiscalOperacao.Nome] like '" + filtro.GrupoFiscalOperacao.Nome.ToSqlString(true) + "%'";

                    if (filtro.GrupoFiscalOperacao.GerarFinanceiro.HasValue)
                        filter += string.Format(" and [GrupoFiscalOperacao.GerarFinanceiro] = '{0}'", filtro.GrupoFiscalOperacao.GerarFinanceiro);

                    // The enum is compared by its integer value, so (int)TipoMovimentacao is what
                    // the column must hold.
                    if (filtro.GrupoFiscalOperacao.TipoMovimentacao.HasValue)
                        filter += string.Format(" and [GrupoFiscalOperacao.TipoMovimentacao] = '{0}'", (int)filtro.GrupoFiscalOperacao.TipoMovimentacao.Value);
                }

                if (filtro.GrupoFiscalProduto != null)
                {
                    if (filtro.GrupoFiscalProduto.ID.ToHasValue())
                        filter += string.Format(" and [GrupoFiscalProduto.ID] = '{0}'", filtro.GrupoFiscalProduto.ID);

                    if (filtro.GrupoFiscalProduto.Codigo.ToHasValue())
                        filter += " and [GrupoFiscalProduto.Codigo] like '" + filtro.GrupoFiscalProduto.Codigo.ToSqlString(true) + "'";

                    if (filtro.GrupoFiscalProduto.Nome.ToHasValue())
                        filter += " and [GrupoFiscalProduto.Nome] like '" + filtro.GrupoFiscalProduto.Nome.ToSqlString(true) + "%'";
                }

                if (filtro.GrupoFiscalEmpresa != null)
                {
                    if (filtro.GrupoFiscalEmpresa.ID.ToHasValue())
                        filter += string.Format(" and [GrupoFiscalEmpresa.ID] = '{0}'", filtro.GrupoFiscalEmpresa.ID);

                    if (filtro.GrupoFiscalEmpresa.Codigo.ToHasValue())
                        filter += " and [GrupoFiscalEmpresa.Codigo] like '" + filtro.GrupoFiscalEmpresa.Codigo.ToSqlString(true) + "'";

                    if (filtro.GrupoFiscalEmpresa.Nome.ToHasValue())
                        filter += " and [GrupoFiscalEmpresa.Nome] like '" + filtro.GrupoFiscalEmpresa.Nome.ToSqlString(true) + "%'";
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

            // With no conditions the base query comes back unwrapped. Otherwise Substring(5) cuts
            // off the first " and ", so " and ID = 'x' and Ativo = 'True'" becomes "ID = 'x' and
            // Ativo = 'True'", and the subquery alias sw lets the bracketed dotted names be used
            // as ordinary columns.
            if (filter.ToHasValue())
                q = @"select * from (" + q + ") as sw where " + filter.Substring(5);

            return q;
        }

        public List<ralmelio.entities.ComposicaoCFOP> GetAll(string chaves, ralmelio.entities.ComposicaoCFOP filtro, ralmelio.entities.ComposicaoCFOP filtroDe, ralmelio.entities.ComposicaoCFOP filtroAte, List<ralmelio.entities.ComposicaoCFOP> filtroEm)
        {
            string q = this.QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);

            // All matching rows are read at once, without paging or ordering.
            var result = this.Command.ExecuteReader(q);
            var list = this.ConvertData(result);
            return list;
        }

        public List<ralmelio.entities.ComposicaoCFOP> GetAll(string chaves, ralmelio.entities.ComposicaoCFOP filtro, ralmelio.entities.ComposicaoCFOP filtroDe, ralmelio.entities.ComposicaoCFOP filtroAte, List<ralmelio.entities.ComposicaoCFOP> filtroEm, string sortExpression, int skip, int take)
        {
            string q = this.QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);

            // ToDefault supplies coalesce(Codigo, '9999') as the fallback sort, which orders rows
            // with a null Codigo as if their code were '9999'; skip and take are handed on to
            // ExecuteReader.
            var result = this.Command.ExecuteReader(q, sortExpression.ToDefault("coalesce(Codigo, '9999')"), skip, take);
            var list = this.ConvertData(result);
            return list;
        }

        public int Count(string chaves, ralmelio.entities.ComposicaoCFOP filtro, ralmelio.entities.ComposicaoCFOP filtroDe, ralmelio.entities.ComposicaoCFOP filtroAte, List<ralmelio.entities.ComposicaoCFOP> filtroEm)
        {
            // The filtered query becomes a derived table named sc, so the count uses exactly the
            // conditions that GetAll applies.
            string q = @"select count(0) from (" + this.QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm) + ") sc";

            // The scalar returned by the command is converted with ToInt32 before it is returned.
            int qtd = this.Command.ExecuteScalar(q).ToInt32();
            return qtd;
        }
    }
}
