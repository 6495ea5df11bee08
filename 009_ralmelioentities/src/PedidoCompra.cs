using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class PedidoCompra : Base
    {
        public CondicaoPagamento CondicaoPagamento { get; set; }
        public DateTime? Emissao { get; set; }
        public Filial Filial { get; set; }
        public Fornecedor Fornecedor { get; set; }
        public TipoFrete? Frete { get; set; }
        public bool? IndicaDevolucao { get; set; }
        public List<ItemPedidoCompra> Itens { get; set; }
        public NaturezaOperacao NaturezaOperacao { get; set; }
        public string Notas { get; set; }
        /// <summary>
        /// NumeroItens is nullable here, so it can be absent or disagree with Itens.Count.
        /// </summary>
        public int? NumeroItens { get; set; }
        /// <summary>
        /// PercentualDesconto is a nullable double, while the totals live in the AtacadoValores
        /// object.
        /// </summary>
        public double? PercentualDesconto { get; set; }
        public PeriodoEntrega PeriodoEntrega { get; set; }
        public AtacadoQuantidades Quantidade { get; set; }
        public string Responsavel { get; set; }
        public PedidoCompraStatus? Status { get; set; }
        public TabelaPreco TabelaPreco { get; set; }
        public Transportadora Transportadora { get; set; }
        public AtacadoValores Valor { get; set; }
    }
}
