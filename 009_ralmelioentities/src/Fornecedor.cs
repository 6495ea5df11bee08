using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Fornecedor : Entity
    {
        public bool? Ativo { get; set; }
        /// <summary>
        /// A reference that may be null; test it before reading PossuiBloqueio.
        /// </summary>
        public FornecedorBloqueio BloqueioComercial { get; set; }
        public Contato Contato { get; set; }
        public Empresa Empresa { get; set; }
        public int? NivelAvaliacao { get; set; }
    }
}
