using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ItemInventario : Entity
    {
        public Inventario Inventario { get; set; }
        public List<PosicaoInventario> Posicoes { get; set; }
        public Produto Produto { get; set; }
        /// <summary>
        /// Double, so fractional counts are possible; Sequencia is nullable.
        /// </summary>
        public double? Quantidade { get; set; }
        public int? Sequencia { get; set; }
        public Variante Variante { get; set; }
    }
}
