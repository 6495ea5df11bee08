using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class PosicaoAjusteInventario : Entity
    {
        public DateTime? CriadoEm { get; set; }
        /// <summary>
        /// CriadoPor is a Guid here, not a Usuario reference as in Parametro.
        /// </summary>
        public Guid CriadoPor { get; set; }
        public ItemAjusteInventario ItemAjusteInventario { get; set; }
        public InventarioQuantidades Quantidades { get; set; }
        public SKU SKU { get; set; }
    }
}
