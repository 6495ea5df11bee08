using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ItemPedidoAbastecimento : Entity
    {
        public bool? Ativo { get; set; }
        public double EstoqueCritico { get; set; }
        public double EstoqueIdeal { get; set; }
        public PedidoAbastecimento PedidoAbastecimento { get; set; }
        public Produto Produto { get; set; }
        /// <summary>
        /// Non-nullable, so an unset quantity reads 0; among the stock fields only SaldoOrigem is
        /// nullable.
        /// </summary>
        public double Qtty { get; set; }
        public double SaldoLoja { get; set; }
        public double? SaldoOrigem { get; set; }
    }
}
