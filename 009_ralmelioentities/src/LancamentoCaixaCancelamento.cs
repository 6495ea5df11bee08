using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class LancamentoCaixaCancelamento : Entity
    {
        public DateTime? Em { get; set; }
        public string Motivo { get; set; }
        /// <summary>
        /// Nullable, so a cancellation may be recorded without an amount.
        /// </summary>
        public decimal? Valor { get; set; }
    }
}
