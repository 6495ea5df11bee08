using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class NCM : Entity
    {
        /// <summary>
        /// Nullable double, so an NCM may have no IPI rate.
        /// </summary>
        public double? AliquotaIPI { get; set; }
        public bool? Ativo { get; set; }
        public string Codigo { get; set; }
        public string Descricao { get; set; }
        public string Nome { get; set; }
    }
}
