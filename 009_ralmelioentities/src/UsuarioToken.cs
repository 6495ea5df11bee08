using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class UsuarioToken : Entity
    {
        public string Codigo { get; set; }
        /// <summary>
        /// Nullable, so a token may carry no expiry value.
        /// </summary>
        public DateTime? Expiracao { get; set; }
    }
}
