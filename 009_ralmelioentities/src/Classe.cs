using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Classe : Entity
    {
        public string Descricao { get; set; }
        public string Nome { get; set; }
        /// <summary>
        /// Stored separately from Nome; nothing here derives one from the other.
        /// </summary>
        public string NomeCompleto { get; set; }
        public string Titulo { get; set; }
    }
}
