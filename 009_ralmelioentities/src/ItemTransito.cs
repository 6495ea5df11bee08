using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ItemTransito : Entity
    {
        public decimal? CustoUnitario { get; set; }
        public decimal? DescontoUnitario { get; set; }
        /// <summary>
        /// Non-nullable DateTime, so an unset value is DateTime.MinValue rather than null.
        /// </summary>
        public DateTime EntregaPedido { get; set; }
        public List<PosicaoItemTransito> Posicoes { get; set; }
        public decimal? PrecoLiquido { get; set; }
        /// <summary>
        /// Holds both PrecoLiquido and PrecoLiquidoUnitario; nothing here keeps them consistent.
        /// </summary>
        public decimal? PrecoLiquidoUnitario { get; set; }
        public decimal? PrecoUnitario { get; set; }
        public Produto Produto { get; set; }
        public double? Quantidade { get; set; }
        public int? Sequencia { get; set; }
        public Transito Transito { get; set; }
        public decimal? ValorSubtotal { get; set; }
        public decimal? ValorTotal { get; set; }
        public Variante Variante { get; set; }
    }
}
