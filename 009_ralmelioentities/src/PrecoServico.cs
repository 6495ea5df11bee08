using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class PrecoServico : Entity
    {
        /// <summary>
        /// Preco is non-nullable, so an unset price reads as zero.
        /// </summary>
        public decimal Preco { get; set; }
        public Servico Servico { get; set; }
        public TabelaPreco TabelaPreco { get; set; }
    }
}
