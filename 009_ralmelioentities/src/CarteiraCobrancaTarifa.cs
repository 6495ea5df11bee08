using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class CarteiraCobrancaTarifa : Entity
    {
        /// <summary>
        /// Fees are nullable decimals, so null is not the same as a zero fee.
        /// </summary>
        public decimal? Baixa { get; set; }
        public decimal? Entrada { get; set; }
        public decimal? Liquidacao { get; set; }
    }
}
