using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ProdutoPack : Entity
    {
        /// <summary>
        /// Plain bool, so it reads false unless set.
        /// </summary>
        public bool PossuiPack { get; set; }
    }
}
