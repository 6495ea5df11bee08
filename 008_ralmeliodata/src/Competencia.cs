using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    /// <summary>
    /// Read-only access to periods through the CCompetencia view. Filters are appended as SQL text
    /// around that view.
    /// </summary>
    public class Competencia : BaseRestrict<entities.Competencia>
    {

        public Competencia() : base("Period") { }

        protected override string GetQuery()
        {
            return @"select a.*
                    from [CCompetencia] a
                ";
        }

        protected override List<entities.Competencia> ConvertData(List<Dictionary<string, object>> data)
        {
            var posicoes = data.Select(item => new entities.Competencia
            {
                ID = item["ID"].ToGuid(),
                Codigo = item["Codigo"]?.ToString(),
                Nome = item["Nome"]?.ToString(),
                Inicio = item["Inicio"].ToDateTime(),
                Termino = item["Termino"].ToDateTime(),
                
            }).ToList();

            return posicoes;
        }


        public string QueryAll(string chaves, bool? ativo)
        {
            var query = Query;
            var where = string.Empty;

            if (!string.IsNullOrWhiteSpace(chaves))
                where += string.Format(" and (Codigo + Nome  like '{0}')", chaves.ToSqlSearchKey());

            // A set value is written as 'True' or 'False', which is the text form of a bool.
            if (ativo.HasValue)
                where += string.Format(" and Ativo = '{0}'", ativo);

            // Every clause starts with " and ", so Substring(5) drops the first connector: " and
            // Ativo = 'True'" becomes "Ativo = 'True'". Wrapping the view as sw lets the clauses
            // name its columns directly.
            if (!string.IsNullOrWhiteSpace(where))
                query = string.Format("select * from ({0}) as sw where {1}", query, where.Substring(5));

            return query;
        }

        public string QueryAll(entities.Competencia filtro, entities.Competencia filtroDe, entities.Competencia filtroAte)
        {
            var query = Query;
            var where = string.Empty;


            if (filtro != null)
            {
                if (filtro.ID.ToHasValue())
                    where += string.Format(" and ID = '{0}'", filtro.ID);

                if (filtro.Codigo.ToHasValue())
                    where += " and Codigo like '" + filtro.Codigo.ToSqlWildcard() + "'";

                // Nome gets an extra trailing %, so any name that starts with the pattern matches.
                // Codigo is compared with the pattern alone.
                if (filtro.Nome.ToHasValue())
                    where += " and Nome like '" + filtro.Nome.ToSqlWildcard() + "%'";
            }

            // Lower bounds here are inclusive (>=), and so are the upper bounds below (<=). Giving
            // both yields a closed range on each date.
            if (filtroDe != null)
            {
                if (filtroDe.Inicio != null)
                    where += " and Inicio >= '" + filtroDe.Inicio.ToSqlString() + "'";

                if (filtroDe.Termino != null)
                    where += " and Termino >= '" + filtroDe.Termino.ToSqlString() + "'";
            }

            if (filtroAte != null)
            {
                if (filtroAte.Inicio != null)
                    where += " and Inicio <= '" + filtroAte.Inicio.ToSqlString() + "'";

                if (filtroAte.Termino != null)
                    where += " and Termino <= '" + filtroAte.Termino.ToSqlString() + "'";
            }


            if (where.ToHasValue())
                query = "select * from (" + query + ") as sw where " + where.Substring(5);

            return query;
        }

        /// <summary>
        /// Matches on the month and year of Inicio only, so the day of date is ignored. The query
        /// has no order, so top 1 picks an arbitrary row when several periods start in the same
        /// month. No match returns null.
        /// </summary>
        public entities.Competencia GetMes(DateTime date)
        {
            string cmd = string.Format("select top 1 * from ({0}) sm where month(Inicio) = '{1}' and year(Inicio) = '{2}'", QueryAll(null, null, null),date.Month,date.Year);
            var result = Command.ExecuteReader(cmd);
            var comp = ConvertData(result).FirstOrDefault();
            return comp;
        }

        public List<entities.Competencia> GetAll(entities.Competencia filtro, entities.Competencia filtroDe, entities.Competencia filtroAte)
        {
            var query = QueryAll(filtro, filtroDe, filtroAte);
            var data = Command.ExecuteReader(query);
            var posicoes = ConvertData(data);
            return posicoes;
        }

        public List<entities.Competencia> GetAll(string chaves, bool? ativo, string sortExpression, int skip, int take)
        {
            var query = QueryAll(chaves, ativo);
            // With no sortExpression the order falls back to ModificadoEm desc. The filter
            // overload below falls back to Codigo instead.
            var data = Command.ExecuteReader(query, sortExpression.ToDefault("ModificadoEm desc"), skip, take);
            var posicoes = ConvertData(data);
            return posicoes;
        }

        public List<entities.Competencia> GetAll(entities.Competencia filtro, entities.Competencia filtroDe, entities.Competencia filtroAte, string sortExpression, int skip, int take)
        {
            var query = QueryAll(filtro, filtroDe, filtroAte);
            var data = Command.ExecuteReader(query, sortExpression.ToDefault("Codigo"), skip, take);
            var posicoes = ConvertData(data);
            return posicoes;
        }

        public int Count(entities.Competencia filtro, entities.Competencia filtroDe, entities.Competencia filtroAte)
        {
            // Counts the same filtered query that GetAll pages through, without sort or skip/take,
            // so it gives the total for pagination.
            var query = "select count(0) from (" + QueryAll(filtro, filtroDe, filtroAte) + ") sc";
            var cont = Command.ExecuteScalar(query).ToInt32(0);
            return cont;
        }

    }
}
