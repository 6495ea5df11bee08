using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ItemAjusteInventario : Entity
    {
        public Inventario Inventario { get; set; }
        public List<PosicaoAjusteInventario> Posicoes { get; set; }
        public Produto Produto { get; set; }
        /// <summary>
        /// The quantities are grouped in one object, which may itself be null.
        /// </summary>
        public InventarioQuantidades Quantidades { get; set; }
        public Variante Variante { get; set; }
    }
}
