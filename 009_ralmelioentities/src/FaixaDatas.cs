using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class FaixaDatas : Entity
    {
        /// <summary>
        /// Either bound may be null; nothing checks De precedes Ate.
        /// </summary>
        public DateTime? Ate { get; set; }
        public DateTime? De { get; set; }
    }
}
