using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Saida : Base
    {
        public CondicaoPagamento CondicaoPagamento { get; set; }
        public Contato Consumidor { get; set; }
        public Empresa Destinatario { get; set; }
        public DateTime? Emissao { get; set; }
        /// <summary>
        /// Emitente is a Filial here, while NotaFiscal uses Empresa for the same name.
        /// </summary>
        public Filial Emitente { get; set; }
        public Endereco EnderecoCobranca { get; set; }
        public Endereco EnderecoEntrega { get; set; }
        public Vendedor Gerente { get; set; }
        /// <summary>
        /// Four nullable flags, and for each one null differs from false.
        /// </summary>
        public bool? IndicaConsumidor { get; set; }
        public bool? IndicaDevolucao { get; set; }
        public bool? IndicaPresencial { get; set; }
        public bool? IndicaTransferencia { get; set; }
        public List<ItemSaida> Itens { get; set; }
        public NaturezaOperacao NaturezaOperacao { get; set; }
        /// <summary>
        /// Reference to a NotaFiscal, which may be null.
        /// </summary>
        public NotaFiscal NotaFiscal { get; set; }
        public string Notas { get; set; }
        /// <summary>
        /// Percentages are floats, while the money fields are nullable decimals.
        /// </summary>
        public float? PercentualComissao { get; set; }
        public float? PercentualComissaoGerente { get; set; }
        public float? PercentualDesconto { get; set; }
        /// <summary>
        /// Quantidade is a single nullable double, separate from any totals over Itens.
        /// </summary>
        public double? Quantidade { get; set; }
        public Vendedor Representante { get; set; }
        public string Responsavel { get; set; }
        public Romaneio Romaneio { get; set; }
        public SaidaStatus? Status { get; set; }
        public SugestaoNotaFiscal SugestaoNotaFiscal { get; set; }
        public TabelaPreco TabelaPreco { get; set; }
        public TipoEntradaSaida TipoEntradaSaida { get; set; }
        public decimal? ValorAcrescimo { get; set; }
        public decimal? ValorDesconto { get; set; }
        public decimal? ValorSubtotal { get; set; }
        public decimal? ValorTotal { get; set; }
    }
}
