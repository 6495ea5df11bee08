using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class TipoClienteOperacao : Entity
    {
        public OperacaoVenda OperacaoVenda { get; set; }
        /// <summary>
        /// Stored as float rather than decimal, so it carries binary rounding.
        /// </summary>
        public float? PercentualDesconto { get; set; }
        public TipoCliente TipoCliente { get; set; }
    }
}
