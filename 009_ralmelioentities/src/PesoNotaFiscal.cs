using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class PesoNotaFiscal : Entity
    {
        /// <summary>
        /// Nullable doubles, unlike ProdutoPeso, which uses non-nullable floats.
        /// </summary>
        public double? Bruto { get; set; }
        public double? Liquido { get; set; }
    }
}
