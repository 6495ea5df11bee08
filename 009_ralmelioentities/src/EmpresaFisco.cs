using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class EmpresaFisco : Entity
    {
        /// <summary>
        /// Nullable enum: null means no CRT value set.
        /// </summary>
        public EmpresaCRT? CRT { get; set; }
        public GrupoComposicaoImposto GrupoComposicaoImposto { get; set; }
        public GrupoFiscalEmpresa GrupoFiscalEmpresa { get; set; }
    }
}
