using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class CanalVenda : Entity
    {
        /// <summary>
        /// Each channel flag is independent and nullable, so one row may enable several channels or
        /// leave some unset.
        /// </summary>
        public bool? AFV { get; set; }
        public bool? B2B { get; set; }
        public bool? Catalogo { get; set; }
        public bool? Franquia { get; set; }
        public bool? Loja { get; set; }
        public bool? LojaVirtual { get; set; }
    }
}
