using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Fabricacao : Entity
    {
        public Fornecedor Fornecedor { get; set; }
        public Produto Produto { get; set; }
        /// <summary>
        /// Free-form string; nothing here ties it to Fornecedor.
        /// </summary>
        public string ReferenciaFabricante { get; set; }
    }
}
