using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ProdutoNota : Entity
    {
        /// <summary>
        /// Three free-text note fields, any of which may be null.
        /// </summary>
        public string Garantia { get; set; }
        public string Gerais { get; set; }
        public string Tecnicas { get; set; }
    }
}
