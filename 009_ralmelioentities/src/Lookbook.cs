using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Lookbook : Base
    {
        public Colecao Colecao { get; set; }
        /// <summary>
        /// Each Look also points back through its own Lookbook property; nothing here keeps the two
        /// sides in step.
        /// </summary>
        public List<Look> Looks { get; set; }
        public Marca Marca { get; set; }
    }
}
