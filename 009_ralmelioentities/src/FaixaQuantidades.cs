using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class FaixaQuantidades : Entity
    {
        /// <summary>
        /// double? bounds, unlike decimal? in FaixaPercentuais; order is unchecked.
        /// </summary>
        public double? Ate { get; set; }
        public double? De { get; set; }
    }
}
