using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class NotaFiscalSAT : Entity
    {
        public string NumeroEquipamento { get; set; }
        /// <summary>
        /// QuantidadeFalhas is a non-nullable int, so it reads zero when unset.
        /// </summary>
        public int QuantidadeFalhas { get; set; }
    }
}
