using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ValorIndiceMonetario : Entity
    {
        public DateTime? Data { get; set; }
        public IndiceMonetario IndiceMonetario { get; set; }
        /// <summary>
        /// Valor is a float, so it holds about seven significant digits.
        /// </summary>
        public float? Valor { get; set; }
    }
}
