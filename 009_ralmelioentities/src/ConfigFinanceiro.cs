using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ConfigFinanceiro : Entity
    {
        public ConfigMigrate Migrate { get; set; }
        /// <summary>
        /// float? rates, so null stays distinct from 0.
        /// </summary>
        public float? PercentualJurosMoraDia { get; set; }
        public float? PercentualMulta { get; set; }
    }
}
