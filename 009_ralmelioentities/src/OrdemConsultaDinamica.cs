using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class OrdemConsultaDinamica : Entity
    {
        public ConsultaDinamica ConsultaDinamica { get; set; }
        public string Expressao { get; set; }
        /// <summary>
        /// Sequencia is nullable, so ordering by it must decide where null entries go.
        /// </summary>
        public int? Sequencia { get; set; }
    }
}
