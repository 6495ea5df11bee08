using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class PedidoAbastecimento : Base
    {
        public Usuario Conferente { get; set; }
        public DateTime? DataAbastecimento { get; set; }
        public DateTime? DataConclusao { get; set; }
        public Filial Filial { get; set; }
        public Filial FilialOrigem { get; set; }
        public List<ItemPedidoAbastecimento> Itens { get; set; }
        public List<ItemConferenciaPedidoAbastecimento> ItensConferencia { get; set; }
        public PlanoAbastecimento PlanoAbastecimento { get; set; }
        /// <summary>
        /// QuantidadeConferida, TotalConferencia and TotalQtty are non-nullable doubles, so they
        /// read zero when unset.
        /// </summary>
        public double QuantidadeConferida { get; set; }
        /// <summary>
        /// Status is nullable, so null is a state distinct from any status value.
        /// </summary>
        public StatusPedidoAbastecimento? Status { get; set; }
        public double TotalConferencia { get; set; }
        public double TotalQtty { get; set; }
    }
}
