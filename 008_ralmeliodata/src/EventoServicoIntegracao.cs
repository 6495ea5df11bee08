/*
 * Reads integration service events as filtered, paged lists or grouped aggregates, and builds the
 * save command that writes one event. On reads, a private QueryAllEventoIntegracao overload wraps
 * the base query in an outer select with a where clause. GetAllEventoIntegracao then executes that
 * query with sort, skip and take, and ConvertData maps each returned row to an entity. GroupAll
 * reuses the same filter builder and leaves aggregation to the base class. Writes go through
 * BuildSaveCommand, which uses different column names from the ones the reads expect.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ralmelio.data;
using ralmelio.entities;





namespace ralmelio.data
{
    public class EventoServicoIntegracao : Base<entities.EventoServicoIntegracao>
    {

        public EventoServicoIntegracao(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("IntegrationServiceEvent", commandBuilder, syncTaskProvider)
        {
        }

        public EventoServicoIntegracao()
            : base("IntegrationServiceEvent")
        {
        }



        /// <summary>
        /// Every row must carry each key read here, since the dictionary indexer throws on a
        /// missing key. The exception text is stored as base64 and decoded here, matching the
        /// ToBase64 call in BuildSaveCommand. Missing counters become 0, and InicioEm is given
        /// DateTime.Now as its fallback.
        /// </summary>
        protected override List<entities.EventoServicoIntegracao> ConvertData(List<Dictionary<string, object>> data)
        {

            var retorno = data.Select(item => new entities.EventoServicoIntegracao
            {
                ID = item["ID"].ToGuid(),
                ServicoIntegracao = new entities.ServicoIntegracao()
                {
                    ID = item["ServicoIntegracao.ID"].ToGuid(),
                    Codigo = item["ServicoIntegracao.Codigo"].ToString(),
                    Nome = item["ServicoIntegracao.Nome"].ToString()
                },
                CriadoEm = item["CriadoEm"].ToDateTime(),
                Excecao = item["Excecao"].ToString()?.FromBase64(),
                Mensagem = item["Mensagem"].ToString(),
                Status = item["Status"].ToEnum(default(EventoServicoIntegracaoStatus)),
                InicioEm = item["InicioEm"].ToDateTime(DateTime.Now),
                TerminoEm = item["TerminoEm"].ToDateTimeNullable(),
                RegistrosProcessados = item["RegistrosProcessados"].ToInt32(0),
                RegistrosNaoProcessados = item["RegistrosNaoProcessados"].ToInt32(0),
                RegistrosPendentes = item["RegistrosPendentes"].ToInt32(0)
            }).ToList();

            return retorno;

        }
        
        #region [ Comandos ]

        /// <summary>
        /// The service ID condition is always added, so the query is always wrapped. Substring(5)
        /// strips the leading " and ", so " and [ServicoIntegracao.ID] = 'x'" becomes
        /// "[ServicoIntegracao.ID] = 'x'".
        /// </summary>
        private string QueryAllEventoIntegracao(Guid servicoIntegracaoID)
        {
            var query = Query;
            var filter = string.Empty;

            filter += string.Format(" and [ServicoIntegracao.ID] = '{0}'", servicoIntegracaoID);

            if (!string.IsNullOrWhiteSpace(filter))
                query = string.Format("select * from ({0}) as sw where {1}", query, filter.Substring(5));

            return query;
        }

        /// <summary>
        /// Each condition is added only when its value is present. When none is present, the base
        /// query is returned unwrapped and unfiltered.
        /// </summary>
        private string QueryAllEventoIntegracao(string chaves, entities.EventoServicoIntegracao filtro, FaixaDatas periodoExecucao)
        {
            var query = Query;
            var filter = string.Empty;

            if (filtro != null)
            {
                // An empty Guid counts as no service filter, just like a null ServicoIntegracao.
                if ((filtro.ServicoIntegracao?.ID ?? Guid.Empty) != Guid.Empty)
                    filter += string.Format(" and [ServicoIntegracao.ID] = '{0}'", filtro.ServicoIntegracao.ID);

                if (filtro.Status.HasValue)
                    filter += string.Format(" and [Status] = '{0}'", (int)filtro.Status.Value);
            }

            if (periodoExecucao != null)
            {
                // Both date bounds are inclusive. Either bound may be given without the other to
                // leave that side of the range open.
                if(periodoExecucao.De.HasValue)
                    filter += " and [CriadoEm] >= '" + periodoExecucao.De.Value.ToSqlString() + "'";

                if(periodoExecucao.Ate.HasValue)
                    filter += " and [CriadoEm] <= '" + periodoExecucao.Ate.Value.ToSqlString() + "'";
            }

            if (!string.IsNullOrWhiteSpace(filter))
                query = string.Format("select * from ({0}) as sw where {1}", query, filter.Substring(5));

            return query;
        }

        public List<entities.EventoServicoIntegracao> GetAllEventoIntegracao(Guid servicoIntegracaoID, string sortExpression, int skip, int take)
        {
            var query = QueryAllEventoIntegracao(servicoIntegracaoID);
            // ToDefault supplies "CriadoEm desc" as the fallback sort, so the newest events come
            // first.
            var data = Command.ExecuteReader(query, sortExpression.ToDefault("CriadoEm desc"), skip, take);
            var resultado = ConvertData(data);

            return resultado;
        }


        public List<entities.EventoServicoIntegracao> GetAllEventoIntegracao(string chaves, entities.EventoServicoIntegracao filtro, FaixaDatas periodoExecucao, string sortExpression, int skip, int take)
        {
            var query = QueryAllEventoIntegracao(chaves, filtro, periodoExecucao);
            var data = Command.ExecuteReader(query, sortExpression.ToDefault("CriadoEm desc"), skip, take);
            var resultado = ConvertData(data);

            return resultado;
        }

        

        /// <summary>
        /// The base call runs first, before this method adds its own table fragment. Status must
        /// have a value, or Status.Value throws. The where item on ID restricts the command to the
        /// row with this entity's ID.
        /// </summary>
        public override void BuildSaveCommand(entities.EventoServicoIntegracao entity)
        {
            base.BuildSaveCommand(entity);

            var tableFragment = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            tableFragment.DataQuery.AddColumnItem("ID", entity.ID, true);
            tableFragment.DataQuery.AddColumnItem("Message", entity.Mensagem);
            tableFragment.DataQuery.AddColumnItem("StatusCode", (int)entity.Status.Value);
            tableFragment.DataQuery.AddColumnItem("CreatedOn", entity.CriadoEm);
            // A null ServicoIntegracao yields a null IntegrationServiceId instead of an exception.
            tableFragment.DataQuery.AddColumnItem("IntegrationServiceId", entity.ServicoIntegracao?.ID);
            tableFragment.DataQuery.AddColumnItem("Exception", entity.Excecao?.ToBase64());
            tableFragment.DataQuery.AddColumnItem("ProcessedRecords", entity.RegistrosProcessados);
            tableFragment.DataQuery.AddColumnItem("UnprocessedRecords", entity.RegistrosNaoProcessados);
            tableFragment.DataQuery.AddColumnItem("QueuedRecords", entity.RegistrosPendentes);
            tableFragment.DataQuery.AddColumnItem("Startedon", entity.InicioEm);
            tableFragment.DataQuery.AddColumnItem("FinishedOn", entity.TerminoEm);
            tableFragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }

        #endregion


        #region [ Query's ]
        /// <summary>
        /// The result's column names must match the keys used by ConvertData and the bracketed
        /// filter columns, such as ServicoIntegracao.ID and CriadoEm.
        /// </summary>
        protected override string GetQuery()
        {
            return @"select a.* 
                    from [CEventoServicoIntegracao] a
                ";
        }
        #endregion

        #region [ Agrupamento ]



        /// <summary>
        /// Applies the same filters as the paged list, then hands the expressions, groupings and
        /// order to the base GroupAll.
        /// </summary>
        public List<Dictionary<string, object>> GroupAll(string chaves, entities.EventoServicoIntegracao filtro, FaixaDatas periodoExecucao, string[] expressoes, string[] agrupamentos = null, string[] ordem = null)
        {
            var query = this.QueryAllEventoIntegracao(chaves, filtro, periodoExecucao);

            var resultado = base.GroupAll(query, expressoes, agrupamentos, ordem);
            return resultado;
        }

        #endregion


    }
}
