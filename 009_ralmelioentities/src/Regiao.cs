using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Regiao : Entity
    {
        /// <summary>
        /// Holds only a name, and Nome may be null.
        /// </summary>
        public string Nome { get; set; }
    }
}
