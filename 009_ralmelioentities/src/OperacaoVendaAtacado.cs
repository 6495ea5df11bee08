using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class OperacaoVendaAtacado : Entity
    {
        /// <summary>
        /// Holds only the wholesale order type, and the reference may be null.
        /// </summary>
        public TipoPedidoAtacado TipoPedidoAtacado { get; set; }
    }
}
