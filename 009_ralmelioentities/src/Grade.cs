using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Grade : Base
    {
        public Guid Credentials { get; set; }
        /// <summary>
        /// No initializer, so this list is null until assigned.
        /// </summary>
        public List<Posicao> Posicoes { get; set; }
        public TipoVariante Tipo { get; set; }
    }
}
