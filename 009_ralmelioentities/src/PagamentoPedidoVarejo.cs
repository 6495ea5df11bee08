using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class PagamentoPedidoVarejo : Entity
    {
        public CartaoPagamento Cartao { get; set; }
        public ChequePagamento Cheque { get; set; }
        /// <summary>
        /// Confirmado is nullable, so an unconfirmed payment may hold either null or false.
        /// </summary>
        public bool? Confirmado { get; set; }
        public string Parcela { get; set; }
        /// <summary>
        /// Back reference to the owning order.
        /// </summary>
        public PedidoVarejo PedidoVarejo { get; set; }
        public TipoPagamento? Tipo { get; set; }
        public TituloPagamento Titulo { get; set; }
        public decimal? Valor { get; set; }
        public DateTime? Vencimento { get; set; }
    }
}
