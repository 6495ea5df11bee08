using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class EspecieSerie : Base
    {
        /// <summary>
        /// String, so leading zeros in the model number survive.
        /// </summary>
        public string NumeroModeloFiscal { get; set; }
    }
}
