/*
 * Turns rows of monetary index values into entities and builds the SQL used to list, page, count
 * and save them. The query text from Query is wrapped in an outer select when filters apply. That
 * wrapped text feeds GetAll, paged GetAll and Count. Rows returned by Command pass through
 * ConvertData. BuildSaveCommand fills a table fragment on CommandBuilder, keyed by the entity's
 * ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
    public class ValorIndiceMonetario : Base<entities.ValorIndiceMonetario>
    {
        public ValorIndiceMonetario(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("IndexRate", commandBuilder, syncTaskProvider)
        {
        }
        public ValorIndiceMonetario() : base("IndexRate")
        { }
        protected override string GetQuery()
        {
            return @"
                select * 
                    from [CValorIndiceMonetario] a (nolock)
                    ";
        }
        /// <summary>
        /// Each row dictionary becomes one entity. The flattened "IndiceMonetario." columns are
        /// regrouped into a nested IndiceMonetario object, so every key read here must be present
        /// in the query result or the dictionary indexer throws.
        /// </summary>
        protected override List<entities.ValorIndiceMonetario> ConvertData(List<Dictionary<string, object>> data)
        {
            var result = (from item in data
                select new entities.ValorIndiceMonetario()
                {
                    ID = item["ID"].ToGuid(),
                    IndiceMonetario = new entities.IndiceMonetario() { 
                        ID = item["IndiceMonetario.ID"].ToGuid(),
                        Codigo = item["IndiceMonetario.Codigo"].ToString(),
                        Nome = item["IndiceMonetario.Nome"].ToString()
                    },
                    Data = item["Data"].ToDateTime(),
                    Valor = item["Valor"].ToFloat()
                }).ToList();

            return result;
        }

        /// <summary>
        /// filtro adds exact matches on ID and Data, and LIKE matches on the index code and name.
        /// filtroDe adds lower bounds and filtroAte adds upper bounds on Data and Valor. A null
        /// filter or an unset field adds nothing.
        /// </summary>
        public string QueryAll(entities.ValorIndiceMonetario filtro, entities.ValorIndiceMonetario filtroDe, entities.ValorIndiceMonetario filtroAte)
        {
            string query = Query;
            string where = string.Empty;
            if (filtro != null)
            {
                // An empty Guid means no ID filter, so an entity with a default ID does not
                // restrict the result.
                if (filtro.ID != Guid.Empty)
                    where += string.Format(" and ID = '{0}'", filtro.ID);
                if (filtro.Data.HasValue)
                    where += " and Data = '" + filtro.Data.ToSqlString() + "'";
                if (filtro.IndiceMonetario != null)
                {
                    if(filtro.IndiceMonetario.ID.ToHasValue())
                        where += string.Format(" and [IndiceMonetario.ID] = '{0}'", filtro.IndiceMonetario.ID);
                    // Code and name are matched with LIKE after ToSqlWildcard, while ID and Data
                    // use equality.
                    if(filtro.IndiceMonetario.Codigo.ToHasValue())
                        where += " and [IndiceMonetario.Codigo] like '" + filtro.IndiceMonetario.Codigo.ToSqlWildcard() + "'";
                    if(filtro.IndiceMonetario.Nome.ToHasValue())
                        where += " and [IndiceMonetario.Nome] like '" + filtro.IndiceMonetario.Nome.ToSqlWildcard() + "'";
                }
            }
            // filtroDe and filtroAte both apply inclusively, so a value equal to either bound is
            // kept.
            if (filtroDe != null)
            {
                
                if (filtroDe.Data.HasValue)
                {
                    where += " and [Data] >= '" + filtroDe.Data.ToSqlString() + "'";
                }
                if (filtroDe.Valor.HasValue)
                {
                    where += " and [Valor] >= '" + filtroDe.Valor.ToSqlString() + "'";
                }
            }
            if (filtroAte != null)
            {
                
                if (filtroAte.Data.HasValue)
                {
                    where += " and [Data] <= '" + filtroAte.Data.ToSqlString() + "'";
                }
                if (filtroAte.Valor.HasValue)
                {
                    where += " and [Valor] <= '" + filtroAte.Valor.ToSqlString() + "'";
                }
            }
            // Every condition starts with " and ". Substring(5) removes those five characters from
            // the first one, so a lone Data filter yields "where Data = '...'". Wrapping the base
            // query as sw lets the bracketed dotted columns be filtered as output column names.
            if (where.ToHasValue()) query = "select * from (" + query + ") sw where " + where.Substring(5);

            return query;
        }

        public virtual List<entities.ValorIndiceMonetario> GetAll(entities.ValorIndiceMonetario filtro)
        {
            return GetAll(filtro, null, null);
        }

        /// <summary>
        /// Passing null range filters makes this the same as the three-filter paged overload with
        /// only filtro applied.
        /// </summary>
        public virtual List<entities.ValorIndiceMonetario> GetAll(entities.ValorIndiceMonetario filtro, string sortExpression, int skip, int take)
        {
            return GetAll(filtro, null, null, sortExpression, skip, take);
        }

        public virtual int Count(entities.ValorIndiceMonetario filtro)
        {
            return Count(filtro, null, null);
        }

        public virtual List<entities.ValorIndiceMonetario> GetAll(entities.ValorIndiceMonetario filtro, entities.ValorIndiceMonetario filtroDe, entities.ValorIndiceMonetario filtroAte)
        {
            string sqlCommand = QueryAll(filtro, filtroDe, filtroAte);
            var data = Command.ExecuteReader(sqlCommand);
            var result = ConvertData(data);
            return result;
        }
        public virtual List<entities.ValorIndiceMonetario> GetAll(entities.ValorIndiceMonetario filtro, entities.ValorIndiceMonetario filtroDe, entities.ValorIndiceMonetario filtroAte, string sortExpression, int skip, int take)
        {
            string sqlCommand = QueryAll(filtro, filtroDe, filtroAte);
            // Sorting, skip and take are passed to this ExecuteReader overload rather than added
            // to the SQL text here.
            var data = Command.ExecuteReader(sqlCommand, sortExpression, skip, take);
            var result = ConvertData(data);
            return result;
        }
        public virtual int Count(entities.ValorIndiceMonetario filtro, entities.ValorIndiceMonetario filtroDe, entities.ValorIndiceMonetario filtroAte)
        {
            // The same filtered query is wrapped again and counted, so Count agrees with the
            // unpaged GetAll for the same filters.
            var sqlCommand = "select count(0) from (" + QueryAll(filtro, filtroDe, filtroAte) + ") sc";
            return Command.ExecuteScalar(sqlCommand).ToInt32();
        }

        /// <summary>
        /// The base call runs first, and the fragment is then added for TableName and ChangeKind.
        /// The written columns are named Date, Value and IndexID, not the Data, Valor and
        /// IndiceMonetario.* names read by ConvertData. The row is matched on ID.
        /// </summary>
        public override void BuildSaveCommand(entities.ValorIndiceMonetario entity)
        {
            base.BuildSaveCommand(entity);
            var table = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            table.DataQuery.AddColumnItem("ID", entity.ID, true);
            table.DataQuery.AddColumnItem("Date", entity.Data);
            table.DataQuery.AddColumnItem("Value", entity.Valor);
            // IndexID is written only when an index object is attached. An empty index ID is
            // passed through ToNullIfEmpty.
            if(entity.IndiceMonetario != null)
                table.DataQuery.AddColumnItem("IndexID", entity.IndiceMonetario.ID.ToNullIfEmpty());
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }

    }
}
