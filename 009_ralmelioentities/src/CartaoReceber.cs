using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class CartaoReceber : Base
    {
        public BandeiraCartao Bandeira { get; set; }
        public Cliente Cliente { get; set; }
        public string CodigoAutorizacao { get; set; }
        public string CodigoTransacao { get; set; }
        public DateTime? Emissao { get; set; }
        public Filial Filial { get; set; }
        public string NumeroCartaoParcial { get; set; }
        public int? NumeroParcelas { get; set; }
        public ObjetoGenerico Origem { get; set; }
        public List<ParcelaCartaoReceber> Parcelas { get; set; }
        /// <summary>
        /// PercentualTaxa is float while the amounts are decimal. C# has no implicit conversion
        /// between the two, so mixing them in arithmetic needs an explicit cast.
        /// </summary>
        public float? PercentualTaxa { get; set; }
        public CartaoSugestao Sugestao { get; set; }
        public decimal? ValorAbatido { get; set; }
        public decimal? ValorEmAberto { get; set; }
        public decimal? ValorLiquidado { get; set; }
        public decimal? ValorOriginal { get; set; }
    }
}
