using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Demanda : Base
    {
        /// <summary>
        /// Reference to Cor; null until a colour is assigned.
        /// </summary>
        public Cor Cor { get; set; }
    }
}
