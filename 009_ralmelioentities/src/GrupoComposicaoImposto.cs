using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class GrupoComposicaoImposto : Base
    {
        /// <summary>
        /// Neither list is created here; both start null.
        /// </summary>
        public List<ComposticaoImposto> ComposicoesImposto { get; set; }
        public List<Produto> Produtos { get; set; }
    }
}
