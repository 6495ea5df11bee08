using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class CentroCusto : Base
    {
        /// <summary>
        /// Single Servico reference; null until a service is linked.
        /// </summary>
        public Servico Servico { get; set; }
    }
}
