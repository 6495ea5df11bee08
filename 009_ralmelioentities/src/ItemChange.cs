using System;
using System.Collections.Generic;
using System.Linq;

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

/// <summary>In the global namespace, as ConversionExtensionMethods: the sync controllers share no other using.</summary>
public static class ItemChangeExtensionMethods
{
    /// <summary>
    /// The changes a GetTakeAsync batch hands on: those whose entity loaded, and deletions, which go
    /// out with a null Entity for the runner to post to its delete address. The rest are left out.
    /// </summary>
    public static IEnumerable<ralmelio.entities.ItemChange<T>> ToSync<T>(this IEnumerable<ralmelio.entities.ItemChange<T>> changes) =>
        changes.Where(obj => obj.Entity != null || obj.ChangeKind == ralmelio.entities.ChangeKind.Excluir);
}
