/*
 * Abstract generic base for entity data access whose two constructors hand the table name to Base,
 * then reject a blank one and store it in TableName.
 */
using System;
using ralmelio.entities;

namespace ralmelio.data
{
    public abstract class BaseRestrict<TEntity> : Base<TEntity> where TEntity : Entity
    {
        protected BaseRestrict(string tableName, SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(tableName, commandBuilder, syncTaskProvider)
        {
            // Null, empty or whitespace-only names throw ArgumentNullException, but only after the
            // base constructor has already received the name.
            if (String.IsNullOrWhiteSpace(tableName)) throw new ArgumentNullException("tableName");
            TableName = tableName;
        }

        /// <summary>
        /// Same validation and assignment, for callers that supply no command builder or sync task
        /// provider.
        /// </summary>
        protected BaseRestrict(string tableName)
            : base(tableName)
        {
            if (String.IsNullOrWhiteSpace(tableName)) throw new ArgumentNullException("tableName");
            TableName = tableName;
        }
    }
}
