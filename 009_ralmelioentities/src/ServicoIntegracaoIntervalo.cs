using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ServicoIntegracaoIntervalo : Entity
    {
        /// <summary>
        /// Both are nullable ints, and the type places no bound on either value.
        /// </summary>
        public int? Hora { get; set; }
        public int? Minuto { get; set; }
    }
}
