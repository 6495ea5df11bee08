using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ParcelaCartaoReceber : Base
    {
        public CartaoReceber Cartao { get; set; }
        public CategoriaFinanceira Categoria { get; set; }
        public ContaContabil ContaAnalitica { get; set; }
        public bool? IndicaConciliado { get; set; }
        public List<LiquidacaoCartaoReceber> Liquidacoes { get; set; }
        public MovimentacaoConta MovimentacaoConta { get; set; }
        /// <summary>
        /// Parcela is a string, not a number, so ordering by it sorts lexically and puts "10"
        /// before "2".
        /// </summary>
        public string Parcela { get; set; }
        public RateioCentroCusto RateioCentroCusto { get; set; }
        public CategoriaFinanceira Subcategoria { get; set; }
        /// <summary>
        /// All value fields, including ValorTaxa, are nullable decimals, so arithmetic across them
        /// must handle null.
        /// </summary>
        public decimal? ValorAbatido { get; set; }
        public decimal? ValorEmAberto { get; set; }
        public decimal? ValorLiquidado { get; set; }
        public decimal? ValorOriginal { get; set; }
        public decimal? ValorTaxa { get; set; }
        /// <summary>
        /// The current and original due dates are kept as separate nullable fields.
        /// </summary>
        public DateTime? Vencimento { get; set; }
        public DateTime? VencimentoOriginal { get; set; }
    }
}
