using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class PedidoAtacadoDesconto : Entity
    {
        public double PercentualComercial { get; set; }
        public double PercentualCondicaoPagamento { get; set; }
        public double PercentualProgressivo { get; set; }
        /// <summary>
        /// Four numbered progressive percentages sit beside PercentualProgressivo. All of them are
        /// non-nullable doubles, so they read zero when unset.
        /// </summary>
        public double PercentualProgressivo1 { get; set; }
        public double PercentualProgressivo2 { get; set; }
        public double PercentualProgressivo3 { get; set; }
        public double PercentualProgressivo4 { get; set; }
        public double PercentualTotalItens { get; set; }
        public TipoDescontoProgressivo TipoDescontoProgressivo { get; set; }
    }
}
