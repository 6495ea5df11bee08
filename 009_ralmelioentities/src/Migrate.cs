/*
 * An Entity with an optional active flag, client key, extra text and environment type.
 */
using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Migrate : Entity
    {
        public bool? Ativo { get; set; }
        public string ChaveCliente { get; set; }
        public string InfoAdicional { get; set; }
        public MigrateTipoAmbiente? TipoAmbiente { get; set; }
    }
}
