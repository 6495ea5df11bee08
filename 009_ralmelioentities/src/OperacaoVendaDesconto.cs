using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class OperacaoVendaDesconto : Entity
    {
        /// <summary>
        /// All limits are nullable doubles, so null is distinct from a zero limit.
        /// </summary>
        public double? LimiteGerente { get; set; }
        public double? LimiteGerenteItem { get; set; }
        public double? LimiteVendedor { get; set; }
        public double? LimiteVendedorItem { get; set; }
        public double? PercentualPadrao { get; set; }
    }
}
