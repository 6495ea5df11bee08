using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Membro : Entity
    {
        /// <summary>
        /// GrupoUsuario.Membros holds these entries; nothing here keeps this back-reference
        /// consistent with that list.
        /// </summary>
        public GrupoUsuario GrupoUsuario { get; set; }
        public Usuario Usuario { get; set; }
    }
}
