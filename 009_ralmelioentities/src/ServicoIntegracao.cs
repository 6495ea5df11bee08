using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ServicoIntegracao : Entity
    {
        public bool? Ativo { get; set; }
        /// <summary>
        /// BatchID and JobID are nullable Guids, so null is distinct from any assigned id.
        /// </summary>
        public Guid? BatchID { get; set; }
        public string Codigo { get; set; }
        public DateTime? CriadoEm { get; set; }
        public string Descricao { get; set; }
        public ServicoIntegracaoDirecao? Direcao { get; set; }
        public EndPoint EndPointDestino { get; set; }
        public EndPoint EndPointOrigem { get; set; }
        public ServicoIntegracaoExecucao Execucao { get; set; }
        public Guid? JobID { get; set; }
        public string Nome { get; set; }
        /// <summary>
        /// Typed as the shared base class, so a ServicoIntegracaoOrigem instance also fits here.
        /// </summary>
        public ServicoIntegracaoOrigemDestino Origem { get; set; }
        public EventoServicoIntegracao UltimoEvento { get; set; }
    }
}
