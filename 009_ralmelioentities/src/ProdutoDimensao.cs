using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ProdutoDimensao : Entity
    {
        /// <summary>
        /// Non-nullable floats, so unset dimensions read as zero.
        /// </summary>
        public float Altura { get; set; }
        public float Comprimento { get; set; }
        public float Largura { get; set; }
    }
}
