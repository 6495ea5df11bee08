using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Empresa : Base
    {
        /// <summary>
        /// Kept as a string; no format or check digits enforced here.
        /// </summary>
        public string CNPJ { get; set; }
        public string Categoria { get; set; }
        /// <summary>
        /// Cliente, Fornecedor and Transportadora links sit beside Indica* flags; nothing here
        /// keeps them consistent.
        /// </summary>
        public Cliente Cliente { get; set; }
        public Contato ContatoPrincipal { get; set; }
        public Guid Credentials { get; set; }
        public string Email { get; set; }
        public string EmailFinanceiro { get; set; }
        /// <summary>
        /// Billing and delivery addresses are held apart from the Enderecos list.
        /// </summary>
        public Endereco EnderecoCobranca { get; set; }
        public Endereco EnderecoEntrega { get; set; }
        public List<Endereco> Enderecos { get; set; }
        public Filial Filial { get; set; }
        public EmpresaFisco Fisco { get; set; }
        public Fornecedor Fornecedor { get; set; }
        /// <summary>
        /// Nullable flags: null is distinct from false.
        /// </summary>
        public bool? IndicaCliente { get; set; }
        public bool? IndicaContato { get; set; }
        public bool? IndicaFilial { get; set; }
        public bool? IndicaFornecedor { get; set; }
        public bool? IndicaMatriz { get; set; }
        public bool? IndicaRepresentante { get; set; }
        public bool? IndicaTransportadora { get; set; }
        public string InscricaoEstadual { get; set; }
        public Marca Marca { get; set; }
        /// <summary>
        /// Points to another Empresa, making the type self-referencing.
        /// </summary>
        public Empresa Matriz { get; set; }
        public Mercado? Mercado { get; set; }
        public NaturezaOperacao NaturezaOperacaoVenda { get; set; }
        public EmpresaNumeroEmpregados? NumeroEmpregados { get; set; }
        public string RazaoSocial { get; set; }
        public EmpresaReceitaAnual? ReceitaAnual { get; set; }
        public Vendedor Representante { get; set; }
        /// <summary>
        /// Two SerieNF references, set independently.
        /// </summary>
        public SerieNF SerieNFCE { get; set; }
        public SerieNF SerieNFE { get; set; }
        public string Setor { get; set; }
        public EmpresaTelefone Telefones { get; set; }
        public EmpresaTipoPropriedade? TipoPropriedade { get; set; }
        public Transportadora Transportadora { get; set; }
        public string WebSite { get; set; }
    }
}
