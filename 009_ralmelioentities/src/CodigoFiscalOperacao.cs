using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class CodigoFiscalOperacao : Entity
    {
        public bool? Ativo { get; set; }
        public string Codigo { get; set; }
        /// <summary>
        /// Return codes are plain strings; this class does not check them against Codigo.
        /// </summary>
        public string CodigoRetornoDevolucao { get; set; }
        public string CodigoRetornoSimbolico { get; set; }
        public string Descricao { get; set; }
        public bool? GerarFinanceiro { get; set; }
        public string Nome { get; set; }
        public IndicadorTipoMovimentacao? TipoMovimentacao { get; set; }
    }
}
