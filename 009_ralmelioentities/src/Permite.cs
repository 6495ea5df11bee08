using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Permite : Entity
    {
        /// <summary>
        /// Each action is a nullable bool, so unset differs from an explicit false.
        /// </summary>
        public bool? Abrir { get; set; }
        public bool? AcessoEspecial { get; set; }
        public bool? Criar { get; set; }
        public bool? Listar { get; set; }
        public bool? Modificar { get; set; }
        public bool? Remover { get; set; }
    }
}
