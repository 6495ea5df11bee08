using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ItemComposicaoImposto : Entity
    {
        public bool? AgregarAposDescontos { get; set; }
        public bool? AgregarAposEncargos { get; set; }
        /// <summary>
        /// Double here, while ImpostoItemNotaFiscal stores its rate as float.
        /// </summary>
        public double? Aliquota { get; set; }
        public string CodigoBeneficiario { get; set; }
        public ComposticaoImposto ComposicaoImposto { get; set; }
        public Imposto Imposto { get; set; }
        public ImpostoIncidencia? Incidencia { get; set; }
        /// <summary>
        /// Non-nullable, unlike PercentualReducaoBase, so an unset rate reduction reads as 0.
        /// </summary>
        public double PercentualReducaoAliquota { get; set; }
        public double? PercentualReducaoBase { get; set; }
        public SituacaoTributaria SituacaoTributaria { get; set; }
        public string TextoLegal { get; set; }
    }
}
