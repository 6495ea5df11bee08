using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Estado : Entity
    {
        /// <summary>
        /// String, so any leading zeros survive.
        /// </summary>
        public string CodigoIBGE { get; set; }
        public string Nome { get; set; }
        public Regiao Regiao { get; set; }
        public string Sigla { get; set; }
    }
}
