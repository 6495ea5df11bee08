using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class BandeiraCartao : Base
    {
        public string CodigoAfiliacao { get; set; }
        public string CodigoFilial { get; set; }
        public int? DiaAcerto { get; set; }
        public int? DiasEntreParcelas { get; set; }
        public int? NumeroMaximoParcelas { get; set; }
        public List<ParcelamentoBandeiraCartao> Parcelamento { get; set; }
        /// <summary>
        /// PercentualTaxa is float, not decimal, so rates carry binary rounding. DiaAcerto and
        /// DiasEntreParcelas have no range enforced by this class.
        /// </summary>
        public float? PercentualTaxa { get; set; }
        public bool? PermiteParcelamento { get; set; }
        public BandeiraCartaoTipoOperacao? TipoOperacao { get; set; }
    }
}
