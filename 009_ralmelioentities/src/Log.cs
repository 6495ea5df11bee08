using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Log : Entity
    {
        public Cliente Cliente { get; set; }
        public DateTime? CriadoEm { get; set; }
        public Usuario CriadoPor { get; set; }
        /// <summary>
        /// Payload stored as a plain string; no format is enforced here.
        /// </summary>
        public string Dado { get; set; }
        public string Evento { get; set; }
    }
}
