using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ConsultaDinamica : Entity
    {
        /// <summary>
        /// Contendo and Expressoes items hold a ConsultaDinamica back-reference this class doesn't
        /// set.
        /// </summary>
        public List<ContendoConsultaDinamica> Contendo { get; set; }
        public List<ExpressaoConsultaDinamica> Expressoes { get; set; }
        public List<OrdemConsultaDinamica> Ordem { get; set; }
        public Rota Rota { get; set; }
        public string Titulo { get; set; }
        public string View { get; set; }
    }
}
