using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class PeriodoEntrega : Entity
    {
        /// <summary>
        /// Data and Limite are nullable, and no ordering between them is enforced here.
        /// </summary>
        public DateTime? Data { get; set; }
        public DateTime? Limite { get; set; }
    }
}
