using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Parametro : Entity
    {
        public string Codigo { get; set; }
        public DateTime? CriadoEm { get; set; }
        public Usuario CriadoPor { get; set; }
        public string Descricao { get; set; }
        public DateTime? ModificadoEm { get; set; }
        public Usuario ModificadoPor { get; set; }
        public string Nome { get; set; }
        public string Tipo { get; set; }
        /// <summary>
        /// Valor is typed object, so readers must cast it to the expected type before use.
        /// </summary>
        public object Valor { get; set; }
    }
}
