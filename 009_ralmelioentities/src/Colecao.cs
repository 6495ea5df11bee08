using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Colecao : Base
    {
        /// <summary>
        /// Each of these references is null until assigned.
        /// </summary>
        public CanalVenda CanalVenda { get; set; }
        public Periodo Periodo { get; set; }
        public Temporada Temporada { get; set; }
    }
}
