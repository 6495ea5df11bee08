using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class FeedbackConsumidor : Entity
    {
        public CampanhaCRM CampanhaCRM { get; set; }
        public Cliente Cliente { get; set; }
        public string Comentario { get; set; }
        /// <summary>
        /// Nullable, so a feedback can be stored with no creation time; readers must handle null.
        /// </summary>
        public DateTime? CriadoEm { get; set; }
        public Filial Filial { get; set; }
        public Produto Produto { get; set; }
        public Vendedor Vendedor { get; set; }
    }
}
