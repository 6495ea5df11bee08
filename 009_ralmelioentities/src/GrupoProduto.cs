using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class GrupoProduto : Entity
    {
        /// <summary>
        /// Pairs one Grupo with one Produto; either reference may be null when unset.
        /// </summary>
        public Grupo Grupo { get; set; }
        public Produto Produto { get; set; }
    }
}
