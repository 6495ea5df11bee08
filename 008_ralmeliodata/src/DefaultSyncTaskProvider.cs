using System;
using ralmelio;

namespace ralmelio.data
{
    /// <summary>
    /// Writes the sync-log row at once, through its own parameterized command and outside any
    /// builder batch. The table name is stored upper-cased, whereas the builder-based provider
    /// keeps its case.
    /// </summary>
    public class DefaultSyncTaskProvider : ISyncTaskProvider
    {
        public void InsertSyncTask(string tableName, SyncType syncType, Guid changedRowID)
        {
            string operation = string.Empty;

            switch (syncType)
            {
                case SyncType.Insert:
                    operation = "I";
                    break;
                case SyncType.Update:
                    operation = "U";
                    break;
                case SyncType.Delete:
                    operation = "D";
                    break;
            }

            // An unmatched SyncType passes this check and stores an empty action.
            if (string.IsNullOrWhiteSpace(tableName))
                throw new ArgumentNullException("tableName");

            var command = @"INSERT INTO [dbo].[logsync]([tablename], [dateincluded], [action], [guid], [content], [user], [processed])
                            VALUES(@p0, getdate(), @p1, @p2, null, user_name(), 0)";

            Command.ExecuteNonQuery(command, new object[] { tableName.ToUpper(), operation, changedRowID });
        }
    }
}
