using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Servico : Base
    {
        /// <summary>
        /// Not initialized here, so Precos is null until assigned. Check it before iterating.
        /// </summary>
        public List<PrecoServico> Precos { get; set; }
    }
}
