/*
 * Static helpers that open one SQL Server connection per call, run a command, and return rows as
 * case-insensitive dictionaries, a single scalar, or nothing. Two CreateInstance overloads build
 * the command: one inlines parameters into the text as quoted literals, and the other wraps the
 * query in a row_number page and binds real parameters. Each Execute method creates its command,
 * opens the connection, runs it and closes the connection in a finally block. The static Native
 * flag is shared by every caller and chooses which configured connection string all later calls
 * use.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace ralmelio.data
{
    public class Command
    {
        /// <summary>
        /// Setting this to true switches every later call to the NativeConnection string.
        /// </summary>
        public static bool Native;

        /// <summary>
        /// Accepts a comma-separated list of column names, each plain or bracketed and optionally
        /// dotted, each with an optional asc or desc. Anything else, such as a function call or
        /// extra statement text, fails the match.
        /// </summary>
        private static readonly Regex SortExpressionPattern = new Regex(
            @"^\s*(?:\[[^\]]+\]|[A-Za-z_]\w*)(?:\.(?:\[[^\]]+\]|[A-Za-z_]\w*))*(?:\s+(?:asc|desc))?(?:\s*,\s*(?:\[[^\]]+\]|[A-Za-z_]\w*)(?:\.(?:\[[^\]]+\]|[A-Za-z_]\w*))*(?:\s+(?:asc|desc))?)*\s*\z",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        public static string ConnectionString
        {
            get
            {
                var connectionString = (Native ?
                    System.Configuration.ConfigurationManager.ConnectionStrings["NativeConnection"].ConnectionString :
                    System.Configuration.ConfigurationManager.ConnectionStrings["DefaultConnection"].ConnectionString);

                // Adds language=us_english when the configured string sets no language, which
                // fixes the session language SQL Server uses to interpret dates and month names.
                if (!connectionString.ToLower().Contains("language"))
                    connectionString += ";language=us_english";

                return connectionString;
            }
        }

        public static SqlCommand CreateInstance(string commandText, params object[] parameters)
        {
            SqlConnection connection = new SqlConnection(ConnectionString);
            SqlCommand command = new SqlCommand(commandText, connection);
            // One hour, in seconds; the paged overload keeps the default of 30 seconds.
            command.CommandTimeout = 3600;

            // Counts down so that @p10 is replaced before @p1, whose text is a prefix of it. A
            // null becomes {i}null, which string.Format later turns into a bare null because a
            // null argument formats as empty. Other values become '{i}', and DateTime values get
            // the yyyy/MM/dd HH:mm format.
            for (int i = parameters.Length - 1; i >= 0; i--)
            {
                if (parameters[i] == null)
                    command.CommandText = command.CommandText.Replace("@p" + i.ToString(), "{" + i.ToString() + "}null");
                else
                {
                    command.CommandText = command.CommandText.Replace("@p" + i.ToString(), "'{" + i.ToString() + (parameters[i].GetType() == typeof(DateTime) ? ":yyyy/MM/dd HH:mm" : string.Empty) + "}'");
                }
            }

            // For example, "where Nome = @p0" with "O'Neil" becomes "where Nome = '{0}'" and then
            // "where Nome = 'O''Neil'". When parameters are passed, any other brace in the command
            // text is read as a format item.
            if (parameters.Length > 0)
                command.CommandText = string.Format(CultureInfo.InvariantCulture, command.CommandText, parameters.Select(p => p is string ? ((string)p).Replace("'", "''") : p).ToArray());

            return command;
        }

        public static SqlCommand CreateInstance(string commandText, string sortExpression, int skip, int take, params object[] parameters)
        {
            SqlConnection connection = new SqlConnection(ConnectionString);

            // An empty or rejected sort falls back to getdate(), which is constant within a
            // statement, so row order within the page is unspecified.
            if (string.IsNullOrWhiteSpace(sortExpression) || !SortExpressionPattern.IsMatch(sortExpression))
                sortExpression = sortExpression = "getdate()";

            // Rows are numbered over the sort, and the page keeps numbers skip+1 through
            // skip+take; for skip 20 and take 10 that is rows 21 to 30.
            commandText = string.Format(
                @"select *
                    from (
                        select row_number() over (order by {0}) as [row_number], *
                        from ({1}) as innercur
                        ) as cur
                    where [row_number] between @pageindex + 1 and @pageindex + @pagesize
                        order by [row_number]", sortExpression, commandText);

            SqlCommand command = new SqlCommand(commandText, connection);
            // This overload binds parameters as SqlParameters named @p0, @p1 and so on, and sends
            // null as DBNull.
            for (int i = 0; i < parameters.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i.ToString(), parameters[i] ?? DBNull.Value);
            }

            command.Parameters.AddWithValue("@pageindex", skip);
            command.Parameters.AddWithValue("@pagesize", take);

            return command;
        }

        public static void ExecuteNonQuery(string commandText, params object[] parameters)
        {
            SqlCommand command = CreateInstance(commandText, parameters);

            command.Connection.Open();
            try
            {
                command.ExecuteNonQuery();
            }
            finally
            {
                // The connection is closed even when execution throws.
                if (command.Connection.State == ConnectionState.Open)
                    command.Connection.Close();
            }

            command.Connection.Close();
        }

        public static object ExecuteScalar(string commandText, params object[] parameters)
        {
            SqlCommand command = CreateInstance(commandText, parameters);

            command.Connection.Open();
            object scalar = null;

            try
            {
                // ExecuteScalar returns the first column of the first row, or null when there are
                // no rows.
                scalar = command.ExecuteScalar();
            }
            finally
            {
                if (command.Connection.State == ConnectionState.Open)
                    command.Connection.Close();
            }

            return scalar;
        }

        public static List<Dictionary<string, object>> ExecuteReader(string commandText, params object[] parameters)
        {
            List<Dictionary<string, object>> data = new List<Dictionary<string, object>>();

            SqlCommand command = CreateInstance(commandText, parameters);

            try
            {
                command.Connection.Open();
                SqlDataReader reader = command.ExecuteReader();

                while (reader.Read())
                {
                    // Keys ignore case, so callers may use any casing of the column names. Two
                    // result columns with the same name make Add throw ArgumentException.
                    Dictionary<string, object> row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < reader.FieldCount; i++)
                        row.Add(reader.GetName(i), reader[i]);

                    data.Add(row);
                }

                reader.Close();
            }
            finally
            {
                if (command.Connection.State == ConnectionState.Open)
                    command.Connection.Close();
            }

            return data;
        }

        public static List<Dictionary<string, object>> ExecuteReader(string commandText, string sortExpression, int skip, int take, params object[] parameters)
        {
            List<Dictionary<string, object>> data = new List<Dictionary<string, object>>();

            // Uses the paged overload, so the sort expression is checked and the query is wrapped
            // before it runs.
            SqlCommand command = Command.CreateInstance(commandText, sortExpression, skip, take, parameters);

            command.Connection.Open();

            try
            {
                SqlDataReader reader = command.ExecuteReader();

                while (reader.Read())
                {
                    Dictionary<string, object> row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < reader.FieldCount; i++)
                        row.Add(reader.GetName(i), reader[i]);

                    data.Add(row);
                }

                reader.Close();
            }
            finally
            {
                if (command.Connection.State == ConnectionState.Open)
                    command.Connection.Close();
            }

            return data;
        }
    }
}
