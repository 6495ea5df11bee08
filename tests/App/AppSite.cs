using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Web.Configuration;
using System.Web.Security;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ralmelio.tests.App
{
    /// <summary>
    /// The back office as it runs: started by `run.sh app` (http on 127.0.0.1:8080, core database
    /// "ralmelio"), called over http with the JSON bodies Scripts/app.js posts. The licence refuses
    /// every sign-in, so each request carries the cookie SignIn would set for the seeded
    /// administrator: the cookie stand-in's ticket (stubs/owin/Security.cs), protected with the
    /// &lt;machineKey&gt; of the site's Web.config.
    /// </summary>
    public class AppSite
    {
        public const string BaseUrl = "http://127.0.0.1:8080";
        public const string Database = "ralmelio";

        // No cookie jar: a request carries only the sign-in cookie given, so no session outlives it.
        readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = TimeSpan.FromMinutes(5) };
        readonly string cookie;

        public AppSite()
        {
            var dir = ralmelio.tests.Api.ApiSite.Root();
            ralmelio.tests.Api.ApiSite.Start(dir, "app", client, BaseUrl + "/Security/Login");
            // System.Web's MachineKey reads no test configuration here: it is given the site's keys.
            // System.Web takes ConfigurationManager over on the way; the tests' own is put back after.
            var sistema = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            var configuracao = sistema.GetValue(null);
            var key = XDocument.Load(Path.Combine(dir.FullName, "005_ralmelioappControllers", "Web.config")).Descendants("machineKey").Single();
            var section = (MachineKeySection)WebConfigurationManager.GetSection("system.web/machineKey");
            section.ValidationKey = (string)key.Attribute("validationKey");
            section.DecryptionKey = (string)key.Attribute("decryptionKey");
            section.Validation = (MachineKeyValidation)Enum.Parse(typeof(MachineKeyValidation), (string)key.Attribute("validation"));
            section.Decryption = (string)key.Attribute("decryption");
            cookie = ".AspNet.ApplicationCookie=" + SignInCookie(ralmelio.tests.Database.DatabaseFixture.Administrador.ToString(), "Administrador");
            sistema.SetValue(null, configuracao);
        }

        /// <summary>The ticket SecurityController.SignIn has the cookie middleware write for the user.</summary>
        static string SignInCookie(string id, string nome)
        {
            const string type = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/";
            using (var buffer = new MemoryStream())
            {
                using (var writer = new BinaryWriter(buffer))
                {
                    writer.Write(1);
                    writer.Write("ApplicationCookie");
                    writer.Write(type + "name");
                    writer.Write("http://schemas.microsoft.com/ws/2008/06/identity/claims/role");
                    writer.Write(2);
                    foreach (var claim in new[] { new[] { "nameidentifier", id }, new[] { "name", nome } })
                    {
                        writer.Write(type + claim[0]);
                        writer.Write(claim[1]);
                        writer.Write("http://www.w3.org/2001/XMLSchema#string");
                    }
                    writer.Write(DateTime.UtcNow.Ticks);
                    writer.Write(DateTime.UtcNow.AddHours(8).Ticks);
                    writer.Write(false);
                }
                return Convert.ToBase64String(MachineKey.Protect(buffer.ToArray(), "Microsoft.Owin.Security", "Cookies"))
                    .TrimEnd('=').Replace('+', '-').Replace('/', '_');
            }
        }

        static readonly Random acaso = new Random();

        /// <summary>A valid CNPJ (check digits computed), new for each call.</summary>
        public static string Cnpj()
        {
            var cnpj = string.Concat(Enumerable.Range(0, 8).Select(_ => acaso.Next(10))) + "0001";
            foreach (var pesos in new[] { new[] { 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 }, new[] { 6, 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 } })
            {
                var resto = cnpj.Select((c, i) => (c - '0') * pesos[i]).Sum() % 11;
                cnpj += resto < 2 ? 0 : 11 - resto;
            }
            return cnpj;
        }

        /// <summary>POST of a JSON body as the shell sends it (or of the content given, e.g. a form with a
        /// file), or a GET, signed in as the administrator or the user given; the raw answer.</summary>
        public HttpResponseMessage Send(string path, object body, HttpMethod method = null, Guid? usuario = null)
        {
            var request = new HttpRequestMessage(method ?? HttpMethod.Post, BaseUrl + path);
            if (request.Method == HttpMethod.Post)
                request.Content = body as HttpContent ?? new StringContent(body is string text ? text : JsonConvert.SerializeObject(body ?? new { }), Encoding.UTF8, "application/json");
            request.Headers.Add("Cookie", usuario == null ? cookie : ".AspNet.ApplicationCookie=" + SignInCookie(usuario.ToString(), "Usuario"));
            request.Headers.Add("X-Requested-With", "XMLHttpRequest");
            return client.SendAsync(request).Result;
        }

        /// <summary>The JSON answer ({Status, Message, Data, Exception}) of an action; the HTTP status must be 200.</summary>
        public JObject Post(string path, object body = null)
        {
            var response = Send(path, body);
            var text = response.Content.ReadAsStringAsync().Result;
            Assert.True(response.StatusCode == HttpStatusCode.OK, $"{path}: {(int)response.StatusCode} {text}");
            return JObject.Parse(text);
        }

        /// <summary>The Data of an action that must answer Status 0 (Êxito).</summary>
        public JToken Ok(string path, object body = null)
        {
            var json = Post(path, body);
            Assert.True(json.Value<int>("Status") == 0, $"{path}: {json}");
            return json["Data"];
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppSite>
    {
    }
}
