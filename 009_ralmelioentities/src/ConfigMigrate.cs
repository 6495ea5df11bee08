using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ConfigMigrate : Entity
    {
        public bool? Ativo { get; set; }
        /// <summary>
        /// Nullable flags: null is distinct from an explicit false.
        /// </summary>
        public bool? HabilitarAuditoria { get; set; }
        public MigrateTipoAmbiente? TipoAmbiente { get; set; }
    }
}
