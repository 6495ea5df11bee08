using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class AtacadoValores : Entity
    {
        /// <summary>
        /// Money uses decimal, unlike the double quantities in AtacadoQuantidades. Every value is
        /// nullable, so null is not zero.
        /// </summary>
        public decimal? Acrescimo { get; set; }
        public decimal? Cancelado { get; set; }
        public decimal? Desconto { get; set; }
        public decimal? Entregar { get; set; }
        public decimal? Entregue { get; set; }
        public decimal? Subtotal { get; set; }
        public decimal? Total { get; set; }
    }
}
