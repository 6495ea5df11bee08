using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ItemPedidoVarejo : Entity
    {
        public string CodigoBarra { get; set; }
        /// <summary>
        /// Non-nullable, so it reads 0 when unset, unlike the nullable price fields.
        /// </summary>
        public decimal CustoUnitario { get; set; }
        public decimal? DescontoUnitario { get; set; }
        /// <summary>
        /// Nullable flags, so null is distinct from false for cancellation and exchange.
        /// </summary>
        public bool? IndicaCancelado { get; set; }
        public bool? IndicaTroca { get; set; }
        public PedidoVarejo PedidoVarejo { get; set; }
        public float? PercentualComissao { get; set; }
        public float? PercentualDesconto { get; set; }
        public decimal? PrecoLiquido { get; set; }
        public decimal? PrecoUnitario { get; set; }
        public double? Quantidade { get; set; }
        public SKU SKU { get; set; }
        public int? Sequencia { get; set; }
        public decimal? ValorTotal { get; set; }
        public Vendedor Vendedor { get; set; }
    }
}
