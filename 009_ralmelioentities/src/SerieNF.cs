using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class SerieNF : Base
    {
        /// <summary>
        /// Non-nullable enum, so an unset Especie reads as the enum's zero value.
        /// </summary>
        public EspecieSerie Especie { get; set; }
    }
}
