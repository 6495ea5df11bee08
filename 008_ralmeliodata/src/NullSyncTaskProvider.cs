using System;
using ralmelio;

namespace ralmelio.data
{
    /// <summary>
    /// Discards every sync task, for callers that need an ISyncTaskProvider but want no sync log.
    /// </summary>
    public class NullSyncTaskProvider : ISyncTaskProvider
    {
        public void InsertSyncTask(string tableName, SyncType syncType, Guid changedRowID)
        {
        }
    }
}
