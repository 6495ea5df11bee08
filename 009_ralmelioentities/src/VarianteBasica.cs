using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class VarianteBasica : Base
    {
        /// <summary>
        /// Non-nullable Guid, unlike the Guid? fields on ServicoIntegracao.
        /// </summary>
        public Guid Credentials { get; set; }
        public TipoVariante Tipo { get; set; }
    }
}
