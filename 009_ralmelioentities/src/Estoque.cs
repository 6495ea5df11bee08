using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Estoque : Entity
    {
        public Filial Filial { get; set; }
        public List<PosicaoEstoque> Posicoes { get; set; }
        public Produto Produto { get; set; }
        /// <summary>
        /// double? allows fractional quantities; null is distinct from zero.
        /// </summary>
        public double? Quantidade { get; set; }
        public Entrada UltimaEntrada { get; set; }
        public Saida UltimaSaida { get; set; }
        public Variante Variante { get; set; }
    }
}
