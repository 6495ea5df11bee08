using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class FaixaPercentuais : Entity
    {
        /// <summary>
        /// decimal? bounds; either may be null and order is unchecked.
        /// </summary>
        public decimal? Ate { get; set; }
        public decimal? De { get; set; }
    }
}
