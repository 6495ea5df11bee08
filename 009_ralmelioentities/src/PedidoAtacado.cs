using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class PedidoAtacado : Base
    {
        public Cliente Cliente { get; set; }
        public string CodigoExterno { get; set; }
        public string CodigoOrdemCompra { get; set; }
        public Colecao Colecao { get; set; }
        public CondicaoPagamento CondicaoPagamento { get; set; }
        public PedidoAtacadoDesconto Desconto { get; set; }
        public Periodo Emissao { get; set; }
        public PeriodoEntrega Entrega { get; set; }
        public Filial Filial { get; set; }
        public TipoFrete? Frete { get; set; }
        public Vendedor Gerente { get; set; }
        public NaturezaOperacao NaturezaOperacao { get; set; }
        public string Notas { get; set; }
        /// <summary>
        /// NumeroItens is a plain int count, and this type has no item list to check it against.
        /// </summary>
        public int NumeroItens { get; set; }
        public OperacaoVenda OperacaoVenda { get; set; }
        /// <summary>
        /// PedidoMaster points to another PedidoAtacado, so following it repeatedly can cycle if
        /// the data links back.
        /// </summary>
        public PedidoAtacado PedidoMaster { get; set; }
        public double? PercentualComissao { get; set; }
        /// <summary>
        /// PercentualComissaoAssistente is non-nullable, unlike the other two commission
        /// percentages.
        /// </summary>
        public double PercentualComissaoAssistente { get; set; }
        public double? PercentualComissaoGerente { get; set; }
        public AtacadoQuantidades Quantidade { get; set; }
        public Vendedor Representante { get; set; }
        public PedidoAtacadoStatus? Status { get; set; }
        public TabelaPreco TabelaPreco { get; set; }
        public TipoPedidoAtacado Tipo { get; set; }
        public Transportadora Transportadora { get; set; }
        public AtacadoValores Valor { get; set; }
        public decimal ValorIPI { get; set; }
    }
}
