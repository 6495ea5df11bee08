using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ParcelamentoBandeiraCartao : Entity
    {
        public BandeiraCartao BandeiraCartao { get; set; }
        public int? NumeroParcelas { get; set; }
        /// <summary>
        /// PercentualTaxa is a float, unlike the decimal ValorMinimoParcela beside it.
        /// </summary>
        public float? PercentualTaxa { get; set; }
        public decimal? ValorMinimoParcela { get; set; }
    }
}
