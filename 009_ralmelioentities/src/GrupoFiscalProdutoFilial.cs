using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class GrupoFiscalProdutoFilial : Entity
    {
        /// <summary>
        /// Ties a product and a branch to a fiscal product group; any of the three references may
        /// be null.
        /// </summary>
        public Filial Filial { get; set; }
        public GrupoFiscalProduto GrupoFiscalProduto { get; set; }
        public Produto Produto { get; set; }
    }
}
