using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ComposticaoImposto : Base
    {
        public ComposicaoImpostoAlteracao Alteracao { get; set; }
        public ComposticaoImpostoCriterios Criterios { get; set; }
        /// <summary>
        /// Null is distinct from an empty list of items.
        /// </summary>
        public List<ItemComposicaoImposto> Itens { get; set; }
        public Periodo Vigencia { get; set; }
    }
}
