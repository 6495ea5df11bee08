using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class TabelaPrecoPromocao : Entity
    {
        /// <summary>
        /// LimiteDesconto is non-nullable and reads zero when unset, while PercentualDesconto may
        /// be null.
        /// </summary>
        public double LimiteDesconto { get; set; }
        public double? PercentualDesconto { get; set; }
        public Periodo Periodo { get; set; }
    }
}
