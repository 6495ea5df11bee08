using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class LiquidacaoChequePagar : Entity
    {
        /// <summary>
        /// The return reason code is held as text.
        /// </summary>
        public string AlineaDevolucao { get; set; }
        public ChequePagar Cheque { get; set; }
        public ContaContabil ContaLiquidacao { get; set; }
        public DateTime? CriadoEm { get; set; }
        public Usuario CriadoPor { get; set; }
        public DateTime? Data { get; set; }
        public DateTime? ModificadoEm { get; set; }
        public Usuario ModificadoPor { get; set; }
        public MovimentacaoConta MovimentacaoConta { get; set; }
        public string Observacoes { get; set; }
        public LiquidacaoChequeTipo? Tipo { get; set; }
        public decimal? Valor { get; set; }
    }
}
