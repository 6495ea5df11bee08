using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class CategoriaFinanceira : Base
    {
        /// <summary>
        /// CategoriaSuperior points up the tree and Subcategorias points down. Nothing here keeps
        /// the two sides in step or prevents cycles.
        /// </summary>
        public CategoriaFinanceira CategoriaSuperior { get; set; }
        public bool? IndicaAnalitica { get; set; }
        public IndicadorDRE? IndicadorDRE { get; set; }
        public List<CategoriaFinanceira> Subcategorias { get; set; }
        public CategoriaFinanceiraTipo? Tipo { get; set; }
    }
}
