using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class NaturezaOperacao : Base
    {
        public GrupoFiscalOperacao GrupoFiscalOperacao { get; set; }
        public NaturezaOperacaoLoja Loja { get; set; }
        /// <summary>
        /// Mercado is a nullable value, so leaving it unset is distinct from any value.
        /// </summary>
        public Mercado? Mercado { get; set; }
    }
}
