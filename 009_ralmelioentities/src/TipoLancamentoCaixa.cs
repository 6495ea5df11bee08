using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class TipoLancamentoCaixa : Base
    {
        /// <summary>
        /// Nullable, so null is distinct from every IndicadorTipoMovimentacao value.
        /// </summary>
        public IndicadorTipoMovimentacao? TipoMovimentacao { get; set; }
    }
}
