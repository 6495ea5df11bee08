using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ServicoIntegracaoExecucao : Entity
    {
        /// <summary>
        /// The four parts are independent references, and any of them may be null.
        /// </summary>
        public ServicoIntegracaoDiaria Diaria { get; set; }
        public ServicoIntegracaoErro Erro { get; set; }
        public ServicoIntegracaoFrequencia Frequencia { get; set; }
        public ServicoIntegracaoIntervalo Intervalo { get; set; }
    }
}
