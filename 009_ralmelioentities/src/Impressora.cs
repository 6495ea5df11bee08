using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Impressora : Entity
    {
        /// <summary>
        /// Nullable; a printer record may carry no date.
        /// </summary>
        public DateTime? Data { get; set; }
        public string Nome { get; set; }
    }
}
