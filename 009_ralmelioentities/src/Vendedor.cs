using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Vendedor : Entity
    {
        public bool? Ativo { get; set; }
        public List<ComissaoEspecial> ComissoesEspeciais { get; set; }
        public Contato Contato { get; set; }
        public Empresa Empresa { get; set; }
        public Filial Filial { get; set; }
        /// <summary>
        /// Gerente is another Vendedor, so managers are held in the same type.
        /// </summary>
        public Vendedor Gerente { get; set; }
        public bool? IndicaCaixa { get; set; }
        public bool? IndicaGerente { get; set; }
        public int? NivelAvaliacao { get; set; }
        /// <summary>
        /// Percentages here are double, while Transito and VendaVarejo store theirs as float.
        /// </summary>
        public double? PercentualComissao { get; set; }
        public double? PercentualComissaoGerente { get; set; }
        public bool? PossuiAcessoGerencial { get; set; }
        public string Senha { get; set; }
    }
}
