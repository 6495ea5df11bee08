using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class CampanhaCRMExcecaoCodicaoPagamento : Entity
    {
        public CampanhaCRM CampanhaCRM { get; set; }
        public CondicaoPagamento CondicaoPagamento { get; set; }
        /// <summary>
        /// Only three level values exist here, against five on CampanhaCRM, so levels 4 and 5 have
        /// no exception value.
        /// </summary>
        public double ValorNivel1 { get; set; }
        public double ValorNivel2 { get; set; }
        public double ValorNivel3 { get; set; }
    }
}
