using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class PlanoImpressaoEtiqueta : Base
    {
        public List<EtiquetaProduto> Etiquetas { get; set; }
        public Impressora Impressora { get; set; }
        public int? Modelo { get; set; }
        /// <summary>
        /// Qtty is a plain int, while Modelo is nullable.
        /// </summary>
        public int Qtty { get; set; }
        public StatusImpressaoEtiqueta? Status { get; set; }
    }
}
