using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ItemPlanoAbastecimento : Entity
    {
        public double EstoqueCritico { get; set; }
        public double EstoqueIdeal { get; set; }
        public Filial FilialOrigem { get; set; }
        public PlanoAbastecimento PlanoAbastecimento { get; set; }
        public Produto Produto { get; set; }
        /// <summary>
        /// SaldoLoja defaults to 0 when unset, while SaldoOrigem is nullable.
        /// </summary>
        public double SaldoLoja { get; set; }
        public double? SaldoOrigem { get; set; }
    }
}
