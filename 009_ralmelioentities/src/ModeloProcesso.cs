using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class ModeloProcesso : Entity
    {
        public bool? Ativo { get; set; }
        public Classe Classe { get; set; }
        public string Descricao { get; set; }
        public string Grupo { get; set; }
        public string Nome { get; set; }
        /// <summary>
        /// Parent and predecessor are the same type, so templates can form trees and chains;
        /// nothing here stops cycles, so recursive walks need a visited guard.
        /// </summary>
        public ModeloProcesso ProcessoPai { get; set; }
        public ModeloProcesso ProcessoPredecessor { get; set; }
        public int? Sequencia { get; set; }
        /// <summary>
        /// A single task template per process, nested as ModeloProcesso.ModeloTarefa.
        /// </summary>
        public ModeloProcesso.ModeloTarefa Tarefa { get; set; }

        public partial class ModeloTarefa : Entity
        {
            public CategoriaTarefa Categoria { get; set; }
            public string Corpo { get; set; }
            public Empresa Empresa { get; set; }
            /// <summary>
            /// Nullable whole hours, separate from the double Duracao in Previsao.
            /// </summary>
            public int? HorasPrevistas { get; set; }
            public string Nome { get; set; }
            public ModeloProcesso.ModeloTarefa.ModeloTarefaDuracao Previsao { get; set; }
            public Projeto Projeto { get; set; }
            public Usuario Responsavel { get; set; }
            public Usuario Solicitante { get; set; }

            public partial class ModeloTarefaDuracao : Entity
            {
                /// <summary>
                /// Duracao, InicioEm and TerminoEm are stored independently; nothing here derives
                /// one from the others.
                /// </summary>
                public double? Duracao { get; set; }
                public DateTime? InicioEm { get; set; }
                public DateTime? TerminoEm { get; set; }
            }
        }
    }
}
