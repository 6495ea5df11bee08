using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ParcelaCartaoPagar : Base
    {
        public CartaoPagar Cartao { get; set; }
        public CategoriaFinanceira Categoria { get; set; }
        public ContaContabil ContaAnalitica { get; set; }
        public bool? IndicaConciliado { get; set; }
        public List<LiquidacaoTituloPagar> Liquidacoes { get; set; }
        public MovimentacaoConta MovimentacaoConta { get; set; }
        public RateioCentroCusto RateioCentroCusto { get; set; }
        /// <summary>
        /// Subcategoria uses the same CategoriaFinanceira type as Categoria.
        /// </summary>
        public CategoriaFinanceira Subcategoria { get; set; }
        /// <summary>
        /// The four value fields are nullable decimals, so arithmetic across them must handle null
        /// instead of assuming zero.
        /// </summary>
        public decimal? ValorAbatido { get; set; }
        public decimal? ValorEmAberto { get; set; }
        public decimal? ValorLiquidado { get; set; }
        public decimal? ValorOriginal { get; set; }
        /// <summary>
        /// Vencimento and VencimentoOriginal are separate fields, so the original due date survives
        /// a change.
        /// </summary>
        public DateTime? Vencimento { get; set; }
        public DateTime? VencimentoOriginal { get; set; }
    }
}
