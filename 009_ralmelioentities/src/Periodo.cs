using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Periodo : Entity
    {
        /// <summary>
        /// Both ends are nullable, and nothing here enforces Inicio before Termino.
        /// </summary>
        public DateTime? Inicio { get; set; }
        public DateTime? Termino { get; set; }
    }
}
