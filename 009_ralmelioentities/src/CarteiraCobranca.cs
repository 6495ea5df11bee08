using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class CarteiraCobranca : Entity
    {
        /// <summary>
        /// Banco lists its Carteiras and each carteira points back to Banco, a cycle that any
        /// recursive copy or serializer must handle.
        /// </summary>
        public Banco Banco { get; set; }
        public CarteiraCobrancaCedente Cedente { get; set; }
        public string Codigo { get; set; }
        public ContaContabil ContaCorrente { get; set; }
        public CarteiraCobrancaTarifa Tarifa { get; set; }
    }
}
