using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Telefone : Entity
    {
        /// <summary>
        /// DDD and Numero are strings, so leading zeros are kept.
        /// </summary>
        public string DDD { get; set; }
        public string Numero { get; set; }
    }
}
