using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ContatoTelefone : Entity
    {
        /// <summary>
        /// One slot per phone kind; each may be null independently.
        /// </summary>
        public Telefone Celular { get; set; }
        public Telefone Comercial { get; set; }
        public Telefone Fax { get; set; }
        public Telefone Outro { get; set; }
        public Telefone Residencial { get; set; }
    }
}
