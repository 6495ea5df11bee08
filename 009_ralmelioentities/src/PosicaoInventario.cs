using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class PosicaoInventario : Entity
    {
        /// <summary>
        /// CodigoBarra is stored beside the SKU reference, so the two can disagree.
        /// </summary>
        public string CodigoBarra { get; set; }
        public DateTime? CriadoEm { get; set; }
        public ItemInventario ItemInventario { get; set; }
        public DateTime? ModificadoEm { get; set; }
        public double? Quantidade { get; set; }
        public SKU SKU { get; set; }
    }
}
