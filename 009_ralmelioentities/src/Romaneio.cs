using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Romaneio : Base
    {
        public string CodigoOrigem { get; set; }
        public DateTime? Emissao { get; set; }
        public Filial Filial { get; set; }
        public List<ItemRomaneio> Itens { get; set; }
        /// <summary>
        /// Quantidade is a single nullable double, separate from the per-item values in Itens.
        /// </summary>
        public double? Quantidade { get; set; }
        public RomaneioStatus? Status { get; set; }
        public TabelaPreco TabelaPreco { get; set; }
        public IndicadorTipoMovimentacao? Tipo { get; set; }
        /// <summary>
        /// Unlike Tipo and TipoOrigem, TipoEntradaSaida carries no nullable marker.
        /// </summary>
        public TipoEntradaSaida TipoEntradaSaida { get; set; }
        public RomaneioTipoOrigem? TipoOrigem { get; set; }
    }
}
