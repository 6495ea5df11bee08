using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class OperacaoVenda : Base
    {
        public OperacaoVendaAtacado Atacado { get; set; }
        public List<CondicaoPagamentoOperacao> CondicoesPagamento { get; set; }
        public OperacaoVendaDesconto Desconto { get; set; }
        public List<FilialOperacao> Filiais { get; set; }
        /// <summary>
        /// InicioEm and TerminoEm are both nullable, so code reading the window must handle either
        /// end missing.
        /// </summary>
        public DateTime? InicioEm { get; set; }
        public OperacaoVendaPermissao Permitir { get; set; }
        public TabelaPreco TabelaPreco { get; set; }
        public DateTime? TerminoEm { get; set; }
        public List<TipoClienteOperacao> TiposCliente { get; set; }
    }
}
