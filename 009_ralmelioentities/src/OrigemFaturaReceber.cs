using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class OrigemFaturaReceber : Entity
    {
        /// <summary>
        /// Links a FaturaReceber to its generic origin object.
        /// </summary>
        public FaturaReceber Fatura { get; set; }
        public ObjetoGenerico Origem { get; set; }
    }
}
