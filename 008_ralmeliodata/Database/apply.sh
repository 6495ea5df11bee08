#!/usr/bin/env bash
# Applies the ralmelio schema and seed (01-tables.sql ... 05-seed.sql beside this script) to a fresh
# database through the SQL Server stand-in (stubs/sqlserver), batch by batch (batches end at a
# line holding only GO), with Mono's System.Data.SqlClient, as the product itself connects.
#   008_ralmeliodata/Database/apply.sh [--if-changed] <database> [data source]
# The database records the SHA-1 of the scripts it was made from (extended property
# ralmelio.Database); with --if-changed a database made from these same scripts is left as it is.
# The database is dropped when it exists and created again (from master), then every batch is sent;
# the exit status is 1 when any batch failed. The data source defaults to the stand-in on
# 127.0.0.1,14330, which is started (stubs/sqlserver/start.sh) when nothing answers there.
set -euo pipefail
HERE=$(cd "$(dirname "$0")" && pwd)
ROOT=$(cd "$HERE/../.." && pwd)
IFCHANGED=
if [ "${1:-}" = "--if-changed" ]; then IFCHANGED=1; shift; fi
DB=${1:?usage: apply.sh [--if-changed] <database> [data source]}
DS=${2:-127.0.0.1,14330}
OUT=$ROOT/.run/dbapply

if [ "$DS" = "127.0.0.1,14330" ] && ! (exec 3<>/dev/tcp/127.0.0.1/14330) 2>/dev/null; then
  "$ROOT/stubs/sqlserver/start.sh"
fi

mkdir -p "$OUT"
if [ ! -f "$OUT/apply.exe" ] || [ "$0" -nt "$OUT/apply.exe" ]; then
  cat >"$OUT/apply.cs" <<'EOF'
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Text.RegularExpressions;

static class Apply
{
    // A database still in use cannot be dropped: its views, functions, procedures and tables are
    // dropped instead, which leaves it as fresh as a new one for these scripts.
    static void Empty(string connectionString)
    {
        using (var connection = new SqlConnection(connectionString))
        {
            connection.Open();
            var objects = new List<KeyValuePair<string, string>>();
            using (var reader = new SqlCommand("select type, name from sys.objects", connection).ExecuteReader())
                while (reader.Read())
                    objects.Add(new KeyValuePair<string, string>(reader.GetString(0).Trim(), reader.GetString(1)));
            foreach (var kind in new[] { "V", "IF", "P", "U" })
                foreach (var o in objects)
                    if (o.Key == kind)
                        new SqlCommand("drop " + (kind == "V" ? "view" : kind == "IF" ? "function" : kind == "P" ? "procedure" : "table")
                            + " [" + o.Value.Replace("]", "]]") + "]", connection).ExecuteNonQuery();
        }
    }

    static int Main(string[] args)
    {
        int failed = 0, sent = 0, first = args[1] == "--if-changed" ? 2 : 1;
        var target = new SqlConnectionStringBuilder(args[0]);
        string hash;
        using (var sha1 = System.Security.Cryptography.SHA1.Create())
        {
            var all = new System.Text.StringBuilder();
            for (int f = first; f < args.Length; f++) all.Append(File.ReadAllText(args[f]));
            hash = BitConverter.ToString(sha1.ComputeHash(System.Text.Encoding.UTF8.GetBytes(all.ToString()))).Replace("-", "");
        }
        if (first == 2)
        {
            try
            {
                using (var connection = new SqlConnection(new SqlConnectionStringBuilder(target.ConnectionString) { Pooling = false }.ConnectionString))
                {
                    connection.Open();
                    var made = new SqlCommand("select convert(varchar(4096), value) from sys.extended_properties where name = 'ralmelio.Database' and class = 0", connection).ExecuteScalar();
                    if (hash.Equals(made as string))
                    {
                        Console.WriteLine(target.InitialCatalog + " is up to date");
                        return 0;
                    }
                }
            }
            catch (SqlException) { }
        }
        var master = new SqlConnectionStringBuilder(args[0]) { InitialCatalog = "master", Pooling = false };
        using (var connection = new SqlConnection(master.ConnectionString))
        {
            connection.Open();
            var name = "[" + target.InitialCatalog.Replace("]", "]]") + "]";
            try { new SqlCommand("drop database " + name, connection).ExecuteNonQuery(); }
            catch (SqlException) { }
            try { new SqlCommand("create database " + name, connection).ExecuteNonQuery(); }
            catch (SqlException) { Empty(target.ConnectionString); }
        }
        using (var connection = new SqlConnection(target.ConnectionString))
        {
            connection.Open();
            for (int f = first; f < args.Length; f++)
            {
                var lines = File.ReadAllLines(args[f]);
                var batch = new List<string>();
                int start = 1;
                for (int i = 0; i <= lines.Length; i++)
                {
                    bool end = i == lines.Length || Regex.IsMatch(lines[i], @"^\s*GO\s*$", RegexOptions.IgnoreCase);
                    if (!end) { batch.Add(lines[i]); continue; }
                    var text = string.Join("\n", batch);
                    batch.Clear();
                    if (Regex.IsMatch(text, @"\A(\s|--[^\n]*)*\z")) { start = i + 2; continue; }
                    sent++;
                    try
                    {
                        using (var command = new SqlCommand(text, connection) { CommandTimeout = 600 })
                            command.ExecuteNonQuery();
                    }
                    catch (SqlException ex)
                    {
                        if (connection.State != System.Data.ConnectionState.Open) connection.Open();
                        failed++;
                        Console.Error.WriteLine("{0}:{1}: {2}", Path.GetFileName(args[f]), start, ex.Message);
                    }
                    start = i + 2;
                }
            }
        }
        if (failed == 0)
            using (var connection = new SqlConnection(target.ConnectionString))
            {
                connection.Open();
                new SqlCommand("if(exists(select null from sys.extended_properties where name = 'ralmelio.Database' and class = 0)) "
                    + "exec sp_updateextendedproperty @name = 'ralmelio.Database', @value = '" + hash + "' "
                    + "else exec sp_addextendedproperty @name = 'ralmelio.Database', @value = '" + hash + "'", connection).ExecuteNonQuery();
            }
        Console.WriteLine("{0} batches, {1} failed", sent, failed);
        return failed == 0 ? 0 : 1;
    }
}
EOF
  mcs -nologo -out:"$OUT/apply.exe" -r:System.Data.dll "$OUT/apply.cs"
fi

mono "$OUT/apply.exe" "Data Source=$DS;Initial Catalog=$DB;User ID=sa;Password=ralmelio" ${IFCHANGED:+--if-changed} "$HERE"/0[1-5]-*.sql
