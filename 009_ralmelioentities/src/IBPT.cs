using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class IBPT : Entity
    {
        /// <summary>
        /// The four rates are non-nullable doubles that read 0 when unset, while ItemNotaFiscalIBPT
        /// holds its rates as float.
        /// </summary>
        public double AliquotaEstadual { get; set; }
        public double AliquotaImportado { get; set; }
        public double AliquotaMunicipal { get; set; }
        public double AliquotaNacional { get; set; }
        public string Chave { get; set; }
        public string Codigo { get; set; }
        public string Descricao { get; set; }
        public Estado Estado { get; set; }
        /// <summary>
        /// Non-nullable and defaults to 0, while Tipo is nullable.
        /// </summary>
        public int Ex { get; set; }
        public string Fonte { get; set; }
        public Periodo Periodo { get; set; }
        public int? Tipo { get; set; }
        public string Versao { get; set; }
    }
}
