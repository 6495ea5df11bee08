using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ItemVendaVarejoTroca : Entity
    {
        /// <summary>
        /// The referenced sale may be given by key string, by object, or both; either may be null.
        /// </summary>
        public string ChaveReferenciada { get; set; }
        public string Motivo { get; set; }
        public NotaFiscal NotaFiscalDevolucao { get; set; }
        public VendaVarejo VendaVarejoReferenciada { get; set; }
    }
}
