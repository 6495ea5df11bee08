using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class PosicaoEntrada : Entity
    {
        public ItemEntrada Item { get; set; }
        /// <summary>
        /// Quantity for one SKU within one ItemEntrada, as a nullable double.
        /// </summary>
        public double? Quantidade { get; set; }
        public SKU SKU { get; set; }
    }
}
