using System;

namespace ralmelio.entities
{
    /// <summary>
    /// One change to synchronise: the entity changed, what kind of change, and how it went.
    /// </summary>
    public partial class ItemChange<T>
    {
        public Guid? ID { get; set; }
        public Guid ClassID { get; set; }
        public ServicoIntegracaoOrigemDestino SyncIdentification { get; set; }
        public ChangeKind ChangeKind { get; set; }
        public Guid EntityID { get; set; }
        public string EntityCode { get; set; }
        public string EntityName { get; set; }
        public T Entity { get; set; }
        public StatusItemChange Status { get; set; }
        public StatusProcess StatusProcess { get; set; }
        public string ErrorMessage { get; set; }
        public string StackTrace { get; set; }
    }
}
