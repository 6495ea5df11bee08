// Stand-in for SQL Server: a TDS 7.4 server on 127.0.0.1 that System.Data.SqlClient (Mono) talks to. It
// translates the T-SQL it receives to PostgreSQL and runs it there; the Initial Catalog of the connection
// string names the PostgreSQL database. Settings (arguments): --port 14330, --postgres "<Npgsql connection
// string>", --login user:password (repeatable; sa:ralmelio when none), --job database:procedure:seconds
// (repeatable): the procedure run on the database every so many seconds, as a SQL Server Agent job scheduled
// on it would, its failures written to the log. TDS_TRACE=1 in the environment logs requests and errors.
// Started by stubs/sqlserver/start.sh.
using System.Net;
using System.Net.Sockets;

namespace SqlServerStandIn;

public sealed class Settings
{
    public int Port = 14330;
    public string Postgres = "Host=127.0.0.1;Port=54329;Username=postgres";
    public Dictionary<string, string> Logins = new(StringComparer.OrdinalIgnoreCase);
    public List<(string Database, string Procedure, int Seconds)> Jobs = new();
}

public static class Program
{
    public static int Main(string[] args)
    {
        var s = new Settings();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--port": s.Port = int.Parse(args[i + 1]); break;
                case "--postgres": s.Postgres = args[i + 1]; break;
                case "--login":
                    int colon = args[i + 1].IndexOf(':');
                    s.Logins[args[i + 1].Substring(0, colon)] = args[i + 1].Substring(colon + 1);
                    break;
                case "--job":
                    var job = args[i + 1].Split(':');
                    s.Jobs.Add((job[0], job[1], int.Parse(job[2])));
                    break;
                default: Console.Error.WriteLine("unknown setting " + args[i]); return 2;
            }
        }
        if (s.Logins.Count == 0) s.Logins["sa"] = "ralmelio";
        var listener = new TcpListener(IPAddress.Loopback, s.Port);
        listener.Start();
        Console.WriteLine($"sqlserver stand-in listening on 127.0.0.1,{s.Port}");
        AppDomain.CurrentDomain.ProcessExit += (_, _) => listener.Stop();
        foreach (var (database, procedure, seconds) in s.Jobs)
        {
            Console.WriteLine($"job: {procedure} on {database} every {seconds} s");
            new Thread(() =>
            {   // SQL Server Agent: the job's step on its schedule; a failure is logged when it differs from the last
                string last = null;
                while (true)
                {
                    Thread.Sleep(seconds * 1000);
                    var error = new Session(s, Stream.Null).Job(database, procedure);
                    if (error != null && error != last) Console.Error.WriteLine($"{DateTime.Now:HH:mm:ss} job {procedure} on {database}: {error}");
                    last = error;
                }
            }) { IsBackground = true }.Start();
        }
        while (true)
        {
            TcpClient client;
            try { client = listener.AcceptTcpClient(); }
            catch (SocketException) { break; }
            catch (ObjectDisposedException) { break; }
            client.NoDelay = true;
            var t = new Thread(() =>
            {
                using (client) new Session(s, client.GetStream()).Run();
            }) { IsBackground = true };
            t.Start();
        }
        return 0;
    }
}
