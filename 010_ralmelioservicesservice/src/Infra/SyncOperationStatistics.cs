using System;
using System.Collections.Generic;

namespace ralmelio.services.service.Infra
{
    /// <summary>
    /// Outcome of one Synchronize run: raw save results plus per-item success and error lists. The
    /// lists start empty and are never null.
    /// </summary>
    public class SyncOperationStatistics
    {
        /// <summary>
        /// Obtém a data e hora de início da operação de sincronização.
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Obtém a data e hora de término da operação de sincronização.
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// Lista de Itens
        /// </summary>
        public SaveResult Items { get; set; }
        /// <summary>
        /// Controle de contagem
        /// </summary>
        public Int32 Cont { get; set; }
        /// <summary>
        /// Itens com sucesso
        /// </summary>
        public List<StatusItems> SucessItems { get; set; } = new List<StatusItems>();

        /// <summary>
        /// Itens com Erro
        /// </summary>
        public List<StatusItems> ErrorItems { get; set; } = new List<StatusItems>();
    }
}
