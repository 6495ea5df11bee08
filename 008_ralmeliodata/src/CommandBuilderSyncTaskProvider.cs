using System;
using ralmelio;

namespace ralmelio.data
{
    /// <summary>
    /// Adds the sync-log insert to the caller's command builder as a fragment. It therefore runs
    /// inside the same built batch as the change it records, not as a separate statement.
    /// </summary>
    public class CommandBuilderSyncTaskProvider : ISyncTaskProvider
    {
        public CommandBuilderSyncTaskProvider(SQLCommandBuilder commandBuilder)
        {
            if (commandBuilder == null)
                throw new ArgumentNullException("commandBuilder");

            this.CommandBuilder = commandBuilder;
        }

        public SQLCommandBuilder CommandBuilder { get; set; }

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

            // A SyncType outside the three cases leaves the action empty rather than failing.
            if (string.IsNullOrWhiteSpace(tableName))
                throw new ArgumentNullException("tableName");

            var command = @"INSERT INTO [dbo].[logsync]([tablename], [dateincluded], [action], [guid], [content], [user], [processed])
                            VALUES('{0}', getdate(), '{1}', '{2}', null, user_name(), 0)";

            // Quotes in the table name are doubled for the SQL literal. The action is a fixed
            // letter, and a Guid's string form holds no quote.
            var assembly = string.Format(command, tableName.Replace("'", "''"), operation, changedRowID.ToString());

            this.CommandBuilder.AddConstantFragment(assembly);
        }
    }
}
