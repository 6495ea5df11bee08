using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ServicoIntegracaoOrigemDestino : Entity
    {
        public string Codigo { get; set; }
        /// <summary>
        /// The providers fill this from configprovider.RegisterNumber in every sync parameter.
        /// </summary>
        public int? RegistrosPacote { get; set; }
        public ServicoIntegracaoTipoOrigemDestino? Tipo { get; set; }
    }
}
