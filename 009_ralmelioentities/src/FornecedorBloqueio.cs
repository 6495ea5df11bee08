using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class FornecedorBloqueio : Entity
    {
        public DateTime? BloqueadoEm { get; set; }
        /// <summary>
        /// Nullable, so null (unknown) is distinct from false (not blocked).
        /// </summary>
        public bool? PossuiBloqueio { get; set; }
    }
}
