using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class TipoCliente : Base
    {
        public GrupoFiscalEmpresa GrupoFiscal { get; set; }
        /// <summary>
        /// Mercado is nullable, and GrupoFiscal is a reference that may be null.
        /// </summary>
        public Mercado? Mercado { get; set; }
    }
}
