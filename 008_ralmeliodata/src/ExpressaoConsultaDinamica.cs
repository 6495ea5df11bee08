/*
 * Builds SQL text for reading expression rows of dynamic queries and queues save commands for
 * them. A private QueryAll turns a filter entity, including nested ConsultaDinamica and Rota
 * fields, into a WHERE clause on a subselect over the base query. The two GetAll overloads and
 * Count all run that text, and ConvertData rebuilds the nested parent and route objects from
 * dotted column names. Save fragments go to the CommandBuilder supplied at construction, which the
 * parent data object shares when it saves its children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
    public class ExpressaoConsultaDinamica : Base<ralmelio.entities.ExpressaoConsultaDinamica>
    {
        public ExpressaoConsultaDinamica(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("ExpressaoConsultaDinamica", commandBuilder, syncTaskProvider)
        {
        }

        /// <summary>
        /// Passes only the table name to the base, so which builder and sync provider are used is
        /// left to that base constructor.
        /// </summary>
        public ExpressaoConsultaDinamica()
            : base("ExpressaoConsultaDinamica")
        {

        }
        #region Query

        protected override string GetQuery()
        {
			// Selects every column of CExpressaoConsultaDinamica; the dotted columns read by
			// ConvertData and the filters, such as ConsultaDinamica.Titulo, must come from this
			// source.
			return "select a.* \r\n" +
					"                    from [CExpressaoConsultaDinamica] a\r\n" +
                    "                ";
        }

        /// <summary>
        /// Each flat row becomes an expression with a nested ConsultaDinamica and Rota filled from
        /// "ConsultaDinamica."-prefixed columns, a nullable Sequencia, and Tipo converted with
        /// ToEnum; the text read into Expressao comes from the Valor column.
        /// </summary>
        protected override List<ralmelio.entities.ExpressaoConsultaDinamica> ConvertData(List<Dictionary<string, object>> data)
        {
            List<ralmelio.entities.ExpressaoConsultaDinamica> lista = (from item in data
                                           select new ralmelio.entities.ExpressaoConsultaDinamica()
                                           {
                                               ID = item.GetValue("ID").ToGuid(),
                                               ConsultaDinamica = new ralmelio.entities.ConsultaDinamica()
                                               {
                                                   ID = item.GetValue("ConsultaDinamica.ID").ToGuid(),
                                                   Titulo = item.GetValue("ConsultaDinamica.Titulo").ToString(),
                                                   View = item.GetValue("ConsultaDinamica.View").ToString(),
                                                   Rota = new ralmelio.entities.Rota() { 
                                                        ID = item.GetValue("ConsultaDinamica.Rota.ID").ToGuid(),
                                                        Codigo = item.GetValue("ConsultaDinamica.Rota.Codigo").ToString()
                                                    }
                                               },
                                               Rotulo = item.GetValue("Rotulo").ToString(),
                                               Expressao = item.GetValue("Valor").ToString(),
                                               Sequencia = item.GetValue("Sequencia").ToInt32Nullable(),
                                               Tipo = item.GetValue("Tipo").ToEnum<ralmelio.entities.ConsultaDinamicaTipoExpressao>()
                                           }).ToList();
            return lista;
        }


        #endregion

        #region Contrato

        /// <summary>
        /// Private, so only GetAll and Count build SQL through it. Filters are added in a fixed
        /// order, expression fields first and then parent and route fields, each one prefixed with
        /// " and " for the trim at the end.
        /// </summary>
        private string QueryAll(ralmelio.entities.ExpressaoConsultaDinamica filtro, ralmelio.entities.ExpressaoConsultaDinamica filtroDe, ralmelio.entities.ExpressaoConsultaDinamica filtroAte, List<ralmelio.entities.ExpressaoConsultaDinamica> filtroEm)
        {
            string query = Query;
            string where = string.Empty;

            if (filtro != null)
            {
                if (filtro.ID.ToHasValue())
                    where += string.Format(" and [ID] = '{0}'", filtro.ID);
                if (filtro.Rotulo.ToHasValue())
                    where += " and [Rotulo] like '" + filtro.Rotulo.ToSqlWildcard() + "'";
                if (filtro.Expressao.ToHasValue())
                    where += " and [Valor] like '" + filtro.Expressao.ToSqlWildcard() + "'";
                // Tipo is compared as its integer value inside quotes, so an enum member with
                // underlying value 2 adds " and [Tipo] = '2'".
                if (filtro.Tipo.HasValue)
                    where += string.Format(" and [Tipo] = '{0}'", (int)filtro.Tipo.Value);

                // Parent and route conditions are applied only when those nested objects are
                // present, so a filter with a null ConsultaDinamica ignores every parent field.
                if (filtro.ConsultaDinamica != null)
                {
                    if (filtro.ConsultaDinamica.ID.ToHasValue())
                        where += string.Format(" and [ConsultaDinamica.ID] = '{0}'", filtro.ConsultaDinamica.ID);
                    if (filtro.ConsultaDinamica.Titulo.ToHasValue())
                        where += " and [ConsultaDinamica.Titulo] like '" + filtro.ConsultaDinamica.Titulo.ToSqlWildcard() + "'";
                    if (filtro.ConsultaDinamica.View.ToHasValue())
                        where += " and [ConsultaDinamica.View] like '" + filtro.ConsultaDinamica.View.ToSqlWildcard() + "'";

                    if (filtro.ConsultaDinamica.Rota != null)
                    {
                    	if (filtro.ConsultaDinamica.Rota.ID.ToHasValue())
							where += string.Format(" and [ConsultaDinamica.Rota.ID] = '{0}'", filtro.ConsultaDinamica.Rota.ID);
                    	// Unlike the other LIKE filters, Codigo is not passed through
                    	// ToSqlWildcard; doubling single quotes keeps a value such as d'x inside
                    	// the quoted literal.
                    	if (filtro.ConsultaDinamica.Rota.Codigo.ToHasValue())
                            where += " and [ConsultaDinamica.Rota.Codigo] like '" + filtro.ConsultaDinamica.Rota.Codigo.Replace("'", "''") + "'";
                    }
                }
            }

            // Removes the first " and " with Substring(5), then wraps the base query as derived
            // table sw so the bracketed dotted names can be filtered as plain columns.
            if (where.ToHasValue())
                query = "select * from (" + query + ") as sw where " + where.Substring(5);

            return query;
        }

        public List<ralmelio.entities.ExpressaoConsultaDinamica> GetAll(ralmelio.entities.ExpressaoConsultaDinamica filtro, ralmelio.entities.ExpressaoConsultaDinamica filtroDe, ralmelio.entities.ExpressaoConsultaDinamica filtroAte, List<ralmelio.entities.ExpressaoConsultaDinamica> filtroEm)
        {
            string sql = QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            List<Dictionary<string, object>> data = Command.ExecuteReader(sql);
            List<ralmelio.entities.ExpressaoConsultaDinamica> items = ConvertData(data);

            return items;
        }

        public List<ralmelio.entities.ExpressaoConsultaDinamica> GetAll(ralmelio.entities.ExpressaoConsultaDinamica filtro, ralmelio.entities.ExpressaoConsultaDinamica filtroDe, ralmelio.entities.ExpressaoConsultaDinamica filtroAte, List<ralmelio.entities.ExpressaoConsultaDinamica> filtroEm, string sortExpression, int skip, int take)
        {
            string sql = QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            // Paged read; ToDefault supplies "Sequencia" when no sort expression is given, so
            // expressions come back in their stored order by default.
            List<Dictionary<string, object>> data = Command.ExecuteReader(sql, sortExpression.ToDefault("Sequencia"), skip, take);
            List<ralmelio.entities.ExpressaoConsultaDinamica> items = ConvertData(data);
            return items;
        }

        public int Count(ralmelio.entities.ExpressaoConsultaDinamica filtro, ralmelio.entities.ExpressaoConsultaDinamica filtroDe, ralmelio.entities.ExpressaoConsultaDinamica filtroAte, List<ralmelio.entities.ExpressaoConsultaDinamica> filtroEm)
        {
            string sql = QueryAll(filtro, filtroDe, filtroAte, filtroEm);

            // Counts the filtered subselect, so the total matches what the unpaged GetAll would
            // return for the same filter.
            sql = @"select count(0) from (" + sql + ") sc";
            int count = Command.ExecuteScalar(sql).ToInt32(0);

            return count;
        }

        #endregion

        #region Save Methods
        /// <summary>
        /// Base call first, then one fragment keyed by ID in its WHERE item; this method adds only
        /// the expression's own columns and queues no further records.
        /// </summary>
        public override void BuildSaveCommand(ralmelio.entities.ExpressaoConsultaDinamica entity)
        {
            base.BuildSaveCommand(entity);

            TableCommandFragmentGenerator command = CommandBuilder.AddTableFragment(this.TableName, ChangeKind);

            command.DataQuery.AddColumnItem("ID", entity.ID, true);
            // The parent link is written only when ConsultaDinamica is set, and an empty parent ID
            // becomes null through ToNullIfEmpty.
            if (entity.ConsultaDinamica != null)
				command.DataQuery.AddColumnItem("ConsultaDinamica.ID", entity.ConsultaDinamica.ID.ToNullIfEmpty());
            command.DataQuery.AddColumnItem("Sequencia", entity.Sequencia);
            command.DataQuery.AddColumnItem("Expressao", entity.Expressao);
            command.DataQuery.AddColumnItem("Rotulo", entity.Rotulo);
            // Tipo is written only when it has a value, so a save without Tipo adds no Tipo column
            // to the fragment.
            if (entity.Tipo.HasValue)
                command.DataQuery.AddColumnItem("Tipo", entity.Tipo);
            command.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

        }
        #endregion
    }
}
