using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class CartaoPagamento : Entity
    {
        public string Autorizacao { get; set; }
        public BandeiraCartao BandeiraCartao { get; set; }
        public string Numero { get; set; }
        /// <summary>
        /// NumeroParcelas is nullable, so null differs from a single installment.
        /// </summary>
        public int? NumeroParcelas { get; set; }
    }
}
