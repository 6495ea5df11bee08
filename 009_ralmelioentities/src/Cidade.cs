using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Cidade : Entity
    {
        /// <summary>
        /// Kept as a string so any leading zeros are preserved.
        /// </summary>
        public string CodigoIBGE { get; set; }
        public string Nome { get; set; }
    }
}
