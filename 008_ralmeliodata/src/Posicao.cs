using System;

using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Dynamic;

using ralmelio.entities;

namespace ralmelio.data
{
    /// <summary>
    /// Positions belonging to a grade. Reads use the Portuguese column names of CPosicao, while
    /// BuildSaveCommand writes English column names. Renaming a property means updating
    /// ConvertData, QueryAll and BuildSaveCommand together.
    /// </summary>
    public class Posicao : Base<ralmelio.entities.Posicao>
    {
        /// <summary>
        /// Class Constructor
        /// </summary>
        public Posicao(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("GridOfProductItem", commandBuilder, syncTaskProvider) { }

        /// <summary>
        /// Class Constructor
        /// </summary>
        public Posicao() : base("GridOfProductItem") { }

        /// <summary>
        /// Gets the base Query that should be used by all searching methods
        /// </summary>
        /// <returns>A string</returns>
        protected override string GetQuery()
        {
            // Rows are kept only when their grade ID is among those returned by dbo.GetItem for
            // the current Credentials. Using exists returns each position once, even if the
            // function yields the same ID twice.
            return
            string.Format
            (
                @"
                select * 
                    from CPosicao a
                    where exists(select null from dbo.GetItem('{0}') sa where sa.ID = a.[Grade.ID])
                ",
                Credentials
            );
        }

        /// <summary>
        /// Converts the results retrieved from the database to a more appropriate format
        /// </summary>
        /// <param name="data">The DataBase query results</param>
        /// <returns>A List of entity objects</returns>
        protected override List<ralmelio.entities.Posicao> ConvertData
        (
            List<Dictionary<string, object>> data
        )
        {
            // Grade is rebuilt from the flattened "Grade.*" columns. Only ID, Codigo and Nome are
            // filled in.
            List<ralmelio.entities.Posicao> objs = data.Select(item => new ralmelio.entities.Posicao()
            {
                ID                              = item["ID"].ToGuid(),
                Codigo                          = item["Codigo"].ToString(),
                Nome                            = item["Nome"].ToString(),
                Grade                           = new ralmelio.entities.Grade()
                                                {
                                                    ID                  = item["Grade.ID"].ToGuid(),
                                                    Codigo              = item["Grade.Codigo"].ToString(),
                                                    Nome                = item["Grade.Nome"].ToString(),
                                                },
                Ativa                           = item["Ativa"].ToBoolean(),
            }).ToList();

            return objs;
        }

        public string QueryAll
        (
            ralmelio.entities.Posicao filtro,
            ralmelio.entities.Posicao filtroDe,
            ralmelio.entities.Posicao filtroAte,
            List<ralmelio.entities.Posicao> filtroEm
        )
        {
            string query                        = this.Query;
            string filter                       = string.Empty;

            if (filtro != null)
            {
                // Column names are bracketed because some contain a dot. Without brackets,
                // [Grade.ID] would be read as column ID of an alias named Grade.
                if (filtro.ID.ToHasValue())
                    filter                       += $" and [ID] = '{filtro.ID}'";

                // Codigo gets no added %, so it matches the whole code unless the value holds
                // wildcards. Nome appends %, making it a prefix match.
                if (filtro.Codigo.ToHasValue())
                    filter                      += " and [Codigo] like '" + filtro.Codigo.ToSqlString(true) + "'";

                if (filtro.Nome.ToHasValue())
                    filter                      += " and [Nome] like '" + filtro.Nome.ToSqlString(true) + "%'";

                // Ativa.Value interpolates as 'True' or 'False', which SQL Server converts to bit.
                if (filtro.Ativa != null)
                    filter                       += $" and [Ativa] = '{filtro.Ativa.Value}'";

                // A Grade filter narrows the positions to one grade by ID, code or name prefix.
                // Any of these fields that has no value is ignored.
                if (filtro.Grade != null)
                {
                    if (filtro.Grade.ID.ToHasValue())
                        filter                      += $" and [Grade.ID] = '{filtro.Grade.ID}'";

                    if (filtro.Grade.Codigo.ToHasValue())
                        filter                      += " and [Grade.Codigo] like '" + filtro.Grade.Codigo.ToSqlString(true) + "'";

                    if (filtro.Grade.Nome.ToHasValue())
                        filter                      += " and [Grade.Nome] like '" + filtro.Grade.Nome.ToSqlString(true) + "%'";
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

            // Substring(5) drops the leading " and " that every fragment starts with.
            if (filter.ToHasValue())
                query                               = "select * from (" + query + ") as sw where " + filter.Substring(5);

            return query;
        }

        /// <summary>
        /// Executes a query for all values in the database table
        /// </summary>
        /// <returns>A list of entity objects containing all of database table values</returns>
        public virtual List<ralmelio.entities.Posicao> GetAll
        (
            ralmelio.entities.Posicao filtro,
            ralmelio.entities.Posicao filtroDe,
            ralmelio.entities.Posicao filtroAte,
            List<ralmelio.entities.Posicao> filtroEm
        )
        {
            string query                        = this.QueryAll(filtro, filtroDe, filtroAte, filtroEm);

            List<Dictionary<string, object>> queryResult
                                                = this.Command.ExecuteReader(query);

            List<ralmelio.entities.Posicao> objs
                                                = ConvertData(queryResult);

            return objs;
        }
        public virtual List<ralmelio.entities.Posicao> GetAll
        (
            ralmelio.entities.Posicao filtro,
            ralmelio.entities.Posicao filtroDe,
            ralmelio.entities.Posicao filtroAte,
            List<ralmelio.entities.Posicao> filtroEm,
            string sortExpression, int skip, int take
        )
        {
            string query                        = this.QueryAll(filtro, filtroDe, filtroAte, filtroEm);

            // sortExpression goes to ExecuteReader unchanged. No fallback ordering is supplied
            // here, so the caller decides the page order.
            List<Dictionary<string, object>> queryResult
                                                = this.Command.ExecuteReader(query, sortExpression, skip, take);

            List<ralmelio.entities.Posicao> objs
                                                = ConvertData(queryResult);

            return objs;
        }

        public virtual Int32 Count
        (
            ralmelio.entities.Posicao filtro,
            ralmelio.entities.Posicao filtroDe,
            ralmelio.entities.Posicao filtroAte,
            List<ralmelio.entities.Posicao> filtroEm
        )
        {
            string query                        = this.QueryAll(filtro, filtroDe, filtroAte, filtroEm);
                   // Counting wraps the same filtered query, so the total matches the rows that
                   // GetAll pages through.
                   query                        = "select count(0) from (" + query + ") sc";

            Int32 result                        = this.Command.ExecuteScalar(query).ToInt32(0); ;

            return result;
        }

        public List<Dictionary<string, object>> GroupAll
        (
            ralmelio.entities.Posicao filtro,
            ralmelio.entities.Posicao filtroDe,
            ralmelio.entities.Posicao filtroAte,
            List<ralmelio.entities.Posicao> filtroEm,
            string[] expressoes,
            string[] agrupamentos,
            string[] ordem,
            string[] contendo
        )
        {
            // Grouping runs over the filtered query, so the groups cover exactly the rows GetAll
            // would return for the same filters.
            string query                        = this.QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            List<Dictionary<string, object>> result
                                                = this.GroupAll(query, expressoes, agrupamentos, ordem, contendo);

            return result;
        }

        /// <summary>
        /// The base command is built first. This fragment then updates or inserts the position row
        /// identified by ID.
        /// </summary>
        public override void BuildSaveCommand(ralmelio.entities.Posicao entity)
        {
            base.BuildSaveCommand(entity);

            var tf = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            tf.DataQuery.AddColumnItem("ID",                            entity.ID, true);
            tf.DataQuery.AddColumnItem("Code",                          entity.Codigo);
            tf.DataQuery.AddColumnItem("Name",                          entity.Nome);
            // A null Grade writes null to GridOfProductID instead of throwing.
            tf.DataQuery.AddColumnItem("GridOfProductID",               entity.Grade?.ID);
            tf.DataQuery.AddColumnItem("Active",                        entity.Ativa);
            tf.DataQuery.AddWhereItem(new PairColumnValue("ID",          entity.ID), Conditional.Equal);
        }
    }
}
