using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class FilialOperacao : Entity
    {
        public Filial Filial { get; set; }
        public OperacaoVenda OperacaoVenda { get; set; }
        /// <summary>
        /// Stored as float; converting it to decimal for money math can carry binary rounding
        /// error.
        /// </summary>
        public float? PercentualDesconto { get; set; }
    }
}
