using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class PagamentoVendaVarejo : Entity
    {
        public CartaoPagamento Cartao { get; set; }
        public ChequePagamento Cheque { get; set; }
        public bool? Confirmado { get; set; }
        /// <summary>
        /// Nullable flag, so null differs from false.
        /// </summary>
        public bool? IndicaFinanceiroGerado { get; set; }
        public string Parcela { get; set; }
        public TipoPagamento? Tipo { get; set; }
        public TituloPagamento Titulo { get; set; }
        public decimal? Valor { get; set; }
        /// <summary>
        /// ValorCancelado is non-nullable and reads zero when unset, while Valor is nullable.
        /// </summary>
        public decimal ValorCancelado { get; set; }
        public DateTime? Vencimento { get; set; }
        public VendaVarejo VendaVarejo { get; set; }
    }
}
