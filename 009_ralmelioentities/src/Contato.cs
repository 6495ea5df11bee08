using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Contato : Base
    {
        public DateTime? Aniversario { get; set; }
        public ContatoComercial Assistente { get; set; }
        public string CPF { get; set; }
        public string Cargo { get; set; }
        /// <summary>
        /// Cliente, Empresa and Fornecedor links sit beside the Indica* flags; nothing ties them
        /// together.
        /// </summary>
        public Cliente Cliente { get; set; }
        public string Conjuge { get; set; }
        public string Departamento { get; set; }
        public string Email { get; set; }
        public Empresa Empresa { get; set; }
        /// <summary>
        /// Billing and delivery addresses are separate references, apart from the Enderecos list.
        /// </summary>
        public Endereco EnderecoCobranca { get; set; }
        public Endereco EnderecoEntrega { get; set; }
        public List<Endereco> Enderecos { get; set; }
        public ContatoEstadoCivil? EstadoCivil { get; set; }
        public Fornecedor Fornecedor { get; set; }
        public ContatoFuncao? Funcao { get; set; }
        public ContatoGenero? Genero { get; set; }
        public ContatoComercial Gerente { get; set; }
        /// <summary>
        /// Nullable flags: null is distinct from false.
        /// </summary>
        public bool? IndicaCliente { get; set; }
        public bool? IndicaEmpresa { get; set; }
        public bool? IndicaFornecedor { get; set; }
        public bool? IndicaVendedor { get; set; }
        public DateTime? Nascimento { get; set; }
        public string NomeCompleto { get; set; }
        public string OrigemCadastro { get; set; }
        public string RG { get; set; }
        /// <summary>
        /// One ContatoTelefone groups all phone kinds, not a list.
        /// </summary>
        public ContatoTelefone Telefones { get; set; }
        public Vendedor Vendedor { get; set; }
        public string WebSite { get; set; }
    }
}
