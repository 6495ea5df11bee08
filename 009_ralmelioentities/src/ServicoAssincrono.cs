using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ServicoAssincrono : Entity
    {
        public bool? Ativo { get; set; }
        public string Codigo { get; set; }
        public DateTime? CriadoEm { get; set; }
        public string Descricao { get; set; }
        /// <summary>
        /// Execucao groups the Diaria, Erro, Frequencia and Intervalo settings. It is null until
        /// assigned.
        /// </summary>
        public ServicoAssincronoExecucao Execucao { get; set; }
        public string Nome { get; set; }
        public string NomeAssembly { get; set; }
        public EventoServicoAssincrono UltimoEvento { get; set; }
    }
}
