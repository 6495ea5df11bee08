using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class SKU : Entity
    {
        /// <summary>
        /// Pairs a Produto with a Variante and a Posicao.
        /// </summary>
        public Posicao Posicao { get; set; }
        public Produto Produto { get; set; }
        public Variante Variante { get; set; }
    }
}
