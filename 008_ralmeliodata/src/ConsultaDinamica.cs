/*
 * Builds SQL text for reading records of the CConsultaDinamica table and queues save commands for
 * a record together with its expression, ordering and containment children. QueryAll wraps the
 * base SELECT in a filtering subselect, and GetAll, the paged GetAll and Count all run that same
 * text, so a filter change made in QueryAll reaches all three. The child data objects are built
 * from this object's CommandBuilder and SyncTaskProvider, so saving a record and its children
 * collects every command in one builder, parent first.
 */
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
    public class ConsultaDinamica : Base<ralmelio.entities.ConsultaDinamica>
    {
        /// <summary>
        /// Hands the table name to the base, then reads CommandBuilder and SyncTaskProvider back
        /// from it to create the three child data objects, so these lines rely on the base
        /// constructor having run first.
        /// </summary>
        public ConsultaDinamica(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("ConsultaDinamica", commandBuilder, syncTaskProvider)
        {
            this.ExpressaoConsultaDinamica = new ExpressaoConsultaDinamica(CommandBuilder, SyncTaskProvider);
            this.OrdemConsultaDinamica = new OrdemConsultaDinamica(CommandBuilder, SyncTaskProvider);
            this.ContendoConsultaDinamica = new ContendoConsultaDinamica(CommandBuilder, SyncTaskProvider);
        }

        /// <summary>
        /// Chains to the main constructor with a new SQLCommandBuilder and a NullSyncTaskProvider,
        /// for callers that have no builder to share.
        /// </summary>
        public ConsultaDinamica()
            : this(new SQLCommandBuilder(), new NullSyncTaskProvider())
        {
            this.ExpressaoConsultaDinamica = new ExpressaoConsultaDinamica(CommandBuilder, SyncTaskProvider);
            this.OrdemConsultaDinamica = new OrdemConsultaDinamica(CommandBuilder, SyncTaskProvider);
            this.ContendoConsultaDinamica = new ContendoConsultaDinamica(CommandBuilder, SyncTaskProvider);
        }

        public ExpressaoConsultaDinamica ExpressaoConsultaDinamica { get; set; }
        public OrdemConsultaDinamica OrdemConsultaDinamica { get; set; }
        public ContendoConsultaDinamica ContendoConsultaDinamica { get; set; }

        #region Query

        /// <summary>
        /// Reads every column of CConsultaDinamica with the SQL Server nolock hint, so a read does
        /// not wait on writers' locks and can see uncommitted rows.
        /// </summary>
        protected override string GetQuery()
        {
            return @"
                    select a.*
                        from [CConsultaDinamica] a (nolock)
                    ";
        }

        /// <summary>
        /// Maps each row dictionary to an entity by column name; only ID, Titulo and View are read,
        /// so every other entity field keeps its default value.
        /// </summary>
        protected override List<ralmelio.entities.ConsultaDinamica> ConvertData(List<Dictionary<string, object>> data)
        {
            List<ralmelio.entities.ConsultaDinamica> lista = (from item in data
                                           select new ralmelio.entities.ConsultaDinamica()
                                           {
                                               ID = item.GetValue("ID").ToGuid(),
                                               Titulo = item.GetValue("Titulo").ToString(),
                                               View = item.GetValue("View").ToString()
                                           }).ToList();
            return lista;
        }


	
		#endregion

        #region Contrato

        /// <summary>
        /// Returns SQL text only; nothing runs here. Each active filter appends " and
        /// &lt;condition&gt;", and the conditions are joined into one WHERE clause on a subselect
        /// over the base query, so filter columns must exist in that query's output.
        /// </summary>
        public string QueryAll(string chaves, ralmelio.entities.ConsultaDinamica filtro, ralmelio.entities.ConsultaDinamica filtroDe, ralmelio.entities.ConsultaDinamica filtroAte, List<ralmelio.entities.ConsultaDinamica> filtroEm)
        {
            string query = Query;
            string where = string.Empty;

            // Concatenates Titulo and View before matching, so one search key can match text in
            // either column, or text that spans the join between them.
            if (chaves.ToHasValue())
                where += " and (Titulo + [View] like '" + chaves.ToSqlSearchKey() + "')";

            if (filtro != null)
            {
                if (filtro.ID.ToHasValue())
                    where += string.Format(" and ID = '{0}'", filtro.ID);
                if (filtro.Titulo.ToHasValue())
                    where += " and Titulo like '" + filtro.Titulo.ToSqlWildcard() + "%'";
                if (filtro.View.ToHasValue())
                    where += " and [View] like '" + filtro.View.ToSqlWildcard() + "'";
            }

            // Substring(5) drops the leading " and ", which is exactly five characters: " and ID =
            // 'x' and Titulo like 'ab%'" becomes "ID = 'x' and Titulo like 'ab%'". With no filter
            // set, the bare base query is returned unchanged.
            if (where.ToHasValue())
				query = "select * from (" + query + ") as sw where " + where.Substring(5);

            return query;
        }

        public List<ralmelio.entities.ConsultaDinamica> GetAll(string chaves, ralmelio.entities.ConsultaDinamica filtro, ralmelio.entities.ConsultaDinamica filtroDe, ralmelio.entities.ConsultaDinamica filtroAte, List<ralmelio.entities.ConsultaDinamica> filtroEm)
        {
            string sql = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            List<Dictionary<string, object>> data = Command.ExecuteReader(sql);
            List<ralmelio.entities.ConsultaDinamica> items = ConvertData(data);

            return items;
        }

        public List<ralmelio.entities.ConsultaDinamica> GetAll(string chaves, ralmelio.entities.ConsultaDinamica filtro, ralmelio.entities.ConsultaDinamica filtroDe, ralmelio.entities.ConsultaDinamica filtroAte, List<ralmelio.entities.ConsultaDinamica> filtroEm, string sortExpression, int skip, int take)
        {
            string sql = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            // Same query as the unpaged overload, with ordering and the skip/take window handed to
            // ExecuteReader; ToDefault supplies "Codigo" as the sort when the caller passes none.
            List<Dictionary<string, object>> data = Command.ExecuteReader(sql, sortExpression.ToDefault("Codigo"), skip, take);
            List<ralmelio.entities.ConsultaDinamica> items = ConvertData(data);
            return items;
        }

        public int Count(string chaves, ralmelio.entities.ConsultaDinamica filtro, ralmelio.entities.ConsultaDinamica filtroDe, ralmelio.entities.ConsultaDinamica filtroAte, List<ralmelio.entities.ConsultaDinamica> filtroEm)
        {
            string sql = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);

			// Wraps the filtered query as a derived table named sc, so the count uses exactly the
			// rows GetAll would return; the scalar is converted with ToInt32(0).
			int count = Command.ExecuteScalar("select count(0) from (" + sql + ") sc").ToInt32(0);

			return count;
        }

        #endregion

        #region Save Methods
        /// <summary>
        /// Calls the base first, then adds one table fragment using the base's ChangeKind, with ID
        /// as both a column and the WHERE key of the row to change.
        /// </summary>
        public override void BuildSaveCommand(ralmelio.entities.ConsultaDinamica entity)
        {
            base.BuildSaveCommand(entity);

            TableCommandFragmentGenerator command = CommandBuilder.AddTableFragment(this.TableName, ChangeKind);

            command.DataQuery.AddColumnItem("ID", entity.ID, true);
            command.DataQuery.AddColumnItem("Titulo", entity.Titulo);
            command.DataQuery.AddColumnItem("View", entity.View);
            // Writes the route column only when Rota is set; an empty Codigo is turned into null
            // by ToNullIfEmpty.
            if(entity.Rota != null)
				command.DataQuery.AddColumnItem("Rota.Codigo", entity.Rota.Codigo.ToNullIfEmpty());
            command.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

            // Each child is handed to its own data object, which shares this CommandBuilder, so
            // child fragments are added after the parent's; a null child list is skipped, but an
            // empty one simply adds nothing.
            if (entity.Expressoes != null)
                foreach (var expressao in entity.Expressoes)
                    ExpressaoConsultaDinamica.BuildSaveCommand(expressao);
            if (entity.Ordem != null)
                foreach (var propriedade in entity.Ordem)
                    OrdemConsultaDinamica.BuildSaveCommand(propriedade);
            if (entity.Contendo != null)
                foreach (var propriedade in entity.Contendo)
                    ContendoConsultaDinamica.BuildSaveCommand(propriedade);
        }
        #endregion
    }
}
