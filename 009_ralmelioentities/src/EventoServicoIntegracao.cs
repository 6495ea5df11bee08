using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class EventoServicoIntegracao : Entity
    {
        /// <summary>
        /// Timestamps are nullable and unchecked against each other.
        /// </summary>
        public DateTime? CriadoEm { get; set; }
        public string Excecao { get; set; }
        public DateTime? InicioEm { get; set; }
        public string Mensagem { get; set; }
        /// <summary>
        /// Three nullable counts; nothing here checks they sum to a total.
        /// </summary>
        public int? RegistrosNaoProcessados { get; set; }
        public int? RegistrosPendentes { get; set; }
        public int? RegistrosProcessados { get; set; }
        public ServicoIntegracao ServicoIntegracao { get; set; }
        public EventoServicoIntegracaoStatus? Status { get; set; }
        public DateTime? TerminoEm { get; set; }
    }
}
