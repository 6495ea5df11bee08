using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class VolumeNotaFiscal : Entity
    {
        public string Marca { get; set; }
        /// <summary>
        /// Quantidade is a nullable double; Tipo and Marca are free strings.
        /// </summary>
        public double? Quantidade { get; set; }
        public string Tipo { get; set; }
    }
}
