using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ServicoIntegracaoDiaria : Entity
    {
        /// <summary>
        /// Stored as a single string rather than as a collection.
        /// </summary>
        public string Horarios { get; set; }
    }
}
