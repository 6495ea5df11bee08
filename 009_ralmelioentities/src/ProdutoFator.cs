using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ProdutoFator : Entity
    {
        /// <summary>
        /// Each factor is a nullable int, so null differs from zero.
        /// </summary>
        public int? Fashion { get; set; }
        public int? Preco { get; set; }
        public int? Qualidade { get; set; }
    }
}
