using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Compartilhamento : Entity
    {
        public ObjetoGenerico Autorizado { get; set; }
        public ObjetoGenerico Base { get; set; }
        public DateTime? CriadoEm { get; set; }
        public Usuario CriadoPor { get; set; }
        /// <summary>
        /// Nullable: null means unset, distinct from an explicit false.
        /// </summary>
        public bool? IndicaLido { get; set; }
    }
}
