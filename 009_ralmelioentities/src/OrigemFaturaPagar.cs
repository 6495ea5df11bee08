using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class OrigemFaturaPagar : Entity
    {
        /// <summary>
        /// Links a FaturaPagar to its generic origin object, with a change kind.
        /// </summary>
        public ChangeKind ChangeKind { get; set; }
        public FaturaPagar Fatura { get; set; }
        public ObjetoGenerico Origem { get; set; }
    }
}
