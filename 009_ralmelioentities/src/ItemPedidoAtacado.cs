using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ItemPedidoAtacado : Entity
    {
        /// <summary>
        /// Back-reference to the owning order; null when unset.
        /// </summary>
        public PedidoAtacado PedidoAtacado { get; set; }
    }
}
