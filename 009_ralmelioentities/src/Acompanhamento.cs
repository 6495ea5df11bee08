using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Acompanhamento : Entity
    {
        /// <summary>
        /// Acao, Correcao and Previsao are nested entity types. Anterior points to another
        /// Acompanhamento, so entries can form a chain.
        /// </summary>
        public Acompanhamento.AcompanhamentoAcao Acao { get; set; }
        public Acompanhamento Anterior { get; set; }
        public ObjetoGenerico Base { get; set; }
        public string Corpo { get; set; }
        public Acompanhamento.AcompanhamentoCorrecao Correcao { get; set; }
        public DateTime? CriadoEm { get; set; }
        public Usuario CriadoPor { get; set; }
        public Usuario De { get; set; }
        /// <summary>
        /// The Indica flags are nullable, so null is a third state alongside true and false.
        /// </summary>
        public bool? IndicaConcluido { get; set; }
        public bool? IndicaCorrigido { get; set; }
        public bool? IndicaInterno { get; set; }
        public string Log { get; set; }
        public Acompanhamento.AcompanhamentoPrevisao Previsao { get; set; }
        public Prioridade? Prioridade { get; set; }
        public Usuario Responsavel { get; set; }
        /// <summary>
        /// Sequencia is nullable, so null is distinct from zero.
        /// </summary>
        public int? Sequencia { get; set; }
        public ClasseStatus Status { get; set; }

        public partial class AcompanhamentoAcao : Entity
        {
            public int? Codigo { get; set; }
            public string Nome { get; set; }
        }

        public partial class AcompanhamentoCorrecao : Entity
        {
            public DateTime? Em { get; set; }
            public Usuario Por { get; set; }
        }

        public partial class AcompanhamentoPrevisao : Entity
        {
            public DateTime? InicioEm { get; set; }
            public DateTime? TerminoEm { get; set; }
        }
    }
}
