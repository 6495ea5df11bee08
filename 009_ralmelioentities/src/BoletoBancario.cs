using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class BoletoBancario : Entity
    {
        public CarteiraCobranca Carteira { get; set; }
        public string CodigoBancario { get; set; }
        /// <summary>
        /// CodigoBarras is a string, so leading zeros in the digits are kept.
        /// </summary>
        public string CodigoBarras { get; set; }
    }
}
