using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class SefazNotaFiscalCancelamento : Entity
    {
        public string Chave { get; set; }
        public DateTime? DataAutorizacao { get; set; }
        /// <summary>
        /// Nullable bool, so null is a third state besides true and false.
        /// </summary>
        public bool? IndicaArmazenadoNaNuvem { get; set; }
        public string Motivo { get; set; }
        public string Protocolo { get; set; }
        public string XMLBase64 { get; set; }
    }
}
