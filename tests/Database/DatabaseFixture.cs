using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ralmelio.tests.Database
{
    /// <summary>
    /// Applies 008_ralmeliodata/Database (apply.sh) to the database the test configuration's
    /// DefaultConnection names, through the SQL Server stand-in, once per run: the database is made
    /// afresh unless it was already made from the same scripts.
    /// </summary>
    public class DatabaseFixture
    {
        /// <summary>The administrator the seed creates (user "admin").</summary>
        public static readonly Guid Administrador = new Guid("2C5C3B5E-5A7A-4C61-9C39-6E1D5F0A0002");

        public DatabaseFixture()
        {
            var connection = new SqlConnectionStringBuilder(ralmelio.data.Command.ConnectionString);
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "008_ralmeliodata", "Database", "apply.sh")))
                dir = dir.Parent;
            if (dir == null) throw new InvalidOperationException("008_ralmeliodata/Database/apply.sh not found above " + AppDomain.CurrentDomain.BaseDirectory);

            var info = new ProcessStartInfo("bash")
            {
                Arguments = $"\"{Path.Combine(dir.FullName, "008_ralmeliodata", "Database", "apply.sh")}\" --if-changed \"{connection.InitialCatalog}\" \"{connection.DataSource}\"",
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (var process = Process.Start(info))
            {
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException("apply.sh failed: " + output + error.Result);
            }
            SqlConnection.ClearAllPools();
        }
    }

    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
    }
}
