using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Anexo : Entity
    {
        /// <summary>
        /// Links an Arquivo to any owner through ObjetoGenerico, not through a typed reference.
        /// </summary>
        public Arquivo Arquivo { get; set; }
        public ObjetoGenerico Base { get; set; }
        public DateTime? CriadoEm { get; set; }
        public Usuario CriadoPor { get; set; }
    }
}
