using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ItemEntrada : Entity
    {
        /// <summary>
        /// Discount, net price and unit price each come in four parallel columns numbered 1 to 4;
        /// nothing here links them.
        /// </summary>
        public decimal? DescontoUnitario1 { get; set; }
        public decimal? DescontoUnitario2 { get; set; }
        public decimal? DescontoUnitario3 { get; set; }
        public decimal? DescontoUnitario4 { get; set; }
        public Entrada Entrada { get; set; }
        public ItemPedidoCompra ItemPedidoCompra { get; set; }
        /// <summary>
        /// Float, while every price column is decimal.
        /// </summary>
        public float? PercentualDesconto { get; set; }
        /// <summary>
        /// No initializer, so this list is null until assigned.
        /// </summary>
        public List<PosicaoEntrada> Posicoes { get; set; }
        public decimal? PrecoLiquido1 { get; set; }
        public decimal? PrecoLiquido2 { get; set; }
        public decimal? PrecoLiquido3 { get; set; }
        public decimal? PrecoLiquido4 { get; set; }
        public decimal? PrecoUnitario1 { get; set; }
        public decimal? PrecoUnitario2 { get; set; }
        public decimal? PrecoUnitario3 { get; set; }
        public decimal? PrecoUnitario4 { get; set; }
        public Produto Produto { get; set; }
        public double? Quantidade { get; set; }
        public int? Sequencial { get; set; }
        public decimal? ValorTotal { get; set; }
        public Variante Variante { get; set; }
    }
}
