using System;

namespace ralmelio.data
{
    public enum SyncType
    {
        Insert,
        Update,
        Delete
    }

    public interface ISyncTaskProvider
    {
        /// <summary>
        /// changedRowID names the row in tableName that the syncType change touched.
        /// </summary>
        void InsertSyncTask(string tableName, SyncType syncType, Guid changedRowID);
    }
}
