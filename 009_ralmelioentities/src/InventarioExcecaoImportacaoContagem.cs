using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class InventarioExcecaoImportacaoContagem : Entity
    {
        public string CodigoBarra { get; set; }
        public string Excecao { get; set; }
        /// <summary>
        /// Whole-number quantity, while ItemInventario holds its quantity as double.
        /// </summary>
        public int Quantidade { get; set; }
    }
}
