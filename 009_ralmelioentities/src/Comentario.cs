using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Comentario : Entity
    {
        /// <summary>
        /// Nullable int, so null stays distinct from a rating of 0.
        /// </summary>
        public int? Avaliacao { get; set; }
        public ObjetoGenerico Base { get; set; }
        public string Corpo { get; set; }
        public DateTime? CriadoEm { get; set; }
        public Usuario CriadoPor { get; set; }
        public ObjetoGenerico Por { get; set; }
    }
}
