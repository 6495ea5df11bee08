using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ralmelio.bsynccore;
using ralmelio.entities;
using ralmelio.services.service.Infra;
using ralmelio.services.service.Jobs;
using Xunit;
using static ralmelio.services.service.Infra.Settings;

namespace ralmelio.tests.Sync
{
    /// <summary>
    /// Sync jobs (010) and the runner (007) against FakeApi playing the source, destination and
    /// core APIs over HTTP on 127.0.0.1.
    /// </summary>
    public class SyncJobTests
    {
        /// <summary>
        /// Every canned answer goes out with status 200 and the given JSON as the body.
        /// </summary>
        private static Tuple<int, string> Ok(string json) => Tuple.Create(200, json);

        [Fact]
        public void MarcaJob_saves_and_deletes_at_destination_refused_item_is_error_and_only_done_items_are_marked_at_source()
        {
            // There is one item for each outcome: saved at the destination, refused by it, and
            // deleted there.
            Guid saved = Guid.NewGuid(), refused = Guid.NewGuid(), deleted = Guid.NewGuid();
            var changes = new List<ItemChange<Marca>>
            {
                new ItemChange<Marca> { EntityID = saved, EntityCode = "M1", ChangeKind = ChangeKind.Inserted, Entity = new Marca { Codigo = "M1", Nome = "Marca 1" } },
                new ItemChange<Marca> { EntityID = refused, EntityCode = "M2", ChangeKind = ChangeKind.Updated, Entity = new Marca { Codigo = "M2", Nome = "Marca 2" } },
                new ItemChange<Marca> { EntityID = deleted, EntityCode = "M3", ChangeKind = ChangeKind.Excluir }
            };
            using (var api = new FakeApi(req =>
            {
                // FakeApi routes on path alone, and any path not listed here gets 404, so a call
                // to an unexpected endpoint shows up as a failure.
                switch (req.Path)
                {
                    case "/src/Marca/GetTakeAsync": return Ok(JsonConvert.SerializeObject(changes));
                    case "/dst/Marca/SaveAsync":
                        var item = JsonConvert.DeserializeObject<ItemChange<Marca>>(req.Body);
                        // The destination refuses M2 by echoing it back with BusinessError and a
                        // message, not with an HTTP error.
                        if (item.Entity.Codigo == "M2")
                        {
                            item.StatusProcess = StatusProcess.BusinessError;
                            item.ErrorMessage = "Marca M2 recusada";
                        }
                        return Ok(JsonConvert.SerializeObject(item));
                    case "/dst/Marca/DeleteAsync":
                    // The delete and the source's status update both echo the item they receive.
                    case "/src/Marca/SaveStatusAsync": return Ok(req.Body);
                }
                return Tuple.Create(404, "");
            }))
            {
                // The core token is expected on source calls and the destination token on
                // destination calls. The 50 and the source code L01 come back in the take
                // parameter.
                var stats = new MarcaJob(null).RunAsync(new ConfigProvider("tk-core", "tk-loja", api.Url + "/src", api.Url + "/dst", 50, ServicoIntegracaoTipoOrigemDestino.Loja, "L01"));

                // Both sides are sorted so that the order of processing does not matter. The
                // delete counts as a success just like the save.
                Assert.Equal(new[] { saved, deleted }.OrderBy(g => g), stats.SucessItems.Select(i => i.Id).OrderBy(g => g));
                var error = Assert.Single(stats.ErrorItems);
                Assert.Equal(refused, error.Id);
                Assert.Equal(StatusProcess.BusinessError, error.StatusProcess);
                Assert.Contains("Marca M2 recusada", error.ErroMsg);

                var requests = api.Requests.ToList();
                // Exactly one take, so a single run fetches once.
                var take = Assert.Single(requests, r => r.Path == "/src/Marca/GetTakeAsync");
                Assert.Equal("Bearer tk-core", take.Authorization);
                var parameter = JsonConvert.DeserializeObject<ServicoIntegracaoOrigemDestino>(take.Body);
                Assert.Equal("L01", parameter.Codigo);
                Assert.Equal(50, parameter.RegistrosPacote);
                Assert.Equal(ServicoIntegracaoTipoOrigemDestino.Loja, parameter.Tipo);

                Assert.All(requests.Where(r => r.Path.StartsWith("/dst/")), r => Assert.Equal("Bearer tk-loja", r.Authorization));
                var sent = requests.Where(r => r.Path == "/dst/Marca/SaveAsync").Select(r => JsonConvert.DeserializeObject<ItemChange<Marca>>(r.Body)).ToList();
                // The deleted item is never sent to SaveAsync. The refused one is sent and only
                // then refused.
                Assert.Equal(new[] { "M1", "M2" }, sent.Select(i => i.Entity.Codigo).OrderBy(c => c));
                // The job stamps each item with the source code before sending it.
                Assert.All(sent, i => Assert.Equal("L01", i.SyncIdentification.Codigo));
                Assert.Equal(deleted, JsonConvert.DeserializeObject<ItemChange<Marca>>(Assert.Single(requests, r => r.Path == "/dst/Marca/DeleteAsync").Body).EntityID);

                // Only successful items are marked as done at the source, so the refused M2 stays
                // pending there.
                var done = requests.Where(r => r.Path == "/src/Marca/SaveStatusAsync").Select(r => JsonConvert.DeserializeObject<ItemChange<Marca>>(r.Body).EntityID);
                Assert.Equal(new[] { saved, deleted }.OrderBy(g => g), done.OrderBy(g => g));
            }
        }

