using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class MidiaProdutoExibir : Entity
    {
        /// <summary>
        /// Each channel flag is nullable, so unset is distinct from hidden.
        /// </summary>
        public bool? AFV { get; set; }
        public bool? B2B { get; set; }
        public bool? B2C { get; set; }
        public bool? Catalogo { get; set; }
        public bool? Franquia { get; set; }
        public bool? Loja { get; set; }
    }
}
