// Stand-in for the postal-code (CEP) lookup service (ViaCEP, https://viacep.com.br/ws/<cep>/json/) that
// ralmelio.biz's Endereco.GetOnline calls through the appSetting cepServiceUrl. It answers
// GET /ws/<cep>/json/ on http://127.0.0.1:8091/ from the postal codes of ceps.tsv, in ViaCEP's layout
// (cep, logradouro, complemento, bairro, localidade, uf, ibge); a code it does not hold answers
// {"erro": true}, and a code that is not 8 digits answers 400, as ViaCEP does.
//   dotnet cep.dll [--port 8091] [--ceps <ceps.tsv>]
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace CepStandIn;

static class Program
{
    static readonly Dictionary<string, string[]> Ceps = new();          // 8 digits -> the line's fields
    static readonly JsonSerializerOptions Json = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    static int Main(string[] args)
    {
        var port = 8091;
        var ceps = Path.Combine(AppContext.BaseDirectory, "ceps.tsv");
        for (var i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
            else if (args[i] == "--ceps") ceps = args[i + 1];
        }
        foreach (var line in File.ReadAllLines(ceps, Encoding.UTF8))
        {
            if (line.StartsWith('#') || line.Trim().Length == 0) continue;
            var campos = line.Split('\t');
            Ceps[campos[0]] = campos;
        }
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        Console.WriteLine($"cep stand-in on http://127.0.0.1:{port}/ ({Ceps.Count} postal codes)");
        while (true)
        {
            var context = listener.GetContext();
            ThreadPool.QueueUserWorkItem(_ => Atender(context));
        }
    }

    static void Atender(HttpListenerContext context)
    {
        try
        {
            var match = Regex.Match(context.Request.Url.AbsolutePath, "^/ws/([^/]*)/json/?$");
            if (context.Request.HttpMethod != "GET" || !match.Success)
                Responder(context, 404, "text/plain", "not found");
            else if (!Regex.IsMatch(match.Groups[1].Value, "^[0-9]{8}$"))
                Responder(context, 400, "text/plain", "Bad Request");
            else if (!Ceps.TryGetValue(match.Groups[1].Value, out var c))
                Responder(context, 200, "application/json; charset=utf-8", JsonSerializer.Serialize(new { erro = true }, Json));
            else
                Responder(context, 200, "application/json; charset=utf-8", JsonSerializer.Serialize(new Dictionary<string, string>
                {
                    ["cep"] = c[0].Substring(0, 5) + "-" + c[0].Substring(5),
                    ["logradouro"] = c[1],
                    ["complemento"] = "",
                    ["bairro"] = c[2],
                    ["localidade"] = c[3],
                    ["uf"] = c[4],
                    ["ibge"] = c[5],
                }, Json));
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine(ex);
            try { Responder(context, 500, "text/plain", ex.Message); } catch { }
        }
    }

    static void Responder(HttpListenerContext context, int status, string type, string text)
    {
        var content = Encoding.UTF8.GetBytes(text);
        context.Response.StatusCode = status;
        context.Response.ContentType = type;
        context.Response.ContentLength64 = content.Length;
        context.Response.OutputStream.Write(content, 0, content.Length);
        context.Response.Close();
    }
}
