// Stands in for the monitoring API that ralmelio.bsynccore's SendLog posts its critical-error
// events to (POST <Monitor.Url>, JSON body, header x-access-token). It keeps each event it
// receives, one JSON line per event, in the log file given, and answers with the event's number.
// Usage: mono ralmelio.monitor.exe [http://127.0.0.1:8092/] [monitor.log]
using System;
using System.IO;
using System.Net;
using System.Text;

namespace ralmelio.monitor
{
    static class Program
    {
        static void Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8092/";
            var file = args.Length > 1 ? args[1] : "monitor.log";
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("monitor on " + prefix + ", events in " + Path.GetFullPath(file));
            var count = 0;
            while (true)
            {
                var context = listener.GetContext();
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();

                var status = 404;
                var answer = "";
                if (context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath.TrimEnd('/').EndsWith("/api/log"))
                {
                    count++;
                    File.AppendAllText(file, DateTime.Now.ToString("o") + " " + context.Request.Headers["x-access-token"] + " " + body.Replace("\r", " ").Replace("\n", " ") + Environment.NewLine);
                    status = 200;
                    answer = "{\"id\":" + count + "}";
                }

                var bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }
}
