using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Variante : Entity
    {
        public bool? Ativa { get; set; }
        public string Codigo { get; set; }
        /// <summary>
        /// Four separate nullable costs. Midias is null until assigned.
        /// </summary>
        public decimal? Custo1 { get; set; }
        public decimal? Custo2 { get; set; }
        public decimal? Custo3 { get; set; }
        public decimal? Custo4 { get; set; }
        public List<MidiaProduto> Midias { get; set; }
        public string Nome { get; set; }
        public Periodo PeriodoVendas { get; set; }
        public Produto Produto { get; set; }
        public VarianteBasica VarianteBasica { get; set; }
    }
}
