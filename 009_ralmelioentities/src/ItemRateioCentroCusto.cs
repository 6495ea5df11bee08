using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ItemRateioCentroCusto : Entity
    {
        public CentroCusto CentroCusto { get; set; }
        /// <summary>
        /// Nullable double; nothing here requires the rates of one split to reach any total.
        /// </summary>
        public double? PercentualRateio { get; set; }
        public RateioCentroCusto RateioCentroCusto { get; set; }
    }
}
