using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Unidade : Base
    {
        /// <summary>
        /// CodigoSEFAZ is a string, so leading zeros are kept.
        /// </summary>
        public string CodigoSEFAZ { get; set; }
    }
}
