using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class TipoEntradaSaida : Base
    {
        /// <summary>
        /// These are two distinct NaturezaOperacao references, and either may be null.
        /// </summary>
        public NaturezaOperacao NaturezaOperacaoEstadual { get; set; }
        public NaturezaOperacao NaturezaOperacaoInterEstadual { get; set; }
        public IndicadorTipoMovimentacao? TipoMovimentacao { get; set; }
    }
}
