using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ConfigVarejo : Entity
    {
        /// <summary>
        /// Four separate accounts; each is an independent, possibly null reference.
        /// </summary>
        public ContaContabil ContaLancamento { get; set; }
        public ContaContabil ContaLancamentoDinheiro { get; set; }
        public ContaContabil ContaLancamentoDinheiroDotacao { get; set; }
        public ContaContabil ContaLancamentoDotacao { get; set; }
        /// <summary>
        /// Null is distinct from an empty exception list.
        /// </summary>
        public List<ExcecaoCodicaoPagamento> ExcecoesCondicaoPagamento { get; set; }
        public List<ExcecaoProduto> ExcecoesProduto { get; set; }
        public float? PercentualProjecaoMeta { get; set; }
        public RateioCentroCusto RateioCentroCusto { get; set; }
        public CategoriaFinanceira SubcategoriaFinanceira { get; set; }
    }
}
