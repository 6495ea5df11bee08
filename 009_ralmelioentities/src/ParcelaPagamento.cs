using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ParcelaPagamento : Entity
    {
        public BandeiraCartao BandeiraCartao { get; set; }
        public string Codigo { get; set; }
        public CondicaoPagamento CondicaoPagamento { get; set; }
        /// <summary>
        /// Percentual is a double and PrazoEmDias an int, and both are nullable.
        /// </summary>
        public double? Percentual { get; set; }
        public int? PrazoEmDias { get; set; }
        public TipoPagamento? Tipo { get; set; }
    }
}
