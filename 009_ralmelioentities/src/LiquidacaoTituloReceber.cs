using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class LiquidacaoTituloReceber : Entity
    {
        public ContaContabil ContaLiquidacao { get; set; }
        public DateTime? Data { get; set; }
        public bool? IndicaAbatimento { get; set; }
        /// <summary>
        /// Nullable int, so a settlement need not carry a batch number.
        /// </summary>
        public int? Lote { get; set; }
        public MovimentacaoConta MovimentacaoConta { get; set; }
        public string Observacoes { get; set; }
        public LiquidacaoTituloTipo? Tipo { get; set; }
        public TituloReceber Titulo { get; set; }
        public decimal? Valor { get; set; }
    }
}
