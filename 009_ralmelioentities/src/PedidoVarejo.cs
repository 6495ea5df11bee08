using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class PedidoVarejo : Base
    {
        public string CPF { get; set; }
        public Cliente Cliente { get; set; }
        public string CodigoTracking { get; set; }
        public CondicaoPagamento CondicaoPagamento { get; set; }
        public DateTime? Emissao { get; set; }
        public Endereco EnderecoCobranca { get; set; }
        public Endereco EnderecoEntrega { get; set; }
        public Filial Filial { get; set; }
        public Vendedor Gerente { get; set; }
        /// <summary>
        /// IndicaNumeracaoAutomatica is a plain bool, so it is false unless set.
        /// </summary>
        public bool IndicaNumeracaoAutomatica { get; set; }
        public DateTime? InicioEm { get; set; }
        public List<ItemPedidoVarejo> Itens { get; set; }
        public string MensagemCartaoPresente { get; set; }
        public OperacaoVenda OperacaoVenda { get; set; }
        public Vendedor OperadorCaixa { get; set; }
        public List<PagamentoPedidoVarejo> Pagamentos { get; set; }
        /// <summary>
        /// PercentualDesconto is a float, unlike the decimal value fields.
        /// </summary>
        public float? PercentualDesconto { get; set; }
        /// <summary>
        /// PeriodoFechamento is a string, not a date.
        /// </summary>
        public string PeriodoFechamento { get; set; }
        public double? QuantidadeCancelada { get; set; }
        public double? QuantidadeTroca { get; set; }
        public double? QuantidadeVenda { get; set; }
        public PedidoVarejoStatus? Status { get; set; }
        public TabelaPreco TabelaPreco { get; set; }
        public Terminal Terminal { get; set; }
        public DateTime? TerminoEm { get; set; }
        public PedidoVarejoTipo? Tipo { get; set; }
        public Transportadora Transportadora { get; set; }
        public decimal? ValorAcrescimo { get; set; }
        public decimal? ValorDesconto { get; set; }
        /// <summary>
        /// ValorDescontoCondicaoPagamento, ValorFrete, ValorPago and ValorTroca are non-nullable
        /// and read zero when unset, while the other values are nullable.
        /// </summary>
        public decimal ValorDescontoCondicaoPagamento { get; set; }
        public decimal ValorFrete { get; set; }
        public decimal ValorPago { get; set; }
        public decimal? ValorResgatado { get; set; }
        public decimal? ValorSubtotal { get; set; }
        public decimal? ValorTotal { get; set; }
        public decimal ValorTroca { get; set; }
        /// <summary>
        /// Reference to a VendaVarejo, which is null when none is linked.
        /// </summary>
        public VendaVarejo VendaVarejo { get; set; }
        public Vendedor Vendedor { get; set; }
    }
}
