using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ObjetoContrato : Entity
    {
        /// <summary>
        /// Links one Contrato to one ObjetoGenerico, and either reference may be null.
        /// </summary>
        public Contrato Contrato { get; set; }
        public ObjetoGenerico Objeto { get; set; }
    }
}
