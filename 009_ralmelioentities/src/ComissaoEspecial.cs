using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ComissaoEspecial : Entity
    {
        public Cliente Cliente { get; set; }
        /// <summary>
        /// double? rates; null means unset, which differs from zero commission.
        /// </summary>
        public double? Comissao { get; set; }
        public double? ComissaoGerente { get; set; }
        public Guid Credentials { get; set; }
        public Vendedor Representante { get; set; }
    }
}
