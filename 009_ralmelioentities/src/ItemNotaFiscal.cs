using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ItemNotaFiscal : Entity
    {
        /// <summary>
        /// Fiscal codes are held as plain strings; no format is checked here.
        /// </summary>
        public string CFOP { get; set; }
        public string ClassificacaoTributariaIBSCBS { get; set; }
        public string Codigo { get; set; }
        public ComposticaoImposto ComposicaoImposto { get; set; }
        public decimal? DescontoUnitario { get; set; }
        public ProdutoFisco Fisco { get; set; }
        public string GTIN { get; set; }
        public ItemNotaFiscalIBPT IBPT { get; set; }
        /// <summary>
        /// No initializer, so this list is null until assigned.
        /// </summary>
        public List<ImpostoItemNotaFiscal> Impostos { get; set; }
        public string Nome { get; set; }
        public NotaFiscal NotaFiscal { get; set; }
        public string Notas { get; set; }
        /// <summary>
        /// A single Posicao per item, while entry and exit items hold lists of positions.
        /// </summary>
        public Posicao Posicao { get; set; }
        public decimal? PrecoLiquido { get; set; }
        public decimal? PrecoUnitario { get; set; }
        public double? Quantidade { get; set; }
        public string Referencia { get; set; }
        public int? Sequencia { get; set; }
        public string SituacaoTributariaIBSCBS { get; set; }
        public Unidade Unidade { get; set; }
        public decimal? ValorTotal { get; set; }
        public Variante Variante { get; set; }
    }
}
