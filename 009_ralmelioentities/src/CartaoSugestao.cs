using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class CartaoSugestao : Entity
    {
        public CategoriaFinanceira Categoria { get; set; }
        /// <summary>
        /// Categoria and Subcategoria share the type CategoriaFinanceira, and nothing here checks
        /// that one sits under the other.
        /// </summary>
        public ContaContabil ContaAnalitica { get; set; }
        public RateioCentroCusto RateioCentroCusto { get; set; }
        public CategoriaFinanceira Subcategoria { get; set; }
    }
}
