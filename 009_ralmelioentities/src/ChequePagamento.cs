using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ChequePagamento : Entity
    {
        /// <summary>
        /// All fields are strings, so leading zeros in bank codes survive.
        /// </summary>
        public string Agencia { get; set; }
        public string Banco { get; set; }
        public string CMC7 { get; set; }
        public string ContaCorrente { get; set; }
        public string Numero { get; set; }
    }
}
