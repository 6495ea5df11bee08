using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class SimilaridadeProduto : Entity
    {
        public Produto Produto { get; set; }
        /// <summary>
        /// Links two Produto records, and either reference may be null until assigned.
        /// </summary>
        public Produto Similar { get; set; }
    }
}
