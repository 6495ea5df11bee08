using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ProdutoFisco : Entity
    {
        /// <summary>
        /// Groups the tax references for a product, and each may be null.
        /// </summary>
        public string Descricao { get; set; }
        public GrupoComposicaoImposto GrupoComposicaoImposto { get; set; }
        public GrupoFiscalProduto GrupoFiscalProduto { get; set; }
        public NCM NCM { get; set; }
        public OrigemTributo OrigemTributo { get; set; }
        public SituacaoTributaria SituacaoTributaria { get; set; }
        public SubstituicaoTributaria SubstituicaoTributaria { get; set; }
    }
}
