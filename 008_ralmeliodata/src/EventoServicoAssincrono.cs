using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    /// <summary>
    /// Classe para manutenção de EventoServicoAssincrono
    /// </summary>
    public class EventoServicoAssincrono : Base<entities.EventoServicoAssincrono>
    {
        /// <summary>
        /// Construtor da classe
        /// </summary>
        /// <param name="commandBuilder">Classe a ser utilizada para construção dos comando de alteração</param>
        /// <param name="syncTaskProvider">Classe que permite através de uma conexão, utilizar transação concomitante</param>
        public EventoServicoAssincrono(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("AsyncServiceEvent", commandBuilder, syncTaskProvider)
        {
        }

        /// <summary>
        /// Construtor da classe
        /// </summary>
        public EventoServicoAssincrono() : base("AsyncServiceEvent")
        {
        }

        /// <summary>
        /// Método sobrescrito que possui a query para a entidade em questão
        /// </summary>
        /// <returns>Query</returns>
        protected override string GetQuery()
        {
            // Reads from the [CEventoServicoAssincrono] view, while BuildSaveCommand writes to the
            // AsyncServiceEvent table. The row keys that ConvertData reads, such as
            // "ServicoAssincrono.ID", must match the view's column aliases, not the table's column
            // names.
            return @"select a.* 
                    from [CEventoServicoAssincrono] a
                ";
        }

        /// <summary>
        /// Conversão do formato Query para a entidade EventoServicoAssincrono
        /// </summary>
        /// <param name="data">Dados contendo o retorno do query</param>
        /// <returns>Lista de entidades</returns>
        protected override List<entities.EventoServicoAssincrono> ConvertData(List<Dictionary<string, object>> data)
        {
            // A missing key throws KeyNotFoundException from the dictionary indexer. Status falls
            // back to Normal and InicioEm falls back to DateTime.Now, so a stored value that can't
            // be read becomes "now" at read time.
            var retorno = data.Select(item => new entities.EventoServicoAssincrono
            {
                ID = item["ID"].ToGuid(),
                ServicoAssincrono = new entities.ServicoAssincrono
                {
                    ID = item["ServicoAssincrono.ID"].ToGuid(),
                    Codigo = item["ServicoAssincrono.Codigo"].ToString(),
                    Nome = item["ServicoAssincrono.Nome"].ToString()
                },
                CriadoEm = item["CriadoEm"].ToDateTime(),
                Excecao = item["Excecao"].ToString(),
                Mensagem = item["Mensagem"].ToString(),
                Status = item["Status"].ToEnum(EventoServicoAssincronoStatus.Normal),
                InicioEm = item["InicioEm"].ToDateTime(DateTime.Now),
                TerminoEm = item["TerminoEm"].ToDateTimeNullable(),
                RegistrosProcessados = item["RegistrosProcessados"].ToInt32(),
                RegistrosNaoProcessados = item["RegistrosNaoProcessados"].ToInt32()
            });

            // ToList runs the projection here, so conversion errors are raised inside ConvertData
            // rather than later by the caller.
            return retorno.ToList();
        }
        
        /// <summary>
        /// Query para ser utilizada em metodo Get, GetAll, Count
        /// </summary>
        /// <param name="servicoAssincronoID">ID do serviço assíncrono</param>
        /// <returns>Query</returns>
        public string QueryAll(Guid servicoAssincronoID)
        {
            var query = Query;
            // Every condition starts with " and ". Substring(5) removes the first one, so " and
            // [ServicoAssincrono.ID] = 'x'" becomes "[ServicoAssincrono.ID] = 'x'". Wrapping the
            // query as a subquery lets the dotted alias be used in the where clause.
            var where = string.Empty;

            //Chaves
            where += string.Format(" and [ServicoAssincrono.ID] = '{0}'", servicoAssincronoID);

            //Apenas se achou algum where
            if (!string.IsNullOrWhiteSpace(where))
                query = string.Format("select * from ({0}) as sw where {1}", query, where.Substring(5));

            return query;
        }
        
        /// <summary>
        /// Retorna EventoServicoAssincrono conforme o filtro selecionado
        /// </summary>
        /// <param name="servicoAssincronoID">ID do serviço assíncrono</param>
        /// <param name="sortExpression">Define a expressão de order</param>
        /// <param name="skip">Quantidades de registros a pular</param>
        /// <param name="take">Quantidade de registros a retornar, utilizar -1 para carregar todos</param>
        /// <returns>Lista de entidades</returns>
        public List<entities.EventoServicoAssincrono> GetAll(Guid servicoAssincronoID, string sortExpression, int skip, int take)
        {
            var query = QueryAll(servicoAssincronoID);
            // An empty sortExpression becomes "CriadoEm desc", which puts the newest events first.
            // A take of -1 loads every row.
            var result = Command.ExecuteReader(query, sortExpression.ToDefault("CriadoEm desc"), skip, take);
            var retorno = ConvertData(result);

            return retorno;
        }

        /// <summary>
        /// Monta o comando para ser utilizado em metodo Save
        /// </summary>
        /// <param name="entity">Entidade</param>
        public override void BuildSaveCommand(entities.EventoServicoAssincrono entity)
        {
            // The base call runs before ChangeKind is read for the table fragment.
            base.BuildSaveCommand(entity);

            var tableFragment = CommandBuilder.AddTableFragment(TableName, ChangeKind);

            tableFragment.DataQuery.AddColumnItem("ID", entity.ID, true);
            tableFragment.DataQuery.AddColumnItem("Message", entity.Mensagem);
            // Status is stored as the enum's integer. Renumbering the enum changes how existing
            // rows are read.
            tableFragment.DataQuery.AddColumnItem("StatusCode", (int)entity.Status);
            tableFragment.DataQuery.AddColumnItem("CreatedOn", entity.CriadoEm);
            // With no ServicoAssincrono, null is written to AsyncServiceID.
            tableFragment.DataQuery.AddColumnItem("AsyncServiceID", entity.ServicoAssincrono?.ID);
            tableFragment.DataQuery.AddColumnItem("Exception", entity.Excecao);
            tableFragment.DataQuery.AddColumnItem("ProcessedRecords", entity.RegistrosProcessados);
            tableFragment.DataQuery.AddColumnItem("UnprocessedRecords", entity.RegistrosNaoProcessados);
            tableFragment.DataQuery.AddColumnItem("Startedon", entity.InicioEm);
            tableFragment.DataQuery.AddColumnItem("FinishedOn", entity.TerminoEm);
            tableFragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
    }
}
