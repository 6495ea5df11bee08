using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Entrada : Base
    {
        public CondicaoPagamento CondicaoPagamento { get; set; }
        public Contato Consumidor { get; set; }
        public Filial Destinatario { get; set; }
        public DateTime? Emissao { get; set; }
        public Empresa Emitente { get; set; }
        public Endereco EnderecoCobranca { get; set; }
        public Endereco EnderecoEntrega { get; set; }
        /// <summary>
        /// Nullable flags: null is distinct from false.
        /// </summary>
        public bool? IndicaDevolucao { get; set; }
        public bool? IndicaFinanceiro { get; set; }
        public bool? IndicaTransferencia { get; set; }
        public List<ItemEntrada> Itens { get; set; }
        public NaturezaOperacao NaturezaOperacao { get; set; }
        public NotaFiscal NotaFiscal { get; set; }
        public string Notas { get; set; }
        public double? PercentualDesconto { get; set; }
        public double? Quantidade { get; set; }
        public string Responsavel { get; set; }
        public Romaneio Romaneio { get; set; }
        public NotaFiscal SaidaReferenciada { get; set; }
        /// <summary>
        /// Nullable enum: null means no status set.
        /// </summary>
        public EntradaStatus? Status { get; set; }
        public SugestaoNotaFiscal SugestaoNotaFiscal { get; set; }
        public TabelaPreco TabelaPreco { get; set; }
        public TipoEntradaSaida TipoEntradaSaida { get; set; }
        /// <summary>
        /// Money fields are decimal?, while PercentualDesconto and Quantidade are double?; mixing
        /// needs explicit casts.
        /// </summary>
        public decimal? ValorAcrescimo { get; set; }
        public decimal? ValorDesconto { get; set; }
        public decimal? ValorSubtotal { get; set; }
        /// <summary>
        /// Nothing here computes ValorTotal from subtotal, discount and surcharge.
        /// </summary>
        public decimal? ValorTotal { get; set; }
    }
}
