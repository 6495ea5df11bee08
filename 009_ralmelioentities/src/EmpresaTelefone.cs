using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class EmpresaTelefone : Entity
    {
        /// <summary>
        /// Fixed slots rather than a list; each may be null.
        /// </summary>
        public Telefone Fax { get; set; }
        public Telefone Telefone { get; set; }
        public Telefone Telefone2 { get; set; }
        public Telefone Telefone3 { get; set; }
    }
}
