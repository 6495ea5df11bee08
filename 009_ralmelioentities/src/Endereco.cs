using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Endereco : Entity
    {
        public string Bairro { get; set; }
        public string Cep { get; set; }
        /// <summary>
        /// Cidade and Estado are independent references; nothing checks they match.
        /// </summary>
        public Cidade Cidade { get; set; }
        public Contato Contato { get; set; }
        public Guid Credentials { get; set; }
        public Empresa Empresa { get; set; }
        public Estado Estado { get; set; }
        /// <summary>
        /// Latitude and Longitude are separate double?, so one may be set without the other.
        /// </summary>
        public double? Latitude { get; set; }
        public string Linha1 { get; set; }
        public string Linha2 { get; set; }
        public string Linha3 { get; set; }
        public double? Longitude { get; set; }
        public Guid ModificadoPorID { get; set; }
        public string Nome { get; set; }
        public string Pais { get; set; }
        public EnderecoTipo? Tipo { get; set; }
    }
}
