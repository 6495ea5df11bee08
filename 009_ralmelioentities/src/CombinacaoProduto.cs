using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class CombinacaoProduto : Entity
    {
        /// <summary>
        /// Pairs two Produto references; no uniqueness or ordering is enforced here.
        /// </summary>
        public Produto Combinado { get; set; }
        public Produto Produto { get; set; }
    }
}
