using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class EventoServicoAssincrono : Entity
    {
        public DateTime? CriadoEm { get; set; }
        public string Excecao { get; set; }
        /// <summary>
        /// Nothing here checks InicioEm against TerminoEm.
        /// </summary>
        public DateTime? InicioEm { get; set; }
        public string Mensagem { get; set; }
        /// <summary>
        /// Counts are int?, so null (unset) is distinct from 0.
        /// </summary>
        public int? RegistrosNaoProcessados { get; set; }
        public int? RegistrosProcessados { get; set; }
        public ServicoAssincrono ServicoAssincrono { get; set; }
        public EventoServicoAssincronoStatus? Status { get; set; }
        public DateTime? TerminoEm { get; set; }
    }
}
