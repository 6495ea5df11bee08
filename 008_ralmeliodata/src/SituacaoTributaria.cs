using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    /// <summary>
    /// Data access for tax situations in [CSituacaoTributaria], each linked to an Imposto exposed
    /// through the dotted [Imposto.*] columns.
    /// </summary>
    public class SituacaoTributaria : BaseRestrict<entities.SituacaoTributaria>
    {
        public SituacaoTributaria()
            : base(@"tax")
        {
        }

        protected override string GetQuery()
        {
            return @"
                    select a.*
                        from [CSituacaoTributaria] a
                    ";
        }

        /// <summary>
        /// The nested Imposto is filled with only ID, Codigo and Nome. Its other fields keep their
        /// defaults, so it is not a full tax record.
        /// </summary>
        protected override List<entities.SituacaoTributaria> ConvertData(List<Dictionary<string, object>> data)
        {
            var l = data
                    .Select(item =>
                         new entities.SituacaoTributaria()
                         {
                             ID = item["ID"].ToGuid(),
                             Codigo = item["Codigo"]?.ToString(),
                             Nome = item["Nome"]?.ToString(),
                             Descricao = item["Descricao"]?.ToString(),
                             Ativo = item["Ativo"].ToBoolean(),
                             Imposto = new entities.Imposto()
                             {
                                 ID = item["Imposto.ID"].ToGuid(),
                                 Codigo = item["Imposto.Codigo"]?.ToString(),
                                 Nome = item["Imposto.Nome"]?.ToString()
                             }
                         })
                    .ToList();
            return l;
        }

        /// <summary>
        /// The filters combine with AND. filtro gives exact and prefix matches, filtroDe and
        /// filtroAte give bounds on the tax code, and filtroEm gives membership lists. Each clause
        /// must begin with " and " for the Substring(5) below.
        /// </summary>
        public string QueryAll(
            string chaves
            , entities.SituacaoTributaria filtro
            , entities.SituacaoTributaria filtroDe
            , entities.SituacaoTributaria filtroAte
            , List<entities.SituacaoTributaria> filtroEm)
        {
            var q = this.Query;

            var where = string.Empty;

            // coalesce stops a null Descricao or Imposto column from turning the whole joined
            // string null, which would drop the row from every keyword search.
            if (!string.IsNullOrWhiteSpace(chaves))
                where += @" and (Codigo + Nome + coalesce(Descricao, '') + coalesce([Imposto.Codigo], '') + coalesce([Imposto.Nome], '') like '" + chaves.ToSqlSearchKey() + @"')";

            if (filtro != null)
            {
                if (filtro.ID != Guid.Empty)
                    where += string.Format(@" and ID = '{0}'", filtro.ID);

                if (!string.IsNullOrWhiteSpace(filtro.Codigo))
                    where += @" and Codigo = '" + filtro.Codigo.Replace("'", "''") + @"'";

                if (!string.IsNullOrWhiteSpace(filtro.Nome))
                    where += @" and Nome like '" + filtro.Nome.Replace("'", "''") + @"%'";

                if (!string.IsNullOrWhiteSpace(filtro.Descricao))
                    where += @" and Descricao like '" + filtro.Descricao.Replace("'", "''") + @"%'";

                if (filtro.Ativo.HasValue)
                    where += String.Format(" and Ativo = '{0}'", filtro.Ativo.Value);

                // A null Imposto adds nothing, and only the nested fields that are set are
                // applied.
                if (filtro.Imposto != null)
                {
                    if (filtro.Imposto.ID != Guid.Empty)
                        where += string.Format(@" and [Imposto.ID] = '{0}'", filtro.Imposto.ID);

                    if (!string.IsNullOrWhiteSpace(filtro.Imposto.Codigo))
                        where += @" and [Imposto.Codigo] = '" + filtro.Imposto.Codigo.Replace("'", "''") + @"'";

                    if (!string.IsNullOrWhiteSpace(filtro.Imposto.Nome))
                        where += @" and [Imposto.Nome] like '" + filtro.Imposto.Nome.Replace("'", "''") + @"%'";
                }
            }

            // Codes are compared as text, so the range is lexical: "10" falls between "1" and "2".
            // Both bounds are inclusive and independent.
            if (filtroDe != null)
            {
                if (filtroDe.Imposto != null)
                {
                    if (filtroDe.Imposto.Codigo.ToHasValue())
                        where += @" and [Imposto.Codigo] >= '" + filtroDe.Imposto.Codigo.ToSqlString(true) + @"'";
                }
            }

            if (filtroAte != null)
            {
                if (filtroAte.Imposto != null)
                {
                    if (filtroAte.Imposto.Codigo.ToHasValue())
                        where += @" and [Imposto.Codigo] <= '" + filtroAte.Imposto.Codigo.ToSqlString(true) + @"'";
                }
            }

            // Entries with no Imposto, or with an empty code or ID, are skipped. An empty list
            // adds no clause. When both codes and IDs are present, a row must satisfy both IN
            // lists.
            if (filtroEm != null)
            {
                try
                {
                    var arrayCods = string.Empty;

                    arrayCods = string.Join(",", filtroEm.Where(a => a.Imposto != null && a.Imposto.Codigo.ToHasValue()).Select(a => "'" + a.Imposto.Codigo.Replace("'", "''") + "'").ToArray());

                    if (arrayCods.ToHasValue())
                        where += @" and [Imposto.Codigo] in (" + arrayCods + @")";

                    arrayCods = string.Join(",", filtroEm.Where(a => a.Imposto != null && a.Imposto.ID != Guid.Empty).Select(a => @"'" + a.Imposto.ID.ToString() + @"'").ToArray());

                    if (arrayCods.ToHasValue())
                        where += @" and [Imposto.ID] in (" + arrayCods + @")";
                }
                catch
                {
                }
            }

            // The derived table is what makes the bracketed dotted names usable in the where
            // clause.
            if (!string.IsNullOrWhiteSpace(where))
                q = @"select * from (" + q + @") as sw where " + where.Substring(5);

            var k = q;

            return k;
        }

        public override List<entities.SituacaoTributaria> GetAll(string sortExpression, int skip, int take)
        {
            // Zero-padding to 8 characters makes numeric codes sort by value: "00000009" comes
            // before "00000012".
            return base.GetAll(sortExpression.ToDefault("right('00000000' + Codigo, 8)"), skip, take);
        }

        public List<entities.SituacaoTributaria> GetAll(
            string chaves
            , entities.SituacaoTributaria filtro
            , entities.SituacaoTributaria filtroDe
            , entities.SituacaoTributaria filtroAte
            , List<entities.SituacaoTributaria> filtroEm)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);

            var data = this.Command.ExecuteReader(query);

            var l = ConvertData(data);

            return l;
        }

        public List<entities.SituacaoTributaria> GetAll(
            string chaves
            , entities.SituacaoTributaria filtro
            , entities.SituacaoTributaria filtroDe
            , entities.SituacaoTributaria filtroAte
            , List<entities.SituacaoTributaria> filtroEm
            , string sortExpression, int skip, int take)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);

            var data = this.Command.ExecuteReader(query, sortExpression.ToDefault("right('00000000' + Codigo, 8)"), skip, take);

            var l = ConvertData(data);

            return l;
        }

        public int Count(
            string chaves
            , entities.SituacaoTributaria filtro
            , entities.SituacaoTributaria filtroDe
            , entities.SituacaoTributaria filtroAte
            , List<entities.SituacaoTributaria> filtroEm)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);

            // Wrapping the filtered query keeps the count in step with GetAll for the same
            // arguments.
            var q = "select count(0) from (" + query + ") sc";

            var count = this.Command.ExecuteScalar(q).ToInt32(0);

            return count;
        }
    }
}
