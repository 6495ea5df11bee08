using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class CarteiraCobrancaCedente : Entity
    {
        public bool? Aceite { get; set; }
        public bool? Ativo { get; set; }
        public string Codigo { get; set; }
        public string Endereco { get; set; }
        public string Especie { get; set; }
        public string InstrucaoBancaria { get; set; }
        public string Nome { get; set; }
        /// <summary>
        /// Prazo has no unit or range enforced here. Aceite and Ativo are nullable, so null is a
        /// third state.
        /// </summary>
        public int? Prazo { get; set; }
    }
}
