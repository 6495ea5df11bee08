using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Tarefa : Base
    {
        public CategoriaTarefa Categoria { get; set; }
        public Chamado Chamado { get; set; }
        public Contato Contato { get; set; }
        public string Corpo { get; set; }
        public Demanda Demanda { get; set; }
        public Empresa Empresa { get; set; }
        public int? HorasPrevistas { get; set; }
        public ObjetoContrato ObjetoContrato { get; set; }
        public ObjetoGenerico ObjetoRelacionado { get; set; }
        public Tarefa Predecessora { get; set; }
        public Projeto Projeto { get; set; }
        /// <summary>
        /// Selected is a plain bool that reads false when unset, unlike the nullable fields around
        /// it.
        /// </summary>
        public bool Selected { get; set; }
        public Usuario Solicitante { get; set; }
        /// <summary>
        /// SubTarefas, TarefaPai and Predecessora all reference Tarefa, so tasks can nest.
        /// SubTarefas stays null until assigned.
        /// </summary>
        public List<Tarefa> SubTarefas { get; set; }
        public Tarefa TarefaPai { get; set; }
    }
}
