using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class LookProduto : Entity
    {
        /// <summary>
        /// Pairs one Look with one Produto; either reference may be null.
        /// </summary>
        public Look Look { get; set; }
        public Produto Produto { get; set; }
    }
}
