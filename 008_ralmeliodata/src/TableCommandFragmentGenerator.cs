using System;
using ralmelio.entities;

namespace ralmelio.data
{
    /// <summary>
    /// Builds one INSERT, UPDATE or DELETE for a table from its DataQuery.
    /// </summary>
    public class TableCommandFragmentGenerator : ICommandFragmentGenerator
    {
        public TableCommandFragmentGenerator(string tableName, ChangeKind changeKind)
        {
            if (string.IsNullOrWhiteSpace(tableName))
                throw new ArgumentNullException("tableName");

            this.DataQuery = new DataQuery(tableName);
            this.ChangeKind = changeKind;
        }

        /// <summary>
        /// SQL is generated at Build time, not when the fragment is added. Columns and where items
        /// added to DataQuery after AddTableFragment are therefore included. Any ChangeKind other
        /// than appending or removing produces an UPDATE.
        /// </summary>
        public string GenerateCommandFragment()
        {
            string command = string.Empty;

            switch (this.ChangeKind)
            {
                case ChangeKind.AppendingItem:
                    command = this.DataQuery.InsertString();
                    break;
                case ChangeKind.RemovingItem:
                    command = this.DataQuery.DeleteString();
                    break;
                default:
                    command = this.DataQuery.UpdateString();
                    break;
            }

            return command;
        }

        public DataQuery DataQuery { get; private set; }

        public ChangeKind ChangeKind { get; private set; }
    }
}
