using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Posicao : Entity
    {
        /// <summary>
        /// Ativa is nullable, so null is neither active nor inactive.
        /// </summary>
        public bool? Ativa { get; set; }
        public string Codigo { get; set; }
        public Grade Grade { get; set; }
        public string Nome { get; set; }
    }
}
