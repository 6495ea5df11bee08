using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Transportadora : Entity
    {
        /// <summary>
        /// Ativa is nullable, so null is distinct from false.
        /// </summary>
        public bool? Ativa { get; set; }
        public Empresa Empresa { get; set; }
        public string URLTracking { get; set; }
    }
}
