using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class UsuarioMudancaSenha : Entity
    {
        /// <summary>
        /// Nullable, so null is distinct from an explicit false.
        /// </summary>
        public bool? ObrigatoriaProximoLogon { get; set; }
        public UsuarioToken Token { get; set; }
    }
}
