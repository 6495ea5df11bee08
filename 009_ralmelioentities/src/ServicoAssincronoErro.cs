using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ServicoAssincronoErro : Entity
    {
        /// <summary>
        /// Reuses ServicoAssincronoIntervalo, the same type that Execucao.Intervalo uses.
        /// </summary>
        public ServicoAssincronoIntervalo Intervalo { get; set; }
    }
}
