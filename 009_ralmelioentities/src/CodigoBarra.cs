using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class CodigoBarra : Entity
    {
        /// <summary>
        /// Non-nullable: an unset instance reads as false, not null.
        /// </summary>
        public bool Ativo { get; set; }
        public string Codigo { get; set; }
        public Guid Credentials { get; set; }
        public SKU SKU { get; set; }
        public CodigoBarraTipo? Tipo { get; set; }
    }
}
