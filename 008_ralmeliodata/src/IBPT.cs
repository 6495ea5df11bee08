/*
 * Reads and saves rows of the TabelaIBPT table, which hold tax rates by code, state and validity
 * period. QueryAll filters only by ID, and GetAll, the paged GetAll, Count and GroupAll all run
 * the SQL it builds, while GetListSKUs builds its own IN list over the same base query.
 * ConvertData reads columns with the dictionary indexer, so every listed column must be present in
 * each row. BuildSaveCommand queues a fragment in the shared CommandBuilder, whereas DeleteAll
 * runs at once through Command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
    public class IBPT : Base<ralmelio.entities.IBPT>
    {
        public IBPT(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("TabelaIBPT", commandBuilder, syncTaskProvider)
        {
        }
        /// <summary>
        /// Passes only the table name "TabelaIBPT" to the base constructor.
        /// </summary>
        public IBPT()
            : base("TabelaIBPT")
        {
        }
        #region Query

        protected override string GetQuery()
        {
            return @"
                select a.*
                    from [TabelaIBPT] a
                ";
        }

        /// <summary>
        /// Uses the Dictionary indexer rather than GetValue, so a row missing any listed column
        /// throws KeyNotFoundException. The rate, Ex and Tipo conversions pass 0, and the two dates
        /// pass fixed DateTime values, as the argument to their conversion calls.
        /// </summary>
        protected override List<ralmelio.entities.IBPT> ConvertData(List<Dictionary<string, object>> data)
        {
            List<ralmelio.entities.IBPT> lista = (from item in data
                                                     select new ralmelio.entities.IBPT()
                                           {
                                               ID = item["ID"].ToGuid(),
                                               AliquotaEstadual = item["AliquotaEstadual"].ToDouble(0),
                                               AliquotaImportado = item["AliquotaImportado"].ToDouble(0),
                                               AliquotaMunicipal = item["AliquotaMunicipal"].ToDouble(0),
                                               AliquotaNacional = item["AliquotaNacional"].ToDouble(0),
                                               Chave = item["Chave"].ToString(),
                                               Codigo = item["Codigo"].ToString(),
                                               Estado = new ralmelio.entities.Estado()
                                               {
                                                   Sigla = item["Estado.Sigla"].ToString()
                                               },
                                               Ex = item["EX"].ToInt32(0),
                                               Fonte = item["Fonte"].ToString(),
                                               Descricao = item["Descricao"].ToString(),
                                               Tipo = item["Tipo"].ToInt32(0),
                                               Versao = item["Versao"].ToString(),
                                               Periodo = new ralmelio.entities.Periodo()
                                               {
                                                   Inicio = item["Vigencia.Inicio"].ToDateTime(new DateTime(2000, 01, 01)),
                                                   Termino = item["Vigencia.Termino"].ToDateTime(new DateTime(2020, 01, 01))
                                               }
                                           }).ToList();
            return lista;
        }
        
        #endregion

        #region Contrato

        /// <summary>
        /// Builds SQL from GetQuery directly; only a non-empty ID narrows the result, so a null
        /// filter or one with Guid.Empty returns the whole table.
        /// </summary>
        public string QueryAll(ralmelio.entities.IBPT filtro)
        {
            string query = GetQuery();
            string where = string.Empty;

            if (filtro != null)
            {
                if (filtro.ID != Guid.Empty)
                    where += string.Format(" and [ID] = '{0}'", filtro.ID);
            }

			// Substring(5) strips the leading " and " before the condition is wrapped around the
			// base query as sw.
			if (!string.IsNullOrWhiteSpace(where))
				query = "select * from (" + query + ") sw where " + where.Substring(5);

            return query;
        }

        public List<ralmelio.entities.IBPT> GetAll(ralmelio.entities.IBPT filtro)
        {
            string sql = QueryAll(filtro);
            List<Dictionary<string, object>> data = Command.ExecuteReader(sql);
            List<ralmelio.entities.IBPT> items = ConvertData(data);

            return items;
        }

        public List<ralmelio.entities.IBPT> GetAll(ralmelio.entities.IBPT filtro, string sortExpression, int skip, int take)
        {
            string sql = QueryAll(filtro);
            // Unlike the other data objects, sortExpression is passed through unchanged, with no
            // default column supplied here.
            List<Dictionary<string, object>> data = Command.ExecuteReader(sql, sortExpression, skip, take);
            List<ralmelio.entities.IBPT> items = ConvertData(data);
            return items;
        }

        public int Count(ralmelio.entities.IBPT filtro)
        {
            string sql = QueryAll(filtro);

            sql = @"select count(0) from (" + sql + ") sc";
            int count = Command.ExecuteScalar(sql).ToInt32(0);

            return count;
        }

        #endregion

        /// <summary>
        /// Busca IBPT de produtos utilizando uma lista de identificadores
        /// </summary>
        /// <param name="skuIds">Lista de identificadores (ID) dos SKU's desejados</param>
        /// <returns>lista com os IBPT desejados contendo o NCM dos produtos</returns>
        public List<ralmelio.entities.IBPT> GetListSKUs(List<Guid> skuIds)
        {
            // Builds its SQL without QueryAll. Each Guid is quoted and joined into an IN list over
            // the base query's ID column. A null skuIds throws NullReferenceException in the
            // foreach.
            string query = GetQuery();

			string ids = "";
			foreach (var id in skuIds) {
				// Every entry carries a leading ", ", so two ids a and b give ", 'a', 'b'";
				// Remove(0, 2) below turns that into "'a', 'b'".
				ids += string.Format(", '{0}'", id);
			}
			// An empty list returns early because Remove(0, 2) on an empty string would throw
			// ArgumentOutOfRangeException.
			if (ids.Length == 0)
				return new List<ralmelio.entities.IBPT>();
			string where = ids.Remove(0, 2);
			string sql = "select * from (" + query + ") sw where ID IN (" + where + ")";
            List<Dictionary<string, object>> data = Command.ExecuteReader(sql);
            List<ralmelio.entities.IBPT> items = ConvertData(data);
            return items;
        }

        #region Save Methods
        /// <summary>
        /// Requires item.Estado and item.Periodo to be non-null, since both are dereferenced
        /// without checks; the fragment is keyed by ID in its WHERE item.
        /// </summary>
        public override void BuildSaveCommand(ralmelio.entities.IBPT item)
        {
            base.BuildSaveCommand(item);

            TableCommandFragmentGenerator command = CommandBuilder.AddTableFragment(this.TableName, ChangeKind);

            command.DataQuery.AddColumnItem("ID", item.ID, true);
            command.DataQuery.AddColumnItem("AliquotaEstadual", item.AliquotaEstadual);
            command.DataQuery.AddColumnItem("AliquotaImportado", item.AliquotaImportado);
            command.DataQuery.AddColumnItem("AliquotaMunicipal", item.AliquotaMunicipal);
            command.DataQuery.AddColumnItem("AliquotaNacional", item.AliquotaNacional);
            command.DataQuery.AddColumnItem("Descricao", item.Descricao);
            command.DataQuery.AddColumnItem("Chave", item.Chave);
            command.DataQuery.AddColumnItem("Codigo", item.Codigo);
            // Column names that contain a dot are bracketed here, so the builder receives them as
            // single identifiers.
            command.DataQuery.AddColumnItem("[Estado.Sigla]", item.Estado.Sigla);
            command.DataQuery.AddColumnItem("Ex", item.Ex);
            command.DataQuery.AddColumnItem("Fonte", item.Fonte);
            command.DataQuery.AddColumnItem("Tipo", item.Tipo);
            command.DataQuery.AddColumnItem("Versao", item.Versao);
            // A date with a value is written as text from ToSqlString; one without a value is
            // written as null.
            command.DataQuery.AddColumnItem("[Vigencia.Inicio]", item.Periodo.Inicio.HasValue ? item.Periodo.Inicio.Value.ToSqlString() : null);
            command.DataQuery.AddColumnItem("[Vigencia.Termino]", item.Periodo.Termino.HasValue ? item.Periodo.Termino.Value.ToSqlString() : null);
            command.DataQuery.AddWhereItem(new PairColumnValue("ID", item.ID), Conditional.Equal);

        }

		/// <summary>
		/// Runs at once through Command.ExecuteNonQuery instead of adding a fragment to
		/// CommandBuilder, so it does not wait for the queued save commands.
		/// </summary>
		public void DeleteAll(Guid produtoID) {
			string sql = string.Format("delete from [TabelaIBPT] where [ProductID] = '{0}'", produtoID);
			Command.ExecuteNonQuery(sql);
		}
        #endregion

        #region Group Methods
        /// <summary>
        /// Applies the same ID filter as QueryAll, then hands that SQL with the expression,
        /// grouping and ordering arrays to the base GroupAll overload, which returns raw row
        /// dictionaries.
        /// </summary>
        public List<Dictionary<string, object>> GroupAll(ralmelio.entities.IBPT filtro, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            string sql = QueryAll(filtro);

            List<Dictionary<string, object>> items = GroupAll(sql, expressoes, agrupamentos, ordem);

            return items;
        }

        #endregion
        
    }
}
