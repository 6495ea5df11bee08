using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Config : Entity
    {
        public string ContratoMiniMercado { get; set; }
        public ConfigFinanceiro Financeiro { get; set; }
        /// <summary>
        /// A string, not DateTime; no format is enforced here.
        /// </summary>
        public string InicioReformaTributaria { get; set; }
        public bool ModoMiniMercado { get; set; }
        public string Tema { get; set; }
        public string UrlCapa { get; set; }
        public ConfigVarejo Varejo { get; set; }
    }
}
