using System.Collections.Generic;
using System.Linq;
using System.Text;
using ralmelio.entities;

namespace ralmelio.data
{
    /// <summary>
    /// Joins fragments into one batch in the order they were added. That order is the order the
    /// statements execute.
    /// </summary>
    public class SQLCommandBuilder
    {
        public SQLCommandBuilder()
        {
            this.CommandFragments = new List<ICommandFragmentGenerator>();
            this.WrapCommandInsideTransaction = true;
            this.ParametersList = new List<object>();
        }

        public List<ICommandFragmentGenerator> CommandFragments { get; private set; }

        public bool WrapCommandInsideTransaction { get; set; }

        public List<object> ParametersList { get; private set; }

        public string Build()
        {
            // With no fragments, the result is an empty string, not an empty transaction.
            if (!this.CommandFragments.Any())
                return string.Empty;

            StringBuilder sb = new StringBuilder();

            // When wrapping is on, an error in any fragment rolls back all of them. The message is
            // re-raised with severity 16, so the caller receives an error rather than a silent
            // rollback.
            if (this.WrapCommandInsideTransaction)
            {
                sb.AppendLine("BEGIN TRY");
                sb.AppendLine("  BEGIN TRANSACTION");
            }

            foreach (ICommandFragmentGenerator fragmentGenerator in this.CommandFragments)
            {
                sb.AppendLine("    " + fragmentGenerator.GenerateCommandFragment());
                sb.AppendLine();
            }

            if (this.WrapCommandInsideTransaction)
            {
                sb.AppendLine("  COMMIT");
                sb.AppendLine("END TRY");
                sb.AppendLine("BEGIN CATCH");
                sb.AppendLine("  ROLLBACK;");
                sb.AppendLine("  DECLARE @ErrorMessage NVARCHAR(4000);");
                sb.AppendLine("  SET @ErrorMessage = ERROR_MESSAGE();");
                sb.AppendLine("  RAISERROR (@ErrorMessage, 16, 1);");
                sb.AppendLine("END CATCH");
            }

            return sb.ToString();
        }

        public ICommandFragmentGenerator AddConstantFragment(string commandFragment)
        {
            this.CommandFragments.Add(new ConstantCommandFragmentGenerator(commandFragment));
            // Returns the generator just added, which is always the last item in the list.
            return this.CommandFragments.Last();
        }

        public TableCommandFragmentGenerator AddTableFragment(string tableName, ChangeKind changeKind)
        {
            TableCommandFragmentGenerator fragmentGenerator = new TableCommandFragmentGenerator(tableName, changeKind);
            this.CommandFragments.Add(fragmentGenerator);
            return fragmentGenerator;
        }
        
        /// <summary>
        /// Only the fragments are removed. ParametersList and WrapCommandInsideTransaction keep
        /// their values.
        /// </summary>
        public void Clear()
        {
            this.CommandFragments.Clear();
        }
    }
}
