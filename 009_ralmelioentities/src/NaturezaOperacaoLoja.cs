using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class NaturezaOperacaoLoja : Entity
    {
        public string Codigo { get; set; }
        /// <summary>
        /// Nullable bool: null means unset, which is distinct from an explicit false.
        /// </summary>
        public bool? IndicaDentroEstado { get; set; }
    }
}
