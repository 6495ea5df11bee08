using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ContatoComercial : Entity
    {
        public string Nome { get; set; }
        /// <summary>
        /// Single Telefone; null when no phone is recorded.
        /// </summary>
        public Telefone Telefone { get; set; }
    }
}
