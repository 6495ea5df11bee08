using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class EndPoint : Entity
    {
        /// <summary>
        /// Plain strings; no format or presence is enforced here.
        /// </summary>
        public string ChaveAcesso { get; set; }
        public string ChaveSecreta { get; set; }
        public string EnderecoAcesso { get; set; }
    }
}
