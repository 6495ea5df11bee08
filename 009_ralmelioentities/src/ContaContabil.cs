using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ContaContabil : Base
    {
        public Agencia Agencia { get; set; }
        public Banco Banco { get; set; }
        public string ContaCorrente { get; set; }
        /// <summary>
        /// Self-referencing tree: ContaSuperior and Subcontas are not kept in sync here.
        /// </summary>
        public ContaContabil ContaSuperior { get; set; }
        public ContaContabilGrupo? Grupo { get; set; }
        public List<ContaContabil> Subcontas { get; set; }
        public ContaContabilTipo? Tipo { get; set; }
    }
}
