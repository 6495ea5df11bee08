using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class TituloPagamento : Entity
    {
        /// <summary>
        /// Numero is a string, so it can hold leading zeros or non-digits.
        /// </summary>
        public string Numero { get; set; }
    }
}
