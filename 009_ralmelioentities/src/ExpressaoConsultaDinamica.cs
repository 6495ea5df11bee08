using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ExpressaoConsultaDinamica : Entity
    {
        public ConsultaDinamica ConsultaDinamica { get; set; }
        public string Expressao { get; set; }
        public string Rotulo { get; set; }
        /// <summary>
        /// Nullable: a missing Sequencia is distinct from 0.
        /// </summary>
        public int? Sequencia { get; set; }
        public ConsultaDinamicaTipoExpressao? Tipo { get; set; }
    }
}
