using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ItemPedidoCompra : Entity
    {
        public decimal? DescontoUnitario { get; set; }
        public PedidoCompra PedidoCompra { get; set; }
        public PeriodoEntrega PeriodoEntrega { get; set; }
        public List<PosicaoItemPedidoCompra> Posicoes { get; set; }
        public decimal? PrecoLiquido { get; set; }
        public decimal? PrecoUnitario { get; set; }
        public Produto Produto { get; set; }
        /// <summary>
        /// Quantity is a structured AtacadoQuantidades object rather than a number, and it may be
        /// null.
        /// </summary>
        public AtacadoQuantidades Quantidade { get; set; }
        public int? Sequencia { get; set; }
        /// <summary>
        /// Nullable decimals; nothing here derives ValorTotal from ValorSubtotal and ValorDesconto.
        /// </summary>
        public decimal? ValorDesconto { get; set; }
        public decimal? ValorSubtotal { get; set; }
        public decimal? ValorTotal { get; set; }
        public Variante Variante { get; set; }
    }
}
