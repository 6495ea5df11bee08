using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Terminal : Entity
    {
        public string Apelido { get; set; }
        public string Codigo { get; set; }
        public Filial Filial { get; set; }
        public string IP { get; set; }
        /// <summary>
        /// The three Indica flags are nullable and independent of each other. IP is a plain string.
        /// </summary>
        public bool? IndicaTerminalConsultaCliente { get; set; }
        public bool? IndicaTerminalConsultaProduto { get; set; }
        public bool? IndicaTerminalPreVenda { get; set; }
    }
}
