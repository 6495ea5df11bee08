/*
 * Reads and saves ContendoConsultaDinamica rows through the Base data-access class. Every read
 * starts from the select returned by GetQuery. QueryAll turns the filter entities into a WHERE
 * clause around that select. GetAll and Count run the resulting text, and ConvertData maps the
 * returned rows into entities with a nested ConsultaDinamica and Rota. BuildSaveCommand goes the
 * other way: it registers each column value and an ID condition with the shared CommandBuilder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
    public class ContendoConsultaDinamica : Base<ralmelio.entities.ContendoConsultaDinamica>
    {
        public ContendoConsultaDinamica(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("ContendoConsultaDinamica", commandBuilder, syncTaskProvider) { }
        public ContendoConsultaDinamica() : base("ContendoConsultaDinamica") { }

        /// <summary>
        /// Unfiltered base select of every column. QueryAll nests it as a subquery, so its column
        /// names, including the dotted ones, are what the filters refer to.
        /// </summary>
        protected override string GetQuery()
        {
            return "select a.* \r\n                    from [CContendoConsultaDinamica] a\r\n                ";
        }
        /// <summary>
        /// Each row dictionary becomes one entity. Dotted keys such as
        /// "ConsultaDinamica.Rota.Codigo" fill the nested objects, so ConsultaDinamica and Rota are
        /// created for every row, even when the row has no related values.
        /// </summary>
        protected override List<ralmelio.entities.ContendoConsultaDinamica> ConvertData(List<Dictionary<string, object>> data)
        {
            var retorno = data.Select(item => new ralmelio.entities.ContendoConsultaDinamica()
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
				OperadorComparativo = item.GetValue("OperadorComparativo").ToEnum<ralmelio.entities.ConsultaDinamicaOperadorComparativo>(default(ralmelio.entities.ConsultaDinamicaOperadorComparativo)),
				Valor1 = item.GetValue("Valor1").ToString(),
				Valor2 = item.GetValue("Valor2").ToString(),
			}).ToList();
            return retorno;
        }
        /// <summary>
        /// Builds the filtered SQL text. filtro gives equality and like tests, filtroDe and
        /// filtroAte give lower and upper bounds on Valor1 and Valor2, and each test is appended as
        /// " and &lt;condition&gt;". With no conditions the base query is returned unchanged.
        /// </summary>
        private string QueryAll(ralmelio.entities.ContendoConsultaDinamica filtro, ralmelio.entities.ContendoConsultaDinamica filtroDe, ralmelio.entities.ContendoConsultaDinamica filtroAte, List<ralmelio.entities.ContendoConsultaDinamica> filtroEm)
        {
            string query = Query;
            string filter = string.Empty;

            if (filtro != null)
            { 
            	// Each fragment starts with " and ", which is what lets the final step cut a fixed
            	// five characters from the front.
            	if(filtro.ID.ToHasValue()) filter += string.Format(" and [ID] = '{0}'", filtro.ID);
            	if(filtro.Expressao.ToHasValue()) filter += " and [Expressao] like '" + filtro.Expressao.ToSqlWildcard() + "'";
            	// The operator is compared through its integer enum value written as text.
            	if(filtro.OperadorComparativo!=null) filter += string.Format(" and [OperadorComparativo] like '{0}'", (int)filtro.OperadorComparativo.Value);
            	if(filtro.Valor1.ToHasValue()) filter += " and [Valor1] like '" + filtro.Valor1.ToSqlWildcard() + "'";
            	if(filtro.Valor2.ToHasValue()) filter += " and [Valor2] like '" + filtro.Valor2.ToSqlWildcard() + "'";
                // Nested conditions are added only when the sub-object is present, so a null
                // ConsultaDinamica or Rota simply adds no tests.
                if (filtro.ConsultaDinamica != null)
                { 
                	if(filtro.ConsultaDinamica.ID.ToHasValue()) filter += string.Format(" and [ConsultaDinamica.ID] = '{0}'", filtro.ConsultaDinamica.ID);
                	if(filtro.ConsultaDinamica.Titulo.ToHasValue()) filter += " and [ConsultaDinamica.Titulo] like '" + filtro.ConsultaDinamica.Titulo.ToSqlWildcard() + "'";
                	if(filtro.ConsultaDinamica.View.ToHasValue()) filter += " and [ConsultaDinamica.View] like '" + filtro.ConsultaDinamica.View.ToSqlWildcard() + "'";
                    if (filtro.ConsultaDinamica.Rota != null)
                    { 
                    	if(filtro.ConsultaDinamica.Rota.ID.ToHasValue()) filter += string.Format(" and [ConsultaDinamica.Rota.ID] = '{0}'", filtro.ConsultaDinamica.Rota.ID);
                    	// Doubling single quotes keeps the value inside the SQL string literal.
                    	if(filtro.ConsultaDinamica.Rota.Codigo.ToHasValue()) filter += " and [ConsultaDinamica.Rota.Codigo] like '" + filtro.ConsultaDinamica.Rota.Codigo.Replace("'", "''") + "'";
                    } 
                }
            }

            // Bounds are compared as text inside quotes, so ordering follows the column's string
            // comparison. For example, a Valor1 of "10" gives [Valor1] >= '10'.
            if (filtroDe != null)
            {
            	if(filtroDe.Valor1.ToHasValue()) filter += " and [Valor1] >= '" + filtroDe.Valor1.Replace("'", "''") + "'";
            	if(filtroDe.Valor2.ToHasValue()) filter += " and [Valor2] >= '" + filtroDe.Valor2.Replace("'", "''") + "'";
            }
            if (filtroAte != null)
            {
            	if(filtroAte.Valor1.ToHasValue()) filter += " and [Valor1] <= '" + filtroAte.Valor1.Replace("'", "''") + "'";
            	if(filtroAte.Valor2.ToHasValue()) filter += " and [Valor2] <= '" + filtroAte.Valor2.Replace("'", "''") + "'";
            }
            if (filtroEm != null)
            {

            }

            // Substring(5) drops the leading " and ". For example, " and [ID] = 'x' and [Valor1]
            // >= '5'" becomes "[ID] = 'x' and [Valor1] >= '5'". Wrapping the query as sw lets the
            // WHERE name the inner query's output columns.
            if (filter.ToHasValue()) query = "select * from (" + query + ") as sw where " + filter.Substring(5);

            return query;
        }

        /// <summary>
        /// Unpaged read: all rows that match the filters, converted by ConvertData.
        /// </summary>
        public List<ralmelio.entities.ContendoConsultaDinamica> GetAll(ralmelio.entities.ContendoConsultaDinamica filtro, ralmelio.entities.ContendoConsultaDinamica filtroDe, ralmelio.entities.ContendoConsultaDinamica filtroAte, List<ralmelio.entities.ContendoConsultaDinamica> filtroEm)
        {
            string query = QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            var data = Command.ExecuteReader(query);
            var retorno = ConvertData(data);
            return retorno;
        }
        /// <summary>
        /// Paged read that passes ordering, skip and take to ExecuteReader. When sortExpression has
        /// no value, "Sequencia" is passed as the ordering instead.
        /// </summary>
        public List<ralmelio.entities.ContendoConsultaDinamica> GetAll(ralmelio.entities.ContendoConsultaDinamica filtro, ralmelio.entities.ContendoConsultaDinamica filtroDe, ralmelio.entities.ContendoConsultaDinamica filtroAte, List<ralmelio.entities.ContendoConsultaDinamica> filtroEm, string sortExpression, int skip, int take)
        {
            string query = QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            var data = Command.ExecuteReader(query, sortExpression.ToDefault("Sequencia"), skip, take);
            var retorno = ConvertData(data);
            return retorno;
        }
        
        /// <summary>
        /// Counts the same filtered set that GetAll reads, so paging totals and page contents
        /// agree. ToInt32(0) is applied to the scalar result.
        /// </summary>
        public int Count(ralmelio.entities.ContendoConsultaDinamica filtro, ralmelio.entities.ContendoConsultaDinamica filtroDe, ralmelio.entities.ContendoConsultaDinamica filtroAte, List<ralmelio.entities.ContendoConsultaDinamica> filtroEm)
        {
			string query = QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            query = "select count(0) from (" + query + ") sc";
            int retorno = Command.ExecuteScalar(query).ToInt32(0);
            return retorno;
        }

        /// <summary>
        /// Runs the base step first, then adds a table fragment for TableName and ChangeKind and
        /// registers each column value.
        /// </summary>
        public override void BuildSaveCommand(ralmelio.entities.ContendoConsultaDinamica entity)
        {
            base.BuildSaveCommand(entity);
            var commandGenerator = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            commandGenerator.DataQuery.AddColumnItem("ID", entity.ID, true);
            // The foreign key is written only when ConsultaDinamica is set. Its ID goes through
            // ToNullIfEmpty before being added.
            if (entity.ConsultaDinamica != null) commandGenerator.DataQuery.AddColumnItem("ConsultaDinamica.ID", entity.ConsultaDinamica.ID.ToNullIfEmpty());
            commandGenerator.DataQuery.AddColumnItem("Expressao", entity.Expressao);
            // OperadorComparativo is added only when it is not null.
            if (entity.OperadorComparativo != null) commandGenerator.DataQuery.AddColumnItem("OperadorComparativo", entity.OperadorComparativo.Value);
            commandGenerator.DataQuery.AddColumnItem("Valor1", entity.Valor1);
            commandGenerator.DataQuery.AddColumnItem("Valor2", entity.Valor2);
            // The generated statement is limited to the row whose ID equals the entity's ID.
            commandGenerator.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
    }
}
