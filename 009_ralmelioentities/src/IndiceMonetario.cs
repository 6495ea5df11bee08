using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class IndiceMonetario : Base
    {
        public Guid Credentials { get; set; }
        /// <summary>
        /// No initializer, so this list is null until assigned.
        /// </summary>
        public List<ValorIndiceMonetario> Valores { get; set; }
    }
}
