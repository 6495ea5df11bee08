using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ProdutoPeso : Entity
    {
        /// <summary>
        /// Non-nullable floats, unlike the nullable doubles in PesoNotaFiscal.
        /// </summary>
        public float Bruto { get; set; }
        public float Liquido { get; set; }
    }
}
