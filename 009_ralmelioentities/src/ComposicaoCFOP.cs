using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ComposicaoCFOP : Entity
    {
        public bool? Ativo { get; set; }
        /// <summary>
        /// Three code variants as strings; none is derived from another here.
        /// </summary>
        public string Codigo { get; set; }
        public string CodigoExterior { get; set; }
        public string CodigoInterestadual { get; set; }
        public GrupoFiscalEmpresa GrupoFiscalEmpresa { get; set; }
        public GrupoFiscalOperacao GrupoFiscalOperacao { get; set; }
        public GrupoFiscalProduto GrupoFiscalProduto { get; set; }
    }
}
