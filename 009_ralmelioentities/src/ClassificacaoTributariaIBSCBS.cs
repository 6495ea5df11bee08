using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ClassificacaoTributariaIBSCBS : Entity
    {
        /// <summary>
        /// Null is distinct from false.
        /// </summary>
        public bool? Ativo { get; set; }
        public string ClassificacaoTributaria { get; set; }
        public string Codigo { get; set; }
        public string Descricao { get; set; }
        public string DescricaoClassificacaoTributaria { get; set; }
        public bool? Diferimento { get; set; }
        public bool? Monofasica { get; set; }
        /// <summary>
        /// Non-nullable decimals default to 0, unlike the nullable flags above.
        /// </summary>
        public decimal ReducaoAliquotaCBS { get; set; }
        public decimal ReducaoAliquotaIBS { get; set; }
    }
}
