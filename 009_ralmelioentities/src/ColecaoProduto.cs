using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ColecaoProduto : Entity
    {
        /// <summary>
        /// Links one Colecao to one Produto; nothing here prevents duplicate pairs.
        /// </summary>
        public Colecao Colecao { get; set; }
        public Produto Produto { get; set; }
    }
}
