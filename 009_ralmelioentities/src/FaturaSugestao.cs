using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class FaturaSugestao : Entity
    {
        public CategoriaFinanceira Categoria { get; set; }
        public ContaContabil ContaAnalitica { get; set; }
        /// <summary>
        /// int?; no 1–31 range is enforced here.
        /// </summary>
        public int? DiaVencimentoNoMes { get; set; }
        /// <summary>
        /// Non-nullable bools read false when unset, unlike IndicaProvisao, which can be null.
        /// </summary>
        public bool IndicaFaturaServico { get; set; }
        public bool? IndicaProvisao { get; set; }
        public bool IndicaRecebimentoAntecipado { get; set; }
        public string NumeroNotaFiscal { get; set; }
        public DateTime? PrimeiroVencimento { get; set; }
        public RateioCentroCusto RateioCentroCusto { get; set; }
        public CategoriaFinanceira Subcategoria { get; set; }
        public string UrlNotaFiscal { get; set; }
    }
}
