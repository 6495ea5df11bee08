using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Contrato : Entity
    {
        /// <summary>
        /// Code kept as a string, so leading zeros are preserved.
        /// </summary>
        public string Codigo { get; set; }
        public string Nome { get; set; }
    }
}
