using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ItemConsumo : Base
    {
        public ProdutoFisco Fisco { get; set; }
        /// <summary>
        /// Nullable; a consumption item may have no unit price.
        /// </summary>
        public decimal? PrecoUnitario { get; set; }
        public Unidade Unidade { get; set; }
    }
}
