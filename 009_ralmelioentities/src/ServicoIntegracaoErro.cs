using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ServicoIntegracaoErro : Entity
    {
        /// <summary>
        /// Reuses ServicoIntegracaoIntervalo, the same type that Execucao.Intervalo uses.
        /// </summary>
        public ServicoIntegracaoIntervalo Intervalo { get; set; }
    }
}
