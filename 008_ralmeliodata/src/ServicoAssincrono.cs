using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    /// <summary>
    /// Classe para manutenção de ServicoAssincrono
    /// </summary>
    public class ServicoAssincrono : Base<entities.ServicoAssincrono>
    {
        /// <summary>
        /// Referência para EventoServicoAssincrono
        /// </summary>
        private readonly EventoServicoAssincrono _eventoServicoAssincrono;

        /// <summary>
        /// Construtor da classe
        /// </summary>
        /// <param name="commandBuilder">Classe a ser utilizada para construção dos comando de alteração</param>
        /// <param name="syncTaskProvider">Classe que permite através de uma conexão, utilizar transação concomitante</param>
        public ServicoAssincrono(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("AsyncService", commandBuilder, syncTaskProvider)
        {
            _eventoServicoAssincrono = new EventoServicoAssincrono(CommandBuilder, SyncTaskProvider);
        }

        /// <summary>
        /// Construtor da classe
        /// </summary>
        public ServicoAssincrono() : base("AsyncService")
        {
            _eventoServicoAssincrono = new EventoServicoAssincrono(CommandBuilder, SyncTaskProvider);
        }

        /// <summary>
        /// Método sobrescrito que possui a query para a entidade em questão
        /// </summary>
        /// <returns>Query</returns>
        protected override string GetQuery()
        {
            return @"select a.*
                    from [CServicoAssincrono] a
                ";
        }

        /// <summary>
        /// Conversão do formato Query para a entidade ServicoAssincrono
        /// </summary>
        /// <param name="data">Dados contendo o retorno do query</param>
        /// <returns>Lista de entidades</returns>
        protected override List<entities.ServicoAssincrono> ConvertData(List<Dictionary<string, object>> data)
        {
            var retorno = data.Select(item => new entities.ServicoAssincrono
            {
                ID = item["ID"].ToGuid(),
                Codigo = item["Codigo"]?.ToString(),
                Nome = item["Nome"]?.ToString(),
                Descricao = item["Descricao"]?.ToString(),
                NomeAssembly = item["NomeAssembly"].ToString(),
                CriadoEm = item["CriadoEm"]?.ToDateTimeNullable(),
                Ativo = item["Ativo"].ToBooleanNullable(),
                UltimoEvento = new entities.EventoServicoAssincrono
                {
                    Mensagem = item["UltimoEvento.Mensagem"]?.ToString() ?? "Nenhuma execução efetuada.",
                    ID = item["UltimoEvento.ID"].ToGuid(),
                    CriadoEm = item["UltimoEvento.CriadoEm"].ToDateTimeNullable(),
                    Status = item["UltimoEvento.Status"].ToEnum(EventoServicoAssincronoStatus.Normal)
                },
                Execucao = new ServicoAssincronoExecucao
                {
                    Frequencia = item["Execucao.Frequencia"].ToEnum(ServicoAssincronoFrequencia.Diario),
                    Intervalo = new ServicoAssincronoIntervalo
                    {
                        Hora = item["Execucao.Intervalo.Hora"].ToInt32(),
                        Minuto = item["Execucao.Intervalo.Minuto"].ToInt32(5)
                    },
                    Erro = new ServicoAssincronoErro
                    {
                        Intervalo = new ServicoAssincronoIntervalo
                        {
                            Hora = item["Execucao.Erro.Intervalo.Hora"].ToInt32(),
                            Minuto = item["Execucao.Erro.Intervalo.Minuto"].ToInt32(5)
                        }
                    },
                    Diaria = new ServicoAssincronoDiaria
                    {
                        Horarios = item["Execucao.Diaria.Horarios"]?.ToString()
                    }
                }
            });

            return retorno.ToList();
        }

        /// <summary>
        /// Query para ser utilizada em metodo Get, GetAll, Count
        /// </summary>
        /// <param name="chaves">Palavras para busca</param>
        /// <param name="filtro">Filtro</param>
        /// <returns>Query</returns>
        public string QueryAll(string chaves, entities.ServicoAssincrono filtro)
        {
            var query = Query;
            var where = string.Empty;

            //Chaves
            if (!string.IsNullOrWhiteSpace(chaves))
                where += string.Format(@" and (codigo + nome + coalesce(descricao, '') + (case [UltimoEvento.Status] when 0 then 'Normal' when 1 then 'Em Execução' when 2 then 'Aguardando próxima execução' when 3 then 'Crítico' else 'Normal' end ) ) like '{0}'", chaves.ToSqlSearchKey());

            //Filtro
            if (filtro != null)
            {
                if (!string.IsNullOrWhiteSpace(filtro.Codigo))
                    where += string.Format(" and [Codigo] like '{0}'", filtro.Codigo.ToSqlSearchKey());
                if (!string.IsNullOrWhiteSpace(filtro.Nome))
                    where += string.Format(" and [Nome] like '{0}'", filtro.Nome.ToSqlSearchKey());
                if (!string.IsNullOrWhiteSpace(filtro.Descricao))
                    where += string.Format(" and [Descricao] like '{0}'", filtro.Descricao.ToSqlSearchKey());
                if (filtro.Ativo.HasValue)
                    where += string.Format(" and Ativo = '{0}'", filtro.Ativo.Value);

                //Ultimo evento
                if (filtro.UltimoEvento != null)
                {
                    if (!string.IsNullOrWhiteSpace(filtro.UltimoEvento.Mensagem))
                        where += string.Format(" and [UltimoEvento.Mensagem] like '{0}'", filtro.UltimoEvento.Mensagem.ToSqlSearchKey());
                    if (filtro.UltimoEvento.Status.HasValue)
                        where += string.Format(" and [UltimoEvento.Status] = '{0}'", (int)filtro.UltimoEvento.Status.Value);
                }
            }

            //Apenas se achou algum where
            if (!string.IsNullOrWhiteSpace(where))
                query = string.Format("select * from ({0}) as sw where {1}", query, where.Substring(5));

            return query;
        }

        /// <summary>
        /// Retorna ServicoAssincrono conforme o filtro selecionado
        /// </summary>
        /// <param name="chaves">Palavras para busca</param>
        /// <param name="filtro">Filtro</param>
        /// <returns>Lista de entidades</returns>
        public List<entities.ServicoAssincrono> GetAll(string chaves, entities.ServicoAssincrono filtro)
        {
            var query = QueryAll(chaves, filtro);
            var result = Command.ExecuteReader(query);
            var retorno = ConvertData(result);

            return retorno;
        }

        /// <summary>
        /// Retorna ServicoAssincrono conforme o filtro selecionado
        /// </summary>
        /// <param name="chaves">Palavras para busca</param>
        /// <param name="filtro">Filtro</param>
        /// <param name="sortExpression">Define a expressão de order</param>
        /// <param name="skip">Quantidades de registros a pular</param>
        /// <param name="take">Quantidade de registros a retornar, utilizar -1 para carregar todos</param>
        /// <returns>Lista de entidades</returns>
        public List<entities.ServicoAssincrono> GetAll(string chaves, entities.ServicoAssincrono filtro, string sortExpression, int skip, int take)
        {
            var query = QueryAll(chaves, filtro);
            var result = Command.ExecuteReader(query, sortExpression.ToDefault("[Codigo], [Nome] "), skip, take);
            var retorno = ConvertData(result);

            return retorno;
        }

        /// <summary>
        /// Retorna a contagem dos ServicoAssincrono conforme o filtro selecionado
        /// </summary>
        /// <param name="chaves">Palavras para busca</param>
        /// <param name="filtro">Filtro</param>
        public int Count(string chaves, entities.ServicoAssincrono filtro)
        {
            var query = "select count(0) from (" + QueryAll(chaves, filtro) + ") sc";
            var total = Command.ExecuteScalar(query).ToInt32();

            return total;
        }

        /// <summary>
        /// Monta o comando para ser utilizado em metodo Save
        /// </summary>
        /// <param name="entity">Entidade</param>
        public override void BuildSaveCommand(entities.ServicoAssincrono entity)
        {
            base.BuildSaveCommand(entity);

            var tableFragment = CommandBuilder.AddTableFragment(TableName, ChangeKind);

            tableFragment.DataQuery.AddColumnItem("ID", entity.ID, true);
            tableFragment.DataQuery.AddColumnItem("Name", entity.Nome);
            tableFragment.DataQuery.AddColumnItem("Description", entity.Descricao);
            tableFragment.DataQuery.AddColumnItem("AssemblyName", entity.NomeAssembly);
            tableFragment.DataQuery.AddColumnItem("CreatedOn", entity.CriadoEm);
            tableFragment.DataQuery.AddColumnItem("Active", entity.Ativo);
            tableFragment.DataQuery.AddColumnItem("LastEventID", entity.UltimoEvento?.ID);
            tableFragment.DataQuery.AddColumnItem("Code", entity.Codigo);
            tableFragment.DataQuery.AddColumnItem("ExecutionFrequenceCode", (int?)entity.Execucao?.Frequencia);
            tableFragment.DataQuery.AddColumnItem("ExecutionDailyTimes", entity.Execucao?.Diaria?.Horarios);
            tableFragment.DataQuery.AddColumnItem("ExecutionErrorIntervalHour", entity.Execucao?.Erro?.Intervalo?.Hora);
            tableFragment.DataQuery.AddColumnItem("ExecutionErrorIntervalMinute", entity.Execucao?.Erro?.Intervalo?.Minuto);
            tableFragment.DataQuery.AddColumnItem("ExecutionIntervalHour", entity.Execucao?.Intervalo?.Hora);
            tableFragment.DataQuery.AddColumnItem("ExecutionIntervalMinute", entity.Execucao?.Intervalo?.Minuto);
            tableFragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }

        /// <summary>
        /// Atualiza o ultimo evento do servico assíncrono
        /// </summary>
        /// <param name="id">ID do serviço assíncrono</param>
        /// <param name="ultimoEventoID">ID do último evento</param>
        public void AttachUltimoEvento(Guid id, Guid ultimoEventoID)
        {
            var query = $"update [AsyncService] set [LastEventID] = '{ultimoEventoID}' where [id] = '{id}'";
            Command.ExecuteNonQuery(query);
        }

        /// <summary>
        /// Retorna os agrupamentos de todos os ServicoAssincrono conforme o filtro selecionado
        /// </summary>
        /// <param name="chaves">Palavras para busca</param>
        /// <param name="filtro">Filtro</param>
        /// <param name="expressoes">Expressões</param>
        /// <param name="agrupamentos">Agrupamentos</param>
        public List<Dictionary<string, object>> GroupAll(string chaves, entities.ServicoAssincrono filtro, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            var query = QueryAll(chaves, filtro);
            var result = GroupAll(query, expressoes, agrupamentos, ordem, null);

            return result;
        }

        /// <summary>
        /// Retorna o evento do serviço assíncrono
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns>evento do serviço assíncrono</returns>
        public entities.EventoServicoAssincrono GetEvento(Guid id)
        {
            var item = _eventoServicoAssincrono.Get(id);
            return item;
        }

        /// <summary>
        /// Retorna os eventos do serviço assíncrono conforme o filtro selecionado
        /// </summary>
        /// <param name="servicoAssincronoID">ID</param>
        /// <param name="sortExpression">Define a expressão de order</param>
        /// <param name="skip">Quantidades de registros a pular</param>
        /// <param name="take">Quantidade de registros a retornar, utilizar -1 para carregar todos</param>
        /// <returns>Lista de eventos do serviço assíncrono</returns>
        public List<entities.EventoServicoAssincrono> GetAllEvento(Guid servicoAssincronoID, string sortExpression, int skip, int take)
        {
            var lista = _eventoServicoAssincrono.GetAll(servicoAssincronoID, sortExpression, skip, take);
            return lista;
        }

        /// <summary>
        /// Salva o evento do serviço assíncrono
        /// </summary>
        /// <param name="item">Evento</param>
        /// <returns>Retorno</returns>
        public entities.EventoServicoAssincrono SaveEvento(entities.EventoServicoAssincrono item)
        {
            return _eventoServicoAssincrono.Save(item);
        }

        /// <summary>
        ///  Excluir o evento do serviço assíncrono
        /// </summary>
        /// <param name="id">ID</param>
        public void DeleteEvento(Guid id)
        {
            _eventoServicoAssincrono.Delete(id);
        }
    }
}
