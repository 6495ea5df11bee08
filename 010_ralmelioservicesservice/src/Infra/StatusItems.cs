using System;
using System.Net.Http;
using ralmelio.entities;

namespace ralmelio.services.service.Infra
{
    /// <summary>
    /// Per-item outcome reported after synchronisation.
    /// </summary>
    public class StatusItems
    {
        /// <summary>
        /// Id
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// Code (Movimento, Produto, Pessoa)
        /// </summary>
        public String Code { get; set; }
        /// <summary>
        /// Status
        /// </summary>
        public StatusProcess StatusProcess { get; set; }
        /// <summary>
        /// Objeto em json
        /// </summary>
        public HttpResponseMessage ObjectJson { get; set; }
        /// <summary>
        /// Erro da operação
        /// </summary>
        public String ErroMsg { get; set; }
    }
}
