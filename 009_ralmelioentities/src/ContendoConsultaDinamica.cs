using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ContendoConsultaDinamica : Entity
    {
        public ConsultaDinamica ConsultaDinamica { get; set; }
        public string Expressao { get; set; }
        public ConsultaDinamicaOperadorComparativo? OperadorComparativo { get; set; }
        /// <summary>
        /// Both operands are strings whatever the compared expression's type.
        /// </summary>
        public string Valor1 { get; set; }
        public string Valor2 { get; set; }
    }
}
