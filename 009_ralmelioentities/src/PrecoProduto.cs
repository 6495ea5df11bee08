using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class PrecoProduto : Entity
    {
        /// <summary>
        /// Only Preco1 is nullable, so Preco2 to Preco4 read zero when unset.
        /// </summary>
        public decimal? Preco1 { get; set; }
        public decimal Preco2 { get; set; }
        public decimal Preco3 { get; set; }
        public decimal Preco4 { get; set; }
        public Produto Produto { get; set; }
        public TabelaPrecoPromocao Promocao { get; set; }
        public TabelaPreco TabelaPreco { get; set; }
        public Variante Variante { get; set; }
    }
}
