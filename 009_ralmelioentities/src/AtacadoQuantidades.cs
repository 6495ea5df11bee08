using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class AtacadoQuantidades : Entity
    {
        /// <summary>
        /// Quantities are double, so fractional amounts are allowed, and null is not zero.
        /// </summary>
        public double? Cancelada { get; set; }
        public double? Entregar { get; set; }
        public double? Entregue { get; set; }
        public double? Total { get; set; }
    }
}
