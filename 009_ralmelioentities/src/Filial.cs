using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Filial : Entity
    {
        public bool? Ativa { get; set; }
        public string Codigo { get; set; }
        public string CodigoLoja { get; set; }
        public Empresa Empresa { get; set; }
        public bool? IndicaLoja { get; set; }
        /// <summary>
        /// Unlike the nullable Ativa and IndicaLoja, this flag is a plain bool and reads false when
        /// never set.
        /// </summary>
        public bool IndicaLojaAutonoma { get; set; }
        public Migrate Migrate { get; set; }
        public int? NivelAvaliacao { get; set; }
        public string Nome { get; set; }
        public OperacaoVenda OperacaoVenda { get; set; }
        /// <summary>
        /// Plain bool, so an unset value means negative stock is not allowed.
        /// </summary>
        public bool PermiteEstoqueNegativo { get; set; }
        public Sefaz Sefaz { get; set; }
        /// <summary>
        /// No initializer, so this list is null until assigned; check it before iterating.
        /// </summary>
        public List<Terminal> Terminais { get; set; }
    }
}
