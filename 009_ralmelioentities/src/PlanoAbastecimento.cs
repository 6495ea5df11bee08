using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class PlanoAbastecimento : Base
    {
        public Filial Filial { get; set; }
        public FiltrosQtdes? FiltroPlano { get; set; }
        public List<ItemPlanoAbastecimento> Itens { get; set; }
        /// <summary>
        /// TotalQtty is a non-nullable double, so it reads zero when unset.
        /// </summary>
        public double TotalQtty { get; set; }
    }
}
