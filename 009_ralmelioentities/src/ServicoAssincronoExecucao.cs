using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ServicoAssincronoExecucao : Entity
    {
        /// <summary>
        /// The four parts are independent references, and any of them may be null.
        /// </summary>
        public ServicoAssincronoDiaria Diaria { get; set; }
        public ServicoAssincronoErro Erro { get; set; }
        public ServicoAssincronoFrequencia Frequencia { get; set; }
        public ServicoAssincronoIntervalo Intervalo { get; set; }
    }
}
