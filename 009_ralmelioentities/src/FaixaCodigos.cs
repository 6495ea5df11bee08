using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class FaixaCodigos : Entity
    {
        /// <summary>
        /// String bounds: in text order "10" sorts before "9".
        /// </summary>
        public string Ate { get; set; }
        public string De { get; set; }
    }
}
