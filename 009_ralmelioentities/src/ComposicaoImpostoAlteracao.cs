using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ComposicaoImpostoAlteracao : Entity
    {
        /// <summary>
        /// All four references are optional; any may stay null.
        /// </summary>
        public ClassificacaoTributariaIBSCBS ClassificacaoTributariaIBSCBS { get; set; }
        public CodigoFiscalOperacao CodigoFiscalOperacao { get; set; }
        public SituacaoTributaria SituacaoTributaria { get; set; }
        public ClassificacaoTributariaIBSCBS SituacaoTributariaIBSCBS { get; set; }
    }
}
