using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class TipoPedidoAtacado : Base
    {
        /// <summary>
        /// Nullable, so null is distinct from every IndicadorTipoPedidoAtacado value.
        /// </summary>
        public IndicadorTipoPedidoAtacado? Indicador { get; set; }
    }
}
