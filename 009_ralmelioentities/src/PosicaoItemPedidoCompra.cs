using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class PosicaoItemPedidoCompra : Entity
    {
        public ItemPedidoCompra Item { get; set; }
        /// <summary>
        /// Quantidade is an AtacadoQuantidades object, not a number as in the other Posicao types.
        /// </summary>
        public AtacadoQuantidades Quantidade { get; set; }
        public SKU SKU { get; set; }
    }
}
