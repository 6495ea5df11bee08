using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ClienteBloqueio : Entity
    {
        public DateTime? BloqueadoEm { get; set; }
        /// <summary>
        /// Nothing here ties this flag to BloqueadoEm being set.
        /// </summary>
        public bool? PossuiBloqueio { get; set; }
    }
}
