using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class PosicaoRomaneio : Entity
    {
        public DateTime? CriadoEm { get; set; }
        public ItemRomaneio Item { get; set; }
        public DateTime? ModificadoEm { get; set; }
        /// <summary>
        /// Quantidade is a nullable double for this SKU within the item.
        /// </summary>
        public double? Quantidade { get; set; }
        public SKU SKU { get; set; }
    }
}
