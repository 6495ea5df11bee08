using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class NotaFiscalIBPT : Entity
    {
        /// <summary>
        /// Valor is nullable, while the three component values default to zero.
        /// </summary>
        public decimal? Valor { get; set; }
        public decimal ValorEstadual { get; set; }
        public decimal ValorMunicipal { get; set; }
        public decimal ValorNacional { get; set; }
    }
}
