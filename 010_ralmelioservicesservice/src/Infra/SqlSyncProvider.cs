using ralmelio.entities;

namespace ralmelio.services.service.Infra
{
    /// <summary>
    ///     Implementação de provedor de sincronização.
    /// </summary>
    public abstract class SqlSyncProvider<TEntity> : DefaultSyncProvider<TEntity> 
        where TEntity : class
    {
    }
}
