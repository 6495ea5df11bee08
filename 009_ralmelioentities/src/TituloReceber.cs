using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class TituloReceber : Base
    {
        public BoletoBancario Boleto { get; set; }
        public CategoriaFinanceira Categoria { get; set; }
        public Competencia Competencia { get; set; }
        public ContaContabil ContaAnalitica { get; set; }
        /// <summary>
        /// DiasEmAtraso, ValorAtualizado and the Juros and Multa amounts are non-nullable and read
        /// zero when unset.
        /// </summary>
        public int DiasEmAtraso { get; set; }
        public FaturaReceber Fatura { get; set; }
        public bool? IndicaConciliado { get; set; }
        public bool? IndicaProvisao { get; set; }
        public List<LiquidacaoTituloReceber> Liquidacoes { get; set; }
        public MovimentacaoConta MovimentacaoConta { get; set; }
        public string NumeroNotaFiscal { get; set; }
        public RateioCentroCusto RateioCentroCusto { get; set; }
        /// <summary>
        /// Subcategoria uses the same CategoriaFinanceira type as Categoria.
        /// </summary>
        public CategoriaFinanceira Subcategoria { get; set; }
        public string UrlNotaFiscal { get; set; }
        public decimal? ValorAbatido { get; set; }
        public decimal ValorAtualizado { get; set; }
        /// <summary>
        /// ValorEmAberto, ValorLiquidado and ValorOriginal are nullable, so sums over them must
        /// handle null.
        /// </summary>
        public decimal? ValorEmAberto { get; set; }
        public decimal ValorJurosEmAberto { get; set; }
        public decimal? ValorLiquidado { get; set; }
        public decimal ValorMultaEmAberto { get; set; }
        public decimal? ValorOriginal { get; set; }
        public DateTime? Vencimento { get; set; }
        /// <summary>
        /// VencimentoOriginal is a separate field, so assigning Vencimento leaves it unchanged.
        /// </summary>
        public DateTime? VencimentoOriginal { get; set; }
    }
}
