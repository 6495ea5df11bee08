using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Look : Base
    {
        public Lookbook Lookbook { get; set; }
        /// <summary>
        /// Products are listed here directly, while LookProduto also pairs a Look with a Produto;
        /// nothing here keeps the two in step.
        /// </summary>
        public List<Produto> Produtos { get; set; }
    }
}
