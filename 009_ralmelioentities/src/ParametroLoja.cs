using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ParametroLoja : Entity
    {
        public Filial Filial { get; set; }
        public Parametro Parametro { get; set; }
        /// <summary>
        /// Per-branch value for a Parametro, also typed object and needing a cast.
        /// </summary>
        public object Valor { get; set; }
    }
}
