using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ComposticaoImpostoCriterios : Entity
    {
        /// <summary>
        /// Each criterion is a nullable reference; this class does not mark any as required.
        /// </summary>
        public CodigoFiscalOperacao CodigoFiscalOperacao { get; set; }
        public Empresa Empresa { get; set; }
        public Estado EstadoEmpresa { get; set; }
        public Estado EstadoFilial { get; set; }
        /// <summary>
        /// Range held in FaixaCodigos, whose bounds are strings.
        /// </summary>
        public FaixaCodigos FaixaNCM { get; set; }
        public Filial Filial { get; set; }
        public GrupoComposicaoImposto GrupoComposicaoImposto { get; set; }
        public GrupoFiscalEmpresa GrupoFiscalEmpresa { get; set; }
        public GrupoFiscalProduto GrupoFiscalProduto { get; set; }
        public NaturezaOperacao NaturezaOperacao { get; set; }
        public OrigemTributo OrigemTributo { get; set; }
        public Produto Produto { get; set; }
    }
}
