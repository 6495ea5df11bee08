/*
 * Reads and saves OrdemConsultaDinamica rows. It follows the same pattern as its sibling, but each
 * row carries a Sequencia number instead of comparison values. QueryAll wraps the GetQuery select
 * in a filtered subquery. GetAll and Count execute it, and ConvertData builds each entity with a
 * nested ConsultaDinamica and Rota. BuildSaveCommand registers the columns and an ID condition
 * with the CommandBuilder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
    public class OrdemConsultaDinamica : Base<ralmelio.entities.OrdemConsultaDinamica>
    {
        public OrdemConsultaDinamica(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("OrdemConsultaDinamica", commandBuilder, syncTaskProvider) { }
        public OrdemConsultaDinamica() : base("OrdemConsultaDinamica") { }

        /// <summary>
        /// Base select over [COrdemConsultaDinamica]. Filters and counts are built around it as a
        /// subquery.
        /// </summary>
        protected override string GetQuery()
        {
            return "select a.* \r\n                    from [COrdemConsultaDinamica] a\r\n                ";
        }
        /// <summary>
        /// Maps each row dictionary to an entity, reading the dotted keys into new nested
        /// ConsultaDinamica and Rota objects. Sequencia goes through ToInt32(0).
        /// </summary>
        protected override List<ralmelio.entities.OrdemConsultaDinamica> ConvertData(List<Dictionary<string, object>> data)
        {
            var retorno = data.Select(item => new ralmelio.entities.OrdemConsultaDinamica()
			{
				ID = item.GetValue("ID").ToGuid(),              
				ConsultaDinamica = new ralmelio.entities.ConsultaDinamica()
				{
				ID = item.GetValue("ConsultaDinamica.ID").ToGuid(),
				Titulo = item.GetValue("ConsultaDinamica.Titulo").ToString(),
				View = item.GetValue("ConsultaDinamica.View").ToString(),
				Rota = new ralmelio.entities.Rota()
				{
				ID = item.GetValue("ConsultaDinamica.Rota.ID").ToGuid(),
				Codigo = item.GetValue("ConsultaDinamica.Rota.Codigo").ToString(),
				}
				},
				Expressao = item.GetValue("Expressao").ToString(),
				Sequencia = item.GetValue("Sequencia").ToInt32(0),
			}).ToList();
            return retorno;
        }
        /// <summary>
        /// Only filtro adds conditions here. The filtroDe, filtroAte and filtroEm blocks add none,
        /// so passing them leaves the query as filtro alone makes it.
        /// </summary>
        private string QueryAll(ralmelio.entities.OrdemConsultaDinamica filtro, ralmelio.entities.OrdemConsultaDinamica filtroDe, ralmelio.entities.OrdemConsultaDinamica filtroAte, List<ralmelio.entities.OrdemConsultaDinamica> filtroEm)
        {
            string query = Query;
            string filter = string.Empty;

            if (filtro != null)
            { 
            	// Each condition is appended with a leading " and ", which is stripped once at the
            	// end.
            	if(filtro.ID.ToHasValue()) filter += string.Format(" and [ID] = '{0}'", filtro.ID);
            	if(filtro.Expressao.ToHasValue()) filter += " and [Expressao] like '" + filtro.Expressao.ToSqlWildcard() + "'";
            	// Sequencia is tested with like against its number as text. For example, 3 gives
            	// [Sequencia] like '3'.
            	if(filtro.Sequencia!=null) filter += string.Format(" and [Sequencia] like '{0}'", filtro.Sequencia.Value);
                // Nested tests apply only when the related objects are supplied. A null
                // ConsultaDinamica or Rota contributes nothing.
                if (filtro.ConsultaDinamica != null)
                { 
                	if(filtro.ConsultaDinamica.ID.ToHasValue()) filter += string.Format(" and [ConsultaDinamica.ID] = '{0}'", filtro.ConsultaDinamica.ID);
                	if(filtro.ConsultaDinamica.Titulo.ToHasValue()) filter += " and [ConsultaDinamica.Titulo] like '" + filtro.ConsultaDinamica.Titulo.ToSqlWildcard() + "'";
                	if(filtro.ConsultaDinamica.View.ToHasValue()) filter += " and [ConsultaDinamica.View] like '" + filtro.ConsultaDinamica.View.ToSqlWildcard() + "'";
                    if (filtro.ConsultaDinamica.Rota != null)
                    { 
                    	if(filtro.ConsultaDinamica.Rota.ID.ToHasValue()) filter += string.Format(" and [ConsultaDinamica.Rota.ID] = '{0}'", filtro.ConsultaDinamica.Rota.ID);
                    	// Quotes are doubled so the code stays one SQL string literal.
                    	if(filtro.ConsultaDinamica.Rota.Codigo.ToHasValue()) filter += " and [ConsultaDinamica.Rota.Codigo] like '" + filtro.ConsultaDinamica.Rota.Codigo.Replace("'", "''") + "'";
                    } 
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

            // Cuts the five-character " and " prefix so the WHERE starts with a condition, for
            // example "[Sequencia] like '3' and [ID] = 'x'".
            if (filter.ToHasValue()) query = "select * from (" + query + ") as sw where " + filter.Substring(5);

            return query;
        }

        /// <summary>
        /// Returns every row that matches, with no paging or ordering added here.
        /// </summary>
        public List<ralmelio.entities.OrdemConsultaDinamica> GetAll(ralmelio.entities.OrdemConsultaDinamica filtro, ralmelio.entities.OrdemConsultaDinamica filtroDe, ralmelio.entities.OrdemConsultaDinamica filtroAte, List<ralmelio.entities.OrdemConsultaDinamica> filtroEm)
        {
            string query = QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            var data = Command.ExecuteReader(query);
            var retorno = ConvertData(data);
            return retorno;
        }
        /// <summary>
        /// Paged read. When sortExpression has no value, "Sequencia" is passed as the ordering,
        /// together with skip and take.
        /// </summary>
        public List<ralmelio.entities.OrdemConsultaDinamica> GetAll(ralmelio.entities.OrdemConsultaDinamica filtro, ralmelio.entities.OrdemConsultaDinamica filtroDe, ralmelio.entities.OrdemConsultaDinamica filtroAte, List<ralmelio.entities.OrdemConsultaDinamica> filtroEm, string sortExpression, int skip, int take)
        {
            string query = QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            var data = Command.ExecuteReader(query, sortExpression.ToDefault("Sequencia"), skip, take);
            var retorno = ConvertData(data);
            return retorno;
        }
        
        /// <summary>
        /// Counts over the same filtered text used by GetAll, so a paged list and its total agree.
        /// </summary>
        public int Count(ralmelio.entities.OrdemConsultaDinamica filtro, ralmelio.entities.OrdemConsultaDinamica filtroDe, ralmelio.entities.OrdemConsultaDinamica filtroAte, List<ralmelio.entities.OrdemConsultaDinamica> filtroEm)
        {
			string query = QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            query = "select count(0) from (" + query + ") sc";
            int retorno = Command.ExecuteScalar(query).ToInt32(0);
            return retorno;
        }

        /// <summary>
        /// After the base step, adds a fragment for TableName and ChangeKind, then registers the
        /// columns and an ID condition.
        /// </summary>
        public override void BuildSaveCommand(ralmelio.entities.OrdemConsultaDinamica entity)
        {
            base.BuildSaveCommand(entity);
            var commandGenerator = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            commandGenerator.DataQuery.AddColumnItem("ID", entity.ID, true);
            // The ConsultaDinamica.ID column is added only when the related object exists, after
            // ToNullIfEmpty.
            if (entity.ConsultaDinamica != null) commandGenerator.DataQuery.AddColumnItem("ConsultaDinamica.ID", entity.ConsultaDinamica.ID.ToNullIfEmpty());
            // Sequencia is added on every save, including when it is null.
            commandGenerator.DataQuery.AddColumnItem("Sequencia", entity.Sequencia);
            commandGenerator.DataQuery.AddColumnItem("Expressao", entity.Expressao);
            commandGenerator.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
    }
}
