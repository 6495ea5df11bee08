using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Tag : Entity
    {
        /// <summary>
        /// Base here is an ObjetoGenerico property, not the Base class that other entities derive
        /// from.
        /// </summary>
        public ObjetoGenerico Base { get; set; }
        public DateTime? CriadoEm { get; set; }
        public Usuario CriadoPor { get; set; }
        public bool? IndicaAutomatico { get; set; }
        public bool? IndicaVisivel { get; set; }
        public string Nome { get; set; }
    }
}
