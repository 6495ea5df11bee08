using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Imposto : Entity
    {
        public bool? AgregarAposDescontos { get; set; }
        public bool? AgregarAposEncargos { get; set; }
        public bool? AliquotaFixa { get; set; }
        /// <summary>
        /// Non-nullable float that reads 0 when unset; using it with the decimal fields needs an
        /// explicit cast.
        /// </summary>
        public float AliquotaPadrao { get; set; }
        public bool? Ativo { get; set; }
        public string Codigo { get; set; }
        public string Descricao { get; set; }
        public ImpostoIncidencia? Incidencia { get; set; }
        public string Nome { get; set; }
        public bool? TributarNaEntrada { get; set; }
        public bool? TributarNaLoja { get; set; }
        public bool? TributarNaSaida { get; set; }
        /// <summary>
        /// Non-nullable decimal, so an unset minimum is 0.
        /// </summary>
        public decimal ValorMinimoArrecadacao { get; set; }
    }
}
