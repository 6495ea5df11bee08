using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ChequeReceber : Base
    {
        public string Agencia { get; set; }
        /// <summary>
        /// Entity reference; ChequePagamento stores Banco as a plain string instead.
        /// </summary>
        public Banco Banco { get; set; }
        public string CMC7 { get; set; }
        public CategoriaFinanceira Categoria { get; set; }
        public Cliente Cliente { get; set; }
        public ContaContabil ContaAnalitica { get; set; }
        public string ContaCorrente { get; set; }
        public DateTime? Emissao { get; set; }
        public string Favorecido { get; set; }
        public Filial Filial { get; set; }
        /// <summary>
        /// Three states: true, false, or null when not recorded.
        /// </summary>
        public bool? IndicaCruzado { get; set; }
        /// <summary>
        /// Null is not the same as an empty list of liquidations.
        /// </summary>
        public List<LiquidacaoChequeReceber> Liquidacoes { get; set; }
        public MovimentacaoConta MovimentacaoConta { get; set; }
        public string Numero { get; set; }
        public ObjetoGenerico Origem { get; set; }
        public RateioCentroCusto RateioCentroCusto { get; set; }
        public CategoriaFinanceira Subcategoria { get; set; }
        /// <summary>
        /// decimal? keeps cents exact; null means unset, not zero.
        /// </summary>
        public decimal? ValorAbatido { get; set; }
        public decimal? ValorEmAberto { get; set; }
        public decimal? ValorLiquidado { get; set; }
        public decimal? ValorOriginal { get; set; }
        public DateTime? Vencimento { get; set; }
        public DateTime? VencimentoOriginal { get; set; }
    }
}
