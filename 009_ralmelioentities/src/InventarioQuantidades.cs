using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class InventarioQuantidades : Entity
    {
        /// <summary>
        /// All three are non-nullable ints and read 0 when unset.
        /// </summary>
        public int Ajuste { get; set; }
        public int Contagem { get; set; }
        public int EstoqueNaData { get; set; }
    }
}
