using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Permissao : Entity
    {
        /// <summary>
        /// Grants one GrupoUsuario the actions in Permite on one Classe.
        /// </summary>
        public Classe Classe { get; set; }
        public GrupoUsuario GrupoUsuario { get; set; }
        public Permite Permite { get; set; }
    }
}
