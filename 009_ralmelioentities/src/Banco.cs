using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Banco : Base
    {
        public List<CarteiraCobranca> Carteiras { get; set; }
        /// <summary>
        /// Credentials is a non-nullable Guid, so it always holds some value, while Tipo may be
        /// null.
        /// </summary>
        public Guid Credentials { get; set; }
        public BancoTipo? Tipo { get; set; }
    }
}
