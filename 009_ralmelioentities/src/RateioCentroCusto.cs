using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class RateioCentroCusto : Base
    {
        /// <summary>
        /// Itens may be null, which differs from an empty list.
        /// </summary>
        public List<ItemRateioCentroCusto> Itens { get; set; }
    }
}
