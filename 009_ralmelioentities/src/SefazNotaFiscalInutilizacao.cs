using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class SefazNotaFiscalInutilizacao : Entity
    {
        /// <summary>
        /// Nullable, so an unset date stays null instead of DateTime.MinValue.
        /// </summary>
        public DateTime? Data { get; set; }
        public string Motivo { get; set; }
        public string Protocolo { get; set; }
        public string XMLBase64 { get; set; }
    }
}
