using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ralmelio.tests.Sync
{
    /// <summary>
    /// The API side of a sync run: an HttpListener on 127.0.0.1 that answers each request through
    /// the test's handler and records every request it gets.
    /// </summary>
    public sealed class FakeApi : IDisposable
    {
        public class Request
        {
            public string Method;
            public string Path;
            public string Body;
            public string Authorization;
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly Func<Request, Tuple<int, string>> _handler;
        public ConcurrentQueue<Request> Requests { get; } = new ConcurrentQueue<Request>();
        public string Url { get; }

        public FakeApi(Func<Request, Tuple<int, string>> handler)
        {
            _handler = handler;
            // Port 0 lets the system pick a free port. HttpListener prefixes need a fixed port, so
            // the probe finds one and frees it for the listener.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            // A background thread, so an undisposed listener cannot keep the test process alive.
            new Thread(Loop) { IsBackground = true }.Start();
        }

        private void Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                // GetContext throws once Dispose closes the listener, and that ends the loop.
                try { ctx = _listener.GetContext(); } catch { return; }
                string body;
                using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                var req = new Request { Method = ctx.Request.HttpMethod, Path = ctx.Request.Url.AbsolutePath, Body = body, Authorization = ctx.Request.Headers["Authorization"] };
                // Recorded before the handler runs, so the request is kept even if the handler
                // throws.
                Requests.Enqueue(req);
                Tuple<int, string> answer;
                // A throwing handler answers 500 with its message instead of stopping the loop.
                try { answer = _handler(req); } catch (Exception ex) { answer = Tuple.Create(500, ex.Message); }
                var bytes = Encoding.UTF8.GetBytes(answer.Item2 ?? "");
                ctx.Response.StatusCode = answer.Item1;
                ctx.Response.ContentType = "application/json; charset=utf-8";
                // The length is counted in UTF-8 bytes, not characters.
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
