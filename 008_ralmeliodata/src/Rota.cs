using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;
namespace ralmelio.data
{
    public class Rota : Base<ralmelio.entities.Rota>
    {
        public Rota(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("Rota", commandBuilder, syncTaskProvider)
        {

        }

        public Rota()
            : this(new SQLCommandBuilder(), new NullSyncTaskProvider())
        {

        }
  # region Query Control Delegate
        protected override string GetQuery()
        {
            return @"
                    select a.*
                        from [CRota] a (nolock)
                    ";
        }

        protected override List<entities.Rota> ConvertData(List<Dictionary<string, object>> data)
        {
            var convert = data.Select(item => new ralmelio.entities.Rota()
                {
                    Codigo = item["Codigo"].ToString(),
                    Url = item["Url"].ToString(),
                    UrlTemplate = item["UrlTemplate"].ToString(),
                    Controlador = item["Controlador"].ToString(),
					ID = item["ID"].ToGuid(),
                }).ToList();
            return convert;

        }

        public string QueryAll(string chaves, entities.Rota filtro)
        {
            var sbquery = Query;
            var sbwhere = string.Empty;
            if (!string.IsNullOrWhiteSpace(chaves))
                sbwhere += " and (Codigo + Url + UrlTemplate + Controlador like '" + chaves.ToSqlSearchKey() + "')";

            if (filtro != null)
            {
	            // Guid.Empty means no ID filter.
	            if (filtro.ID != Guid.Empty)
		            sbwhere += $" and ID = '{filtro.ID}'";
	            if (!string.IsNullOrWhiteSpace(filtro.Codigo))
		            sbwhere += " and Codigo = '" + filtro.Codigo.Replace("'", "''") + "'";
	            if (!string.IsNullOrWhiteSpace(filtro.Url))
		            sbwhere += " and Url like '" + filtro.Url.Replace("'", "''") + "%'";
	            if (!string.IsNullOrWhiteSpace(filtro.UrlTemplate))
		            sbwhere += " and UrlTemplate like '" + filtro.UrlTemplate.Replace("'", "''") + "%'";
	            if (!string.IsNullOrWhiteSpace(filtro.Controlador))
		            sbwhere += " and Controlador like '" + filtro.Controlador.Replace("'", "''") + "'";
            }

            if (!string.IsNullOrWhiteSpace(sbwhere))
                sbquery = "select * from (" + sbquery + ") as sw where " + sbwhere.Substring(5);

            return sbquery;
        }

        /// <summary>
        /// Recupera uma lista da entidade desejada, conforme os filtros e paginação
        /// </summary>
        /// <param name="sortExpression">Ordenação</param>
        /// <param name="skip">Sequência de Paginação (Página Atual)</param>
        /// <param name="take">Total de registros por Página</param>
        public override List<entities.Rota> GetAll(string sortExpression, int skip, int take)
        {
            // An empty sort expression falls back to ordering by Codigo.
            return base.GetAll(sortExpression.ToDefault("Codigo"), skip, take);
        }

        public List<entities.Rota> GetAll(string chaves, entities.Rota filtro)
        {
            var query = QueryAll(chaves, filtro);

            var data = Command.ExecuteReader(query);
            var convert = ConvertData(data);
            return convert;
        }

        public List<entities.Rota> GetAll(string chaves, entities.Rota filtro, string sortExpression, int skip,
            int take)
        {
            var query = QueryAll(chaves, filtro);

            var data = Command.ExecuteReader(query, sortExpression.ToDefault("Codigo"), skip, take);
            var convert = ConvertData(data);
            return convert;
        }

        public int Count(string chaves, entities.Rota filtro)
        {
            var query = QueryAll(chaves, filtro);

            // Counts over the same filtered query that GetAll uses, so the total matches the
            // unpaged result.
            var convert = Command.ExecuteScalar("select count(0) from (" + query + ") sc").ToInt32(0);
            return convert;
        }
        # endregion

        public override void BuildSaveCommand(entities.Rota entity)
        {
            base.BuildSaveCommand(entity);
            var fragment = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            fragment.DataQuery.AddColumnItem("ID", entity.ID, true);
            fragment.DataQuery.AddColumnItem("Codigo", entity.Codigo);
            fragment.DataQuery.AddColumnItem("Url", entity.Url);
            fragment.DataQuery.AddColumnItem("UrlTemplate", entity.UrlTemplate);
            fragment.DataQuery.AddColumnItem("Controlador", entity.Controlador);

            // The save command targets only the row whose ID matches the entity.
            fragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
    }
}
