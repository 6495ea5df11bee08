using System;

using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Dynamic;

using ralmelio.entities;

namespace ralmelio.data
{
    public class GrupoFiscalProduto : BaseRestrict<ralmelio.entities.GrupoFiscalProduto>
    {
        /// <summary>
        /// Class Constructor
        /// </summary>
        public GrupoFiscalProduto() : base("taxgroupofproduct") { }

        /// <summary>
        /// Gets the base Query that should be used by all searching methods
        /// </summary>
        /// <returns>A string</returns>
        protected override string GetQuery()
        {
            // (nolock) reads without shared locks, so results can include uncommitted changes.
            return
                @"select a.*
                    from [CGrupoFiscalProduto] a (nolock)
                ";
        }

        /// <summary>
        /// Converts the results retrieved from the database to a more appropriate format
        /// </summary>
        /// <param name="data">The DataBase query results</param>
        /// <returns>A List of entity objects</returns>
        protected override List<ralmelio.entities.GrupoFiscalProduto> ConvertData
        (
            List<Dictionary<string, object>> data
        )
        {
            List<ralmelio.entities.GrupoFiscalProduto> objs = data.Select(item => new ralmelio.entities.GrupoFiscalProduto()
            {
                ID                               = item["ID"]            .ToGuid(),
                Codigo                           = item["Codigo"]        ?.ToString(),
                Nome                             = item["Nome"]          ?.ToString(),
                Descricao                        = item["Descricao"]     ?.ToString(),
                Ativo                            = item["Ativo"]         .ToBoolean(),
            }).ToList();

            return objs;
        }

        public string QueryAll(
            string chaves,
            ralmelio.entities.GrupoFiscalProduto filtro,
            ralmelio.entities.GrupoFiscalProduto filtroDe,
            ralmelio.entities.GrupoFiscalProduto filtroAte,
            List<ralmelio.entities.GrupoFiscalProduto> filtroEm
        )
        {
            string query                        = this.Query;
            string filter                       = string.Empty;

            // Each part is wrapped in isnull, so a null field only drops out of the concatenation.
            // A row with a null Nome can still match on Codigo or Descricao.
            if (string.IsNullOrWhiteSpace(chaves) == false)
                filter += " and (isnull(Codigo, '') + isnull(Nome, '') + isnull(Descricao, '') like '" + chaves.ToSqlSearchKey() + "')";

            if (filtro != null)
            {
                // The ID filter is an exact comparison against the Guid's string form.
                if (filtro.ID.ToHasValue())
                    filter                       += $" and ID = '{filtro.ID}'";

                if (filtro.Ativo != null)
                    filter                       += $" and Ativo = '{filtro.Ativo}'";

                // Codigo gets no added %, so it matches the whole code unless the converted value
                // holds wildcards. Nome appends %, which makes it a prefix match: "Ca" finds
                // "Caixa".
                if (filtro.Codigo.ToHasValue())
                    filter                      += " and Codigo like '" + filtro.Codigo.ToSqlString(true) + "'";

                if (filtro.Nome.ToHasValue())
                    filter                      += " and Nome like '" + filtro.Nome.ToSqlString(true) + "%'";
            }

            // filtroDe and filtroAte bound Codigo inclusively using string order, so "10" sorts
            // before "9". A range from "A" to "C" includes "B1".
            if (filtroDe != null)
            {
                if (filtroDe.Codigo.ToHasValue())
                    filter                      += " and Codigo >= '" + filtroDe.Codigo.ToSqlString(true) + "'";
            }

            if (filtroAte != null)
            {
                if (filtroAte.Codigo.ToHasValue())
                    filter                      += " and Codigo <= '" + filtroAte.Codigo.ToSqlString(true) + "'";
            }

            if (filtroEm != null)
            {
            }

            // Substring(5) removes the leading " and " that every fragment begins with.
            if (filter.ToHasValue())
                query                           = "select * from (" + query + ") as sw where " + filter.Substring(5);

            return query;
        }


        /// <summary>
        /// Executes a query for all values in the database table
        /// </summary>
        /// <returns>A list of entity objects containing all of database table values</returns>
        public List<ralmelio.entities.GrupoFiscalProduto> GetAll(
            string chaves,
            ralmelio.entities.GrupoFiscalProduto filtro,
            ralmelio.entities.GrupoFiscalProduto filtroDe,
            ralmelio.entities.GrupoFiscalProduto filtroAte,
            List<ralmelio.entities.GrupoFiscalProduto> filtroEm
        )
        {
            string query                       = this.QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);

            List<Dictionary<string, object>> queryResult
                                               = this.Command.ExecuteReader(query);

            List<ralmelio.entities.GrupoFiscalProduto> objs
                                               = ConvertData(queryResult);

            return objs;
        }
        public List<ralmelio.entities.GrupoFiscalProduto> GetAll
        (
            string chaves,
            ralmelio.entities.GrupoFiscalProduto filtro,
            ralmelio.entities.GrupoFiscalProduto filtroDe,
            ralmelio.entities.GrupoFiscalProduto filtroAte,
            List<ralmelio.entities.GrupoFiscalProduto> filtroEm,
            string sortExpression, int skip, int take
        )
        {
            string query                        = this.QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);

            List<Dictionary<string, object>> queryResult
                                                = this.Command.ExecuteReader(query, sortExpression.ToDefault("Codigo"), skip, take);

            List<ralmelio.entities.GrupoFiscalProduto> objs
                                                = ConvertData(queryResult);

            return objs;
        }
        /// <summary>
        /// Executes a query for the number of values in the database table
        /// </summary>
        /// <returns>A count of entity objects in the database table</returns>
        public Int32 Count
        (
            string chaves,
            ralmelio.entities.GrupoFiscalProduto filtro,
            ralmelio.entities.GrupoFiscalProduto filtroDe,
            ralmelio.entities.GrupoFiscalProduto filtroAte,
            List<ralmelio.entities.GrupoFiscalProduto> filtroEm
        )
        {
            // The count wraps the same filtered query, so it agrees with GetAll for identical
            // arguments.
            string query                       = "select count(0) from (" + this.QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm) + ") sc";

            Int32 result                       = this.Command.ExecuteScalar(query).ToInt32(0);

            return result;
        }
    }
}
