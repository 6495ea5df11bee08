using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ItemConferenciaPedidoAbastecimento : Entity
    {
        public bool? Conferido { get; set; }
        public DateTime? DataConferido { get; set; }
        public PedidoAbastecimento PedidoAbastecimento { get; set; }
        public Produto Produto { get; set; }
        public double? Quantidade { get; set; }
        public double? QuantidadeCancelada { get; set; }
        /// <summary>
        /// Non-nullable, so it reads 0 when unset; Quantidade and QuantidadeCancelada are nullable.
        /// </summary>
        public double QuantidadeOriginal { get; set; }
    }
}
