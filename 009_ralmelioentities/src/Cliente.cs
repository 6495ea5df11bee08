using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Cliente : Entity
    {
        public bool? Ativo { get; set; }
        /// <summary>
        /// Three separate block records; each may be null independently.
        /// </summary>
        public ClienteBloqueio BloqueioComercial { get; set; }
        public ClienteBloqueio BloqueioExpedicao { get; set; }
        public ClienteBloqueio BloqueioFaturamento { get; set; }
        public string Codigo { get; set; }
        public List<ComissaoEspecial> ComissoesEspeciais { get; set; }
        public CondicaoPagamento CondicaoPagamento { get; set; }
        public Contato Contato { get; set; }
        public Empresa Empresa { get; set; }
        public Filial Loja { get; set; }
        public int? NivelAvaliacao { get; set; }
        public string Nome { get; set; }
        public string NomeUsuario { get; set; }
        /// <summary>
        /// double? values; ValorLimiteCredito is decimal?, so combining them needs an explicit
        /// cast.
        /// </summary>
        public double? PercentualDesconto { get; set; }
        public double? PercentualDesconto1 { get; set; }
        public double? PercentualDesconto2 { get; set; }
        public double? PercentualDesconto3 { get; set; }
        public double? PercentualDesconto4 { get; set; }
        /// <summary>
        /// Representante and Vendedor are both Vendedor references and may differ.
        /// </summary>
        public Vendedor Representante { get; set; }
        /// <summary>
        /// Null, meaning not set, is distinct from false.
        /// </summary>
        public bool? SemCredito { get; set; }
        public string Senha { get; set; }
        public TabelaPreco TabelaPreco { get; set; }
        public TipoCliente Tipo { get; set; }
        public Transportadora Transportadora { get; set; }
        public VendaVarejo UltimaVendaVarejo { get; set; }
        public PedidoVarejo UltimoPedidoVarejo { get; set; }
        public decimal? ValorLimiteCredito { get; set; }
        public Vendedor Vendedor { get; set; }
    }
}
