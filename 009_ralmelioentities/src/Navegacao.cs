using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Navegacao : Entity
    {
        /// <summary>
        /// Ativo is nullable, so callers testing it must treat null apart from false.
        /// </summary>
        public bool? Ativo { get; set; }
        public string Descricao { get; set; }
        public string Grupo { get; set; }
        public string MaterialIcon { get; set; }
        public string Modulo { get; set; }
        public string ModuloPrincipal { get; set; }
        public string Nome { get; set; }
        /// <summary>
        /// Rota is a reference and may be null.
        /// </summary>
        public Rota Rota { get; set; }
        public string SequenciaEstruturada { get; set; }
        public string Tipo { get; set; }
    }
}
