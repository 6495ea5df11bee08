using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ItemRomaneio : Entity
    {
        public List<PosicaoRomaneio> Posicoes { get; set; }
        public Produto Produto { get; set; }
        public double? Quantidade { get; set; }
        public Romaneio Romaneio { get; set; }
        /// <summary>
        /// Named Sequencial here, while other item types use Sequencia.
        /// </summary>
        public int? Sequencial { get; set; }
        public Variante Variante { get; set; }
    }
}
