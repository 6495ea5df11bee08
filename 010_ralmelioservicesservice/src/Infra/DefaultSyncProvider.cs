using System;

namespace ralmelio.services.service.Infra
{
    /// <summary>
    ///     Provedor de sincronização que libera seus recursos: base de ApiSyncProvider e SqlSyncProvider.
    /// </summary>
    public abstract class DefaultSyncProvider<TEntity> : SyncProvider<TEntity>, IDisposable
        where TEntity : class
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
