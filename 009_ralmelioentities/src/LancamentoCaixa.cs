using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class LancamentoCaixa : Entity
    {
        /// <summary>
        /// Cancellation details live in a separate object; null means none is recorded.
        /// </summary>
        public LancamentoCaixaCancelamento Cancelamento { get; set; }
        public string Codigo { get; set; }
        public DateTime? Emissao { get; set; }
        public Filial Filial { get; set; }
        public string Historico { get; set; }
        public DateTime? LancadoEm { get; set; }
        public Vendedor OperadorCaixa { get; set; }
        /// <summary>
        /// The closing period is kept as free text, not as a date.
        /// </summary>
        public string PeriodoFechamento { get; set; }
        public Terminal Terminal { get; set; }
        public TipoLancamentoCaixa Tipo { get; set; }
        public decimal? Valor { get; set; }
    }
}
