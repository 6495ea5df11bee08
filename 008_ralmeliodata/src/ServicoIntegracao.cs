/*
 * Reads, filters, counts and saves integration service records, and forwards event operations to
 * an EventoServicoIntegracao data object. Rows come from [CServicoIntegracao] with dotted column
 * names. ConvertData turns these into a nested entity with endpoints, last event, execution
 * schedule and origin, using fixed fallbacks. QueryAll is the single filter builder behind both
 * GetAll overloads, Count and GetAllLoja, so all four see the same rows for the same arguments.
 * BuildSaveCommand queues a fragment for the IntegrationService table. SetUltimoEvento instead
 * runs its update directly through Command.
 */
namespace ralmelio.data
{
    #region using

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using entities;

    #endregion using

    public class ServicoIntegracao : Base<entities.ServicoIntegracao>
    {
        /// <summary>
        /// Event data object, created in each constructor from this instance's CommandBuilder and
        /// SyncTaskProvider, so its work goes through the same builder and provider.
        /// </summary>
        private readonly EventoServicoIntegracao _eventoServicoIntegracao;

        public ServicoIntegracao(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("IntegrationService", commandBuilder, syncTaskProvider)
        {
            _eventoServicoIntegracao = new EventoServicoIntegracao(CommandBuilder, SyncTaskProvider);
        }

        public ServicoIntegracao()
            : base("IntegrationService")
        {
            // Runs after the base constructor, so it uses whatever CommandBuilder and
            // SyncTaskProvider the table-name-only base constructor left set.
            _eventoServicoIntegracao = new EventoServicoIntegracao(CommandBuilder, SyncTaskProvider);
        }

        protected override string GetQuery()
        {
            var query = @"select a.*
                    from [CServicoIntegracao] a
                ";

            return query;
        }

        /// <summary>
        /// Enum columns fall back to fixed members when conversion needs a default:
        /// ArquivoParaLoja, Normal, Diaria and Temporario. A null last-event message becomes
        /// "Nenhuma execução efetuada.". The minute columns pass 5 to ToInt32 while the hour
        /// columns pass nothing. Codigo, Nome, Descricao, CriadoEm and JobID use ?. so a null cell
        /// stays null. The endpoint and origin text fields call ToString directly.
        /// </summary>
        protected override List<entities.ServicoIntegracao> ConvertData(List<Dictionary<string, object>> data)
        {
            var result = data.Select(item => new entities.ServicoIntegracao
            {
                ID = item["ID"].ToGuid(),
                Codigo = item["Codigo"]?.ToString(),
                Nome = item["Nome"]?.ToString(),
                Descricao = item["Descricao"]?.ToString(),
                CriadoEm = item["CriadoEm"]?.ToDateTimeNullable(),
                Ativo = item["Ativo"].ToBooleanNullable(),
                Direcao = item["Direcao"].ToEnum<ServicoIntegracaoDirecao>(ServicoIntegracaoDirecao.ArquivoParaLoja),
                EndPointDestino = new entities.EndPoint { ID = item["EndPointDestino.ID"].ToGuid(), ChaveAcesso = item["EndPointDestino.ChaveAcesso"].ToString(), ChaveSecreta = item["EndPointDestino.ChaveSecreta"].ToString(), EnderecoAcesso = item["EndPointDestino.EnderecoAcesso"].ToString() },
                EndPointOrigem = new entities.EndPoint { ID = item["EndPointOrigem.ID"].ToGuid(), ChaveAcesso = item["EndPointOrigem.ChaveAcesso"].ToString(), ChaveSecreta = item["EndPointOrigem.ChaveSecreta"].ToString(), EnderecoAcesso = item["EndPointOrigem.EnderecoAcesso"].ToString() },
                BatchID = item["BatchID"].ToGuid(),
                JobID = item["JobID"]?.ToGuid(),
                UltimoEvento = new entities.EventoServicoIntegracao
                {
                    Mensagem = item["UltimoEvento.Mensagem"]?.ToString() ?? "Nenhuma execução efetuada.",
                    ID = item["UltimoEvento.ID"].ToGuid(),
                    CriadoEm = item["UltimoEvento.CriadoEm"].ToDateTimeNullable(),
                    Status = item["UltimoEvento.Status"].ToEnum<EventoServicoIntegracaoStatus>(EventoServicoIntegracaoStatus.Normal)
                },
                Execucao = new ServicoIntegracaoExecucao
                {
                    Frequencia = item["Execucao.Frequencia"].ToEnum<ServicoIntegracaoFrequencia>(ServicoIntegracaoFrequencia.Diaria),
                    Intervalo = new ServicoIntegracaoIntervalo
                    {
                        Hora = item["Execucao.Intervalo.Hora"].ToInt32(),
                        Minuto = item["Execucao.Intervalo.Minuto"].ToInt32(5)
                    },
                    Erro = new ServicoIntegracaoErro()
                    {
                        Intervalo = new ServicoIntegracaoIntervalo()
                        {
                            Hora = item["Execucao.Erro.Intervalo.Hora"].ToInt32(),
                            Minuto = item["Execucao.Erro.Intervalo.Minuto"].ToInt32(5)
                        }
                    },
                    Diaria = new ServicoIntegracaoDiaria
                    {
                        Horarios = item["Execucao.Diaria.Horarios"].ToString()
                    }
                },
                Origem = new ServicoIntegracaoOrigemDestino()
                {
                    Codigo = item["Origem.Codigo"].ToString(),
                    Tipo = item["Origem.Tipo"].ToEnum<ServicoIntegracaoTipoOrigemDestino>(ServicoIntegracaoTipoOrigemDestino.Temporario),
                    RegistrosPacote = item["Origem.RegistrosPacote"].ToInt32()
                }
            });

            // The Select above is deferred, so every row is actually converted here.
            return result.ToList();
        }

        /// <summary>
        /// Builds the filtered SQL from a free-text key string, a filter entity and a set of
        /// allowed directions. All three are optional, and each value that is given adds a " and
        /// "-prefixed clause.
        /// </summary>
        public string QueryAll(string chaves, entities.ServicoIntegracao filtro, List<ServicoIntegracaoDirecao> direcoes)
        {
            var sql = Query;
            var cond = string.Empty;

            if (!string.IsNullOrWhiteSpace(chaves))
                cond += string.Format(" and (codigo + nome + coalesce(descricao, '') + coalesce([Origem.Codigo], '') + (case [UltimoEvento.Status] when 0 then 'Normal' when 1 then 'Em Execução' when 2 then 'Aguardando próxima execução' when 3 then 'Crítico' else 'Normal' end ) ) like '{0}'", chaves.ToSqlSearchKey());

            if (filtro != null)
            {
                if (!string.IsNullOrWhiteSpace(filtro.Codigo))
                    cond += string.Format(" and [Codigo] like '{0}'", filtro.Codigo.ToSqlSearchKey());
                if (!string.IsNullOrWhiteSpace(filtro.Nome))
                    cond += string.Format(" and [Nome] like '{0}'", filtro.Nome.ToSqlSearchKey());
                if (!string.IsNullOrWhiteSpace(filtro.Descricao))
                    cond += string.Format(" and [Descricao] like '{0}'", filtro.Descricao.ToSqlSearchKey());
                if (filtro.JobID.HasValue)
                    cond += string.Format(" and [JobID] = '{0}'", filtro.JobID);
                if (filtro.BatchID.HasValue)
                    cond += string.Format(" and [BatchID] = '{0}'", filtro.BatchID);
                if (filtro.Origem != null)
                {
                    if (!string.IsNullOrWhiteSpace(filtro.Origem.Codigo))
                        cond += string.Format(" and [Origem.Codigo] like '{0}'", filtro.Origem.Codigo.ToSqlSearchKey());
                    if (filtro.Origem.Tipo.HasValue)
                        cond += string.Format(" and [Origem.Tipo] = '{0}'", (int)filtro.Origem.Tipo.Value);
                    if (filtro.Origem.RegistrosPacote.HasValue)
                        cond += string.Format(" and [Origem.RegistrosPacote] = '{0}'", filtro.Origem.RegistrosPacote.Value);
                }
                if (filtro.Ativo.HasValue)
                {
                    // The bool is written as "True" or "False" text, just as in the other tables'
                    // filters.
                    cond += string.Format(" and Ativo = '{0}'", filtro.Ativo.Value);
                }
                if (filtro.EndPointOrigem != null)
                {
                    if (filtro.EndPointOrigem.ID != Guid.Empty)
                        cond += string.Format(" and [EndPointOrigem.ID] like '{0}'", filtro.EndPointOrigem.ID);
                    if (!string.IsNullOrWhiteSpace(filtro.EndPointOrigem.EnderecoAcesso))
                        cond += string.Format(" and [EndPointOrigem.EnderecoAcesso] like '{0}'", filtro.EndPointOrigem.EnderecoAcesso.ToSqlSearchKey());
                    if (!string.IsNullOrWhiteSpace(filtro.EndPointOrigem.ChaveAcesso))
                        cond += string.Format(" and [EndPointOrigem.ChaveAcesso] like '{0}'", filtro.EndPointOrigem.ChaveAcesso.ToSqlSearchKey());
                }
                if (filtro.EndPointDestino != null)
                {
                    if (filtro.EndPointDestino.ID != Guid.Empty)
                        cond += string.Format(" and [EndPointDestino.ID] like '{0}'", filtro.EndPointDestino.ID);
                    if (!string.IsNullOrWhiteSpace(filtro.EndPointDestino.EnderecoAcesso))
                        cond += string.Format(" and [EndPointDestino.EnderecoAcesso] like '{0}'", filtro.EndPointDestino.EnderecoAcesso.ToSqlSearchKey());
                    if (!string.IsNullOrWhiteSpace(filtro.EndPointDestino.ChaveAcesso))
                        cond += string.Format(" and [EndPointDestino.ChaveAcesso] like '{0}'", filtro.EndPointDestino.ChaveAcesso.ToSqlSearchKey());
                }
                if (filtro.Direcao.HasValue)
                    cond += string.Format(" and [Direcao] = '{0}'", (int)filtro.Direcao.Value);
                if (filtro.UltimoEvento != null)
                {
                    if (!string.IsNullOrWhiteSpace(filtro.UltimoEvento.Mensagem))
                        cond += string.Format(" and [UltimoEvento.Mensagem] like '{0}'", filtro.UltimoEvento.Mensagem.ToSqlSearchKey());
                    if (filtro.UltimoEvento.Status.HasValue)
                        cond += string.Format(" and [UltimoEvento.Status] = '{0}'", (int)filtro.UltimoEvento.Status.Value);
                }
            }

            if (direcoes != null && direcoes.Any())
                cond += string.Format(" and [Direcao] in ({0})", string.Join(",", direcoes.Select(direcao => "'" + ((int)direcao).ToString() + "'")));

            if (!string.IsNullOrWhiteSpace(cond))
                sql = string.Format("select * from ({0}) as sw where {1}", sql, cond.Substring(5));

            return sql;
        }

        public List<entities.ServicoIntegracao> GetAll(string chaves, entities.ServicoIntegracao filtro, List<ServicoIntegracaoDirecao> direcoes)
        {
            var sql = QueryAll(chaves, filtro, direcoes);

            var data = Command.ExecuteReader(sql);
            var result = ConvertData(data);

            return result;
        }

        /// <summary>
        /// Paged variant. Command.ExecuteReader receives the sort, skip and take values. The sort
        /// expression goes through ToDefault with a direction, origin code and name ordering.
        /// </summary>
        public List<entities.ServicoIntegracao> GetAll(string chaves, entities.ServicoIntegracao filtro, List<ServicoIntegracaoDirecao> direcoes, string sortExpression, int skip, int take)
        {
            var sql = QueryAll(chaves, filtro, direcoes);

            var data = Command.ExecuteReader(sql, sortExpression.ToDefault("[Direcao], [Origem.Codigo], [Nome] "), skip, take);
            var result = ConvertData(data);

            return result;
        }

        public int Count(string chaves, entities.ServicoIntegracao filtro, List<ServicoIntegracaoDirecao> direcoes)
        {
            // Counting over the same QueryAll text keeps the total consistent with the paged
            // GetAll for identical arguments.
            var sql = "select count(0) from (" + QueryAll(chaves, filtro, direcoes) + ") sc";

            var data = Command.ExecuteScalar(sql).ToInt32();
            return data;
        }

        /// <summary>
        /// Builds on the base preparation and adds columns under the table's English names. A null
        /// description is stored as an empty string. The last-event ID is only written when
        /// UltimoEvento is set. Origem.Tipo and Direcao are cast straight to int, so each must hold
        /// a value when it is reached, or the cast throws InvalidOperationException.
        /// OriginPackageRows falls back to 0 through GetValueOrDefault. Empty endpoint Guids become
        /// null.
        /// </summary>
        public override void BuildSaveCommand(entities.ServicoIntegracao entity)
        {
            base.BuildSaveCommand(entity);

            TableCommandFragmentGenerator fragment = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            fragment.DataQuery.AddColumnItem("ID", entity.ID, true);
            fragment.DataQuery.AddColumnItem("Name", entity.Nome);
            fragment.DataQuery.AddColumnItem("Description", entity.Descricao ?? string.Empty);
            fragment.DataQuery.AddColumnItem("CreatedOn", entity.CriadoEm);
            if (entity.UltimoEvento != null)
                fragment.DataQuery.AddColumnItem("IntegrationServiceEventId", entity.UltimoEvento.ID);
            fragment.DataQuery.AddColumnItem("Code", entity.Codigo);
            fragment.DataQuery.AddColumnItem("Active", entity.Ativo);

            if (entity.EndPointDestino != null)
                fragment.DataQuery.AddColumnItem("DestinationEndPointID", entity.EndPointDestino.ID.ToNullIfEmpty());
            if (entity.EndPointOrigem != null)
                fragment.DataQuery.AddColumnItem("SourceEndPointID", entity.EndPointOrigem.ID.ToNullIfEmpty());
            fragment.DataQuery.AddColumnItem("JobID", entity.JobID);
            fragment.DataQuery.AddColumnItem("BatchID", entity.BatchID);
            if (entity.Origem != null)
            {
                fragment.DataQuery.AddColumnItem("OriginCode", entity.Origem.Codigo);
                fragment.DataQuery.AddColumnItem("OriginTypeCode", (int)entity.Origem.Tipo);
            }
            fragment.DataQuery.AddColumnItem("DirectionCode", (int)entity.Direcao);
            if (entity.Execucao != null)
            {
                fragment.DataQuery.AddColumnItem("ExecutionFrequenceCode", (int)entity.Execucao.Frequencia);
                if (entity.Execucao.Diaria != null)
                    fragment.DataQuery.AddColumnItem("ExecutionDailyTimes", entity.Execucao.Diaria.Horarios);
                if (entity.Execucao.Intervalo != null)
                {
                    fragment.DataQuery.AddColumnItem("ExecutionIntervalHour", entity.Execucao.Intervalo.Hora);
                    fragment.DataQuery.AddColumnItem("ExecutionIntervalMinute", entity.Execucao.Intervalo.Minuto);
                }
                // ?. lets a null Erro skip the error interval instead of throwing.
                if (entity.Execucao.Erro?.Intervalo != null)
                {
                    fragment.DataQuery.AddColumnItem("ExecutionErrorIntervalHour", entity.Execucao.Erro.Intervalo.Hora);
                    fragment.DataQuery.AddColumnItem("ExecutionErrorIntervalMinute", entity.Execucao.Erro.Intervalo.Minuto);
                }
            }
            if (entity.Origem != null)
                fragment.DataQuery.AddColumnItem("OriginPackageRows", entity.Origem.RegistrosPacote.GetValueOrDefault());

            fragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }

        /// <summary>
        /// Runs immediately through Command.ExecuteNonQuery, outside the CommandBuilder fragments
        /// used by BuildSaveCommand. The two Guids are formatted into the statement text.
        /// </summary>
        public void SetUltimoEvento(Guid id, Guid ultimoEventoID)
        {
            string cmd = string.Format(@"
                update [IntegrationService] set 
                    [IntegrationServiceEventID] = '{0}' 
                    where [ID] = '{1}'", ultimoEventoID,
                    id);

            Command.ExecuteNonQuery(cmd);
        }

        public entities.EventoServicoIntegracao GetEventoIntegracao(Guid id)
        {
            var data = _eventoServicoIntegracao.Get(id);
            return data;
        }

        /// <summary>
        /// Passes sorting and paging straight to the event data object, as the overloads below do.
        /// </summary>
        public List<entities.EventoServicoIntegracao> GetAllEventoIntegracao(Guid servicoIntegracaoID, string sortExpression, int skip, int take)
        {
            return _eventoServicoIntegracao.GetAllEventoIntegracao(servicoIntegracaoID, sortExpression, skip, take);
        }

        public List<entities.EventoServicoIntegracao> GetAllEventoIntegracao(string chaves, entities.EventoServicoIntegracao filtro, FaixaDatas periodoExecucao,
            string sortExpression, int skip, int take)
        {
            return _eventoServicoIntegracao.GetAllEventoIntegracao(chaves, filtro, periodoExecucao, sortExpression, skip, take);
        }

        public entities.EventoServicoIntegracao SaveEventoIntegracao(entities.EventoServicoIntegracao item)
        {
            return _eventoServicoIntegracao.Save(item);
        }

        public void DeleteEventoIntegracao(Guid id)
        {
            _eventoServicoIntegracao.Delete(id);
        }

        /// <summary>
        /// Groups integration services by store for the three listed directions, with no other
        /// filter than the key string. Each row gives the company ID, store code, origin code,
        /// company name and the highest last-event status in the group, or 0 when every status is
        /// null.
        /// </summary>
        public List<Dictionary<string, object>> GetAllLoja(string chaves)
        {
            var direcoes = new List<ServicoIntegracaoDirecao> { ServicoIntegracaoDirecao.Core_para_POS, ServicoIntegracaoDirecao.POS_para_Core, ServicoIntegracaoDirecao.ArquivoParaLoja };

            var sql = QueryAll(chaves, null, direcoes);
            // Left joins keep services whose origin code matches no company. Their store code and
            // name then show 'Manager'. Because AND binds tighter than OR, rows pass when both
            // flags equal 1, or when both are null. Ordering is by the fourth column (name)
            // descending, then by the second (store code).
            sql = string.Format(@"
                     select 
                    [ID] = b.[ID], 
                    [CodigoFilial] = isnull(bb.StoreCode, 'Manager'), 
                    [Codigo] = a.[Origem.Codigo], 
                    [Nome] = isnull(b.[Nome], 'Manager'),
                    [Status] = coalesce(max(a.[UltimoEvento.Status]), 0)
                    from ({0}) a 
                        left join [CEmpresa] b on a.[Origem.Codigo] = b.[Codigo]
						left join BusinessUnit (nolock) bb on bb.ID =  b.ID 
                      where IndicaFilial = 1 and [Filial.IndicaLoja] = 1 or (IndicaFilial is null and [Filial.IndicaLoja] is null)
                    group by b.[ID], bb.StoreCode,a.[Origem.Codigo], b.[Nome]
                    order by 4 desc, 2", sql);
            var result = Command.ExecuteReader(sql);

            return result;
        }
    }
}
