using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ImpostoItemNotaFiscal : Entity
    {
        public bool? AgregarAposDescontos { get; set; }
        public bool? AgregarAposEncargos { get; set; }
        /// <summary>
        /// Aliquota is float while AliquotaBase, BaseCalculo and Valor are decimal; combining them
        /// needs explicit casts.
        /// </summary>
        public float? Aliquota { get; set; }
        public decimal? AliquotaBase { get; set; }
        public decimal? BaseCalculo { get; set; }
        public Imposto Imposto { get; set; }
        public ImpostoIncidencia? Incidencia { get; set; }
        public ItemNotaFiscal Item { get; set; }
        /// <summary>
        /// Float like Aliquota, and nullable, so an absent reduction is null rather than 0.
        /// </summary>
        public float? PercentualReducaoAliquota { get; set; }
        public SituacaoTributaria SituacaoTributaria { get; set; }
        public decimal? Valor { get; set; }
    }
}
