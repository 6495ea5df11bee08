using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class OperacaoVendaPermissao : Entity
    {
        /// <summary>
        /// Each permission is a nullable bool, so unset differs from an explicit false.
        /// </summary>
        public bool? AlterarDesconto { get; set; }
        public bool? AlterarPreco { get; set; }
        public bool? AlterarTabelaPreco { get; set; }
        public bool? CadastrarCliente { get; set; }
        public bool? FormaMista { get; set; }
    }
}
