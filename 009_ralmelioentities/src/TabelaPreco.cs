using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class TabelaPreco : Base
    {
        public CanalVenda CanalVenda { get; set; }
        public float? PercentualSobreTabelaOrigem { get; set; }
        public Periodo Periodo { get; set; }
        public List<PrecoProduto> PrecosProdutos { get; set; }
        public List<PrecoServico> PrecosServicos { get; set; }
        /// <summary>
        /// Self-reference: TabelaOrigem points to another TabelaPreco, so tables can chain through
        /// it.
        /// </summary>
        public TabelaPreco TabelaOrigem { get; set; }
    }
}
