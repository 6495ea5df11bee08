using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class GrupoUsuario : Base
    {
        public CentroCusto CentroCusto { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Lider is held apart from Membros; nothing here keeps the leader inside that list.
        /// </summary>
        public Usuario Lider { get; set; }
        public List<Membro> Membros { get; set; }
        public List<Permissao> Permissoes { get; set; }
    }
}
