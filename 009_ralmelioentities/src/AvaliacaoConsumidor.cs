using System;

namespace ralmelio.entities
{
    /// <summary>
    /// A consumer's rating of a seller, store, CRM campaign or product. Each kind passes itself
    /// to the visitor, which decides what else is written for it.
    /// </summary>
    public abstract partial class AvaliacaoConsumidor : Entity, IAvaliacaoConsumidorVisitable
    {
        public Avaliacao? Avaliacao { get; set; }
        public Cliente Cliente { get; set; } = new Cliente { Contato = new Contato() };
        public DateTime? CriadoEm { get; set; }

        public abstract void Accept(IAvaliacaoConsumidorVisitor visitor);
    }
}
