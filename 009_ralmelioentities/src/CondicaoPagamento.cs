using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class CondicaoPagamento : Base
    {
        public bool? IndicaPreVenda { get; set; }
        /// <summary>
        /// Nothing here checks that InicioEm precedes TerminoEm; both may be null.
        /// </summary>
        public DateTime? InicioEm { get; set; }
        public Mercado? Mercado { get; set; }
        public List<ParcelaPagamento> Parcelas { get; set; }
        public double? PercentualDesconto { get; set; }
        public DateTime? TerminoEm { get; set; }
        public decimal? ValorMinimo { get; set; }
    }
}
