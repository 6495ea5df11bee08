using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Competencia : Entity
    {
        public string Codigo { get; set; }
        /// <summary>
        /// Nothing here checks that Inicio precedes Termino; either may be null.
        /// </summary>
        public DateTime? Inicio { get; set; }
        public string Nome { get; set; }
        public DateTime? Termino { get; set; }
    }
}
