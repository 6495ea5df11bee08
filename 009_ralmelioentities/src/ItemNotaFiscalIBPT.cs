using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ItemNotaFiscalIBPT : Entity
    {
        /// <summary>
        /// Float rates, while IBPT stores them as double; copying from there needs an explicit,
        /// narrowing cast.
        /// </summary>
        public float AliquotaEstadual { get; set; }
        public float AliquotaMunicipal { get; set; }
        public float AliquotaNacional { get; set; }
        public decimal? Valor { get; set; }
    }
}
