using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class EtiquetaProduto : Entity
    {
        public string CodigoBarra { get; set; }
        public string CodigoProduto { get; set; }
        public string Cor { get; set; }
        public decimal? Desconto { get; set; }
        /// <summary>
        /// Non-nullable int, so an unset Dimensao reads as 0.
        /// </summary>
        public int Dimensao { get; set; }
        public string Grade { get; set; }
        public string NomeProduto { get; set; }
        public PlanoImpressaoEtiqueta PlanoImpressaoEtiqueta { get; set; }
        /// <summary>
        /// Non-nullable decimal, while Desconto is decimal?; Preco reads 0 when unset.
        /// </summary>
        public decimal Preco { get; set; }
        public int? Quantidade { get; set; }
        public string Terminal { get; set; }
        public string TipoTecido { get; set; }
    }
}
