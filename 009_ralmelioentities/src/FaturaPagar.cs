using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class FaturaPagar : Base
    {
        public DateTime? Emissao { get; set; }
        public Filial Filial { get; set; }
        public Fornecedor Fornecedor { get; set; }
        public IndiceMonetario Indice { get; set; }
        /// <summary>
        /// float? rates, while amounts are decimal?; combining them needs an explicit cast.
        /// </summary>
        public float? JurosMoraDia { get; set; }
        public float? MultaPorAtraso { get; set; }
        /// <summary>
        /// Nothing here checks NumeroParcelas against the count of Titulos.
        /// </summary>
        public int? NumeroParcelas { get; set; }
        public List<OrigemFaturaPagar> Origens { get; set; }
        public FaturaSugestao Sugestao { get; set; }
        public List<TituloPagar> Titulos { get; set; }
        public decimal? ValorAbatido { get; set; }
        public decimal? ValorEmAberto { get; set; }
        public decimal? ValorLiquidado { get; set; }
        public decimal? ValorOriginal { get; set; }
    }
}
