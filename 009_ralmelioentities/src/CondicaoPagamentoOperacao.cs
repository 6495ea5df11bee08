using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class CondicaoPagamentoOperacao : Entity
    {
        public CondicaoPagamento CondicaoPagamento { get; set; }
        public OperacaoVenda OperacaoVenda { get; set; }
        /// <summary>
        /// float?, narrower than the double? PercentualDesconto on CondicaoPagamento.
        /// </summary>
        public float? PercentualDesconto { get; set; }
    }
}
