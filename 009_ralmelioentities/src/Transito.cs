using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Transito : Base
    {
        public CondicaoPagamento CondicaoPagamento { get; set; }
        /// <summary>
        /// Destinatario and Emitente are both Filial references.
        /// </summary>
        public Filial Destinatario { get; set; }
        public DateTime? Emissao { get; set; }
        public Filial Emitente { get; set; }
        public Endereco EndececoEntrega { get; set; }
        public Endereco Endereco { get; set; }
        public Endereco EnderecoCobranca { get; set; }
        public Vendedor Gerente { get; set; }
        public List<ItemTransito> Itens { get; set; }
        public NaturezaOperacao NaturezaOperacao { get; set; }
        public NotaFiscal NotaFiscal { get; set; }
        public string Notas { get; set; }
        /// <summary>
        /// Percentages are float while the money totals are decimal, so combining them needs an
        /// explicit conversion.
        /// </summary>
        public float? PercentualComissao { get; set; }
        public float? PercentualComissaoGerente { get; set; }
        public float? PercentualDesconto { get; set; }
        public PesoNotaFiscal Peso { get; set; }
        /// <summary>
        /// The quantities are nullable doubles, so totals over them must handle null.
        /// </summary>
        public double? Quantidade { get; set; }
        public double? QuantidadeCancelada { get; set; }
        public double? QuantidadeTotal { get; set; }
        public Vendedor Representante { get; set; }
        public string Responsavel { get; set; }
        public Romaneio Romaneio { get; set; }
        public TransitoStatus? Status { get; set; }
        public decimal? Subtotal { get; set; }
        public TabelaPreco TabelaPreco { get; set; }
        public TipoFrete? TipoFrete { get; set; }
        public double? TotalQuantidadeCancelada { get; set; }
        public DateTime? TransitoEm { get; set; }
        public Transportadora Transportadora { get; set; }
        public decimal? ValorTotal { get; set; }
        public decimal? ValorTotalDesconto { get; set; }
        public decimal? ValorTotalEncargo { get; set; }
        public decimal? ValorTotalFrete { get; set; }
        public decimal? ValorTotalSeguro { get; set; }
        public VolumeNotaFiscal Volume { get; set; }
    }
}
