using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class NotaFiscal : Base
    {
        public string CPF { get; set; }
        public Contato Consumidor { get; set; }
        /// <summary>
        /// Credentials is a non-nullable Guid, so it always holds some value.
        /// </summary>
        public Guid Credentials { get; set; }
        public DateTime? DataCancelamento { get; set; }
        public DateTime? DataMovimentacao { get; set; }
        public Empresa Destinatario { get; set; }
        public DateTime? Emissao { get; set; }
        public Empresa Emitente { get; set; }
        public GrupoFiscalOperacao GrupoFiscalOperacao { get; set; }
        public NotaFiscalIBPT IBPT { get; set; }
        public bool? IndicaCancelada { get; set; }
        public bool? IndicaConsumidor { get; set; }
        public bool? IndicaImpressa { get; set; }
        public bool? IndicaPreNota { get; set; }
        public string InformacaoComplementar { get; set; }
        public List<ItemNotaFiscal> Itens { get; set; }
        public NaturezaOperacao NaturezaOperacao { get; set; }
        public string Notas { get; set; }
        public string NumeroModeloFiscal { get; set; }
        public NotaFiscalOrigem? Origem { get; set; }
        public List<PagamentoNotaFiscal> Pagamentos { get; set; }
        public PesoNotaFiscal Peso { get; set; }
        /// <summary>
        /// Quantidade is a float, so it carries less precision than the decimal money fields.
        /// </summary>
        public float? Quantidade { get; set; }
        public NotaFiscalSAT SAT { get; set; }
        public SefazNotaFiscal Sefaz { get; set; }
        public SerieNF Serie { get; set; }
        public TipoFrete? TipoFrete { get; set; }
        public IndicadorTipoMovimentacao? TipoMovimentacao { get; set; }
        public Transportadora Transportadora { get; set; }
        public decimal? ValorDesconto { get; set; }
        /// <summary>
        /// ValorEncargo, ValorFrete and ValorSeguro are non-nullable decimals, so an unset value
        /// reads as zero, unlike the nullable totals.
        /// </summary>
        public decimal ValorEncargo { get; set; }
        public decimal ValorFrete { get; set; }
        public decimal? ValorItens { get; set; }
        public decimal ValorSeguro { get; set; }
        /// <summary>
        /// ValorTotal and ValorItens are nullable, so sums over them must handle null rather than
        /// assume zero.
        /// </summary>
        public decimal? ValorTotal { get; set; }
        public VolumeNotaFiscal Volume { get; set; }
    }
}
