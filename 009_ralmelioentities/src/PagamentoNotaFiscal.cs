using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class PagamentoNotaFiscal : Entity
    {
        public CartaoPagamento Cartao { get; set; }
        public string Parcela { get; set; }
        /// <summary>
        /// TEFID is a non-nullable Guid, so it always holds some value.
        /// </summary>
        public Guid TEFID { get; set; }
        public TipoPagamento? Tipo { get; set; }
        public decimal? Valor { get; set; }
    }
}