        [Fact]
        public void Expired_destination_token_is_renewed_by_password_grant_and_the_item_resent()
        {
            var changes = new List<ItemChange<VarianteBasica>>
            {
                new ItemChange<VarianteBasica> { EntityID = Guid.NewGuid(), EntityCode = "V1", ChangeKind = ChangeKind.Inserted, Entity = new VarianteBasica { Codigo = "V1", Nome = "Azul" } }
            };
            using (var api = new FakeApi(req =>
            {
                switch (req.Path)
                {
                    case "/src/VarianteBasica/GetTakeAsync": return Ok(JsonConvert.SerializeObject(changes));
                    case "/dst/token": return Ok("{\"access_token\":\"renewed\",\"token_type\":\"bearer\",\"expires_in\":86399}");
                    // Any token other than the renewed one gets 401, so the first send with
                    // "expired" always fails.
                    case "/dst/VarianteBasica/SaveAsync": return req.Authorization == "Bearer renewed" ? Ok(req.Body) : Tuple.Create(401, "{\"Message\":\"Authorization has been denied for this request.\"}");
                    case "/src/VarianteBasica/SaveStatusAsync": return Ok(req.Body);
                }
                return Tuple.Create(404, "");
            }))
            {
                // Credentials.Auths is shared between tests. The entry's UrlPoint equals the
                // destination URL, and the finally removes the entry so later tests do not find
                // it.
                var auth = new Auth { UrlPoint = api.Url + "/dst", Usuario = "loja01", Senha = "s&gredo", TokenAccess = "expired" };
                Credentials.Auths.Add(auth);
                try
                {
                    var stats = new VarianteBasicaJob(null).RunAsync(new ConfigProvider("tk-core", "expired", api.Url + "/src", api.Url + "/dst", 10, ServicoIntegracaoTipoOrigemDestino.Loja, "L01"));

                    Assert.Single(stats.SucessItems);
                    Assert.Empty(stats.ErrorItems);
                    // The renewed token is written back into the same Auth entry.
                    Assert.Equal("renewed", auth.TokenAccess);
                    var token = Assert.Single(api.Requests, r => r.Path == "/dst/token");
                    Assert.Equal("POST", token.Method);
                    Assert.Equal("Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("api:secret")), token.Authorization);
                    // The user name and password are form-encoded, so the & in s&gredo travels as
                    // %26.
                    Assert.Equal("grant_type=password&username=loja01&password=s%26gredo", token.Body);
                    // The item is marked at the source once, after the resend, not for the refused
                    // first attempt.
                    Assert.Single(api.Requests, r => r.Path == "/src/VarianteBasica/SaveStatusAsync");
                }
                finally
                {
                    Credentials.Auths.Remove(auth);
                }
            }
        }

        [Fact]
        public void Runner_reports_a_destination_failure_as_critical_to_the_core_and_the_monitor()
        {
            List<FakeApi.Request> requests;
            // The destination answers 500 to every save, so the one fetched item fails.
            var events = RunBatch(req => Tuple.Create(500, "{\"Message\":\"An error has occurred.\"}"), out requests);

            // The second event the runner posts for the service carries the critical status and
            // the counts: 0 processed and 1 not processed out of the one item.
            Assert.Equal((int)EventoServicoIntegracaoStatus.ConcluidoComErroCritico, (int)events[1]["UltimoEvento"]["Status"]);
            Assert.Equal(0, (int)events[1]["UltimoEvento"]["RegistrosProcessados"]);
            Assert.Equal(1, (int)events[1]["UltimoEvento"]["RegistrosNaoProcessados"]);
            Assert.Contains("An error has occurred.", (string)events[1]["UltimoEvento"]["Excecao"]);

            var log = JObject.Parse(Assert.Single(requests, r => r.Path == "/api/log").Body);
            Assert.Equal(2, (int)log["Event"]["Type"]);
            // The monitor's subject carries the service's Nome.
            Assert.Contains("Marcas para a loja 01", (string)log["Event"]["Subject"]);
            Assert.DoesNotContain(requests, r => r.Path == "/src/Marca/SaveStatusAsync");
        }

        /// <summary>
        /// Starts ralmelio.bsynccore.exe in its own AppDomain, with settings pointing at a FakeApi
        /// that plays the core (one MarcaJob service in the batch), the source, the destination
        /// (answered by <paramref name="destination"/>) and the monitor, and returns the first two
        /// events the runner posts to the core.
        /// </summary>
        private static List<JObject> RunBatch(Func<FakeApi.Request, Tuple<int, string>> destination, out List<FakeApi.Request> requests)
        {
            var batch = Guid.NewGuid();
            var servico = Guid.NewGuid();
            // JobID must match the registry's id for MarcaJob, or the runner would not tie the
            // service to that job.
            var marcaJob = JobRegistry.All(null).First(b => b.Service is MarcaJob).Id;
            var events = new List<JObject>();
            // The variable is declared first so the handler can read api.Url. The handler only
            // runs after construction, once api is assigned.
            FakeApi api = null;
            api = new FakeApi(req =>
            {
                switch (req.Path)
                {
                    // Each API gets its own token so that tests can tell which credentials were
                    // used where.
                    case "/core/token": return Ok("{\"access_token\":\"tk-admin\",\"token_type\":\"bearer\",\"expires_in\":86399}");
                    case "/src/token": return Ok("{\"access_token\":\"tk-core\",\"token_type\":\"bearer\",\"expires_in\":86399}");
                    case "/dst/token": return Ok("{\"access_token\":\"tk-loja\",\"token_type\":\"bearer\",\"expires_in\":86399}");
                    case "/src/Marca/GetTakeAsync":
                        return Ok(JsonConvert.SerializeObject(new[] { new ItemChange<Marca> { EntityID = Guid.NewGuid(), EntityCode = "M1", ChangeKind = ChangeKind.Inserted, Entity = new Marca { Codigo = "M1" } } }));
                    case "/dst/Marca/SaveAsync": return destination(req);
                    case "/src/Marca/SaveStatusAsync": return Ok(req.Body);
                    case "/api/log": return Ok("{}");
                    case "/core/ServicoIntegracao/SaveAsync":
                        // The handler and the polling test thread share this list.
                        lock (events) events.Add(JObject.Parse(req.Body));
                        return Ok("true");
                }
                // The batch is only listed for the admin token from /core/token; any other caller
                // gets 404.
                if (req.Path == "/core/ServicoIntegracao/GetByBatchIdAsync/" + batch && req.Authorization == "Bearer tk-admin")
                    return Ok(JsonConvert.SerializeObject(new[]
                    {
                        new
                        {
                            ID = servico, Codigo = "MARCA-L01", Nome = "Marcas para a loja 01", Ativo = true, BatchID = batch, JobID = marcaJob,
                            EndPointOrigem = new { EnderecoAcesso = api.Url + "/src", ChaveAcesso = "core-key", ChaveSecreta = "core-secret" },
                            EndPointDestino = new { EnderecoAcesso = api.Url + "/dst", ChaveAcesso = "loja-key", ChaveSecreta = "loja-secret" },
                            Origem = new { Codigo = "L01", Tipo = (int)ServicoIntegracaoTipoOrigemDestino.Loja, RegistrosPacote = 50 },
                            Execucao = new { Intervalo = new { Hora = 0, Minuto = 5 }, Erro = new { Intervalo = new { Hora = 0, Minuto = 5 } }, Diaria = new { Horarios = "" } }
                        }
                    }));
                return Tuple.Create(404, "");
            });

            var runner = StartRunner(new Dictionary<string, string>
            {
                { "UrlCoreBase", api.Url + "/core" }, { "UserNameCore", "admin" }, { "PasswordCore", "admin" },
                { "BatchId", batch.ToString() }, { "Monitor.Url", api.Url + "/api/log" }
            });
            try
            {
                // This polls every 250 ms for up to 60 seconds. A third event arriving before the
                // check below also fails the test.
                var until = DateTime.Now.AddSeconds(60);
                while (DateTime.Now < until && events.Count < 2)
                    Thread.Sleep(250);

                Assert.Equal(2, events.Count);
                Assert.All(events, e => Assert.Equal(servico, (Guid)e["ID"]));
                // The requests are copied before the runner and the server are disposed.
                requests = api.Requests.ToList();
                return events;
            }
            finally
            {
                // The runner stops before the fake server, so it is not cut off from the server
                // while it is still running.
                runner.Dispose();
                api.Dispose();
            }
        }

        /// <summary>
        /// Starts ralmelio.bsynccore.exe (its Main, as the Windows service starts it) as its own Mono
        /// process, from a copy of its folder whose config holds these appSettings; disposing it ends it.
        /// </summary>
        internal static IDisposable StartRunner(Dictionary<string, string> appSettings)
        {
            // A fresh folder for each run, so parallel or leftover runs do not share files.
            var folder = Path.Combine(Path.GetTempPath(), "ralmelio.bsynccore." + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            // The runner and everything it loads are the assemblies next to the test assembly.
            foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
                if (file.EndsWith(".dll") || file.EndsWith(".exe"))
                    File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            // Keys and values are written into the XML without escaping, so they must not hold
            // quotes, < or &. The redirect binds every older Newtonsoft.Json reference to
            // 13.0.0.0.
            File.WriteAllText(Path.Combine(folder, "ralmelio.bsynccore.exe.config"),
                "<configuration><appSettings>" +
                string.Concat(appSettings.Select(p => "<add key=\"" + p.Key + "\" value=\"" + p.Value + "\" />")) +
                "</appSettings><runtime><assemblyBinding xmlns=\"urn:schemas-microsoft-com:asm.v1\"><dependentAssembly>" +
                "<assemblyIdentity name=\"Newtonsoft.Json\" publicKeyToken=\"30ad4fe6b2a6aeed\" culture=\"neutral\" />" +
                "<bindingRedirect oldVersion=\"0.0.0.0-13.0.0.0\" newVersion=\"13.0.0.0\" />" +
                "</dependentAssembly></assemblyBinding></runtime></configuration>");
            // The exe name is relative and resolves against WorkingDirectory.
            var process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono", "ralmelio.bsynccore.exe")
            {
                UseShellExecute = false,
                WorkingDirectory = folder
            });
            return new Runner(() =>
            {
                // Errors are swallowed because the process may already have exited and the folder
                // may still be locked, and Dispose must not throw from a finally.
                try { process.Kill(); process.WaitForExit(10000); } catch { }
                try { Directory.Delete(folder, true); } catch { }
            });
        }

        private sealed class Runner : IDisposable
        {
            private readonly Action _stop;
            public Runner(Action stop) { _stop = stop; }
            public void Dispose() => _stop();
        }
    }
}
