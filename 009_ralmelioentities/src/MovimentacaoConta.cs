using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class MovimentacaoConta : Entity
    {
        public string Codigo { get; set; }
        public ContaContabil ContaContabil { get; set; }
        /// <summary>
        /// Credito and Debito are separate nullable columns; Saldo is stored as given, not computed
        /// from them here.
        /// </summary>
        public decimal? Credito { get; set; }
        public DateTime? CriadoEm { get; set; }
        public Usuario CriadoPor { get; set; }
        public DateTime? Data { get; set; }
        public decimal? Debito { get; set; }
        public string Historico { get; set; }
        public bool? IndicaAutomatico { get; set; }
        public bool? IndicaConciliado { get; set; }
        public DateTime? ModificadoEm { get; set; }
        public Usuario ModificadoPor { get; set; }
        /// <summary>
        /// Origin is held as an ObjetoGenerico rather than a typed reference, and it may be null.
        /// </summary>
        public ObjetoGenerico Origem { get; set; }
        public decimal? Saldo { get; set; }
    }
}
