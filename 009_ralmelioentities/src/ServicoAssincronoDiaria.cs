using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ServicoAssincronoDiaria : Entity
    {
        /// <summary>
        /// Stored as a single string rather than as a collection.
        /// </summary>
        public string Horarios { get; set; }
    }
}
