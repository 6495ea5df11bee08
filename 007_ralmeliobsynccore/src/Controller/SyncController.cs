/*
 * Runs one integration job in an endless loop. Each pass checks the service's endpoint settings,
 * takes the matching tokens from the shared Credentials list and tests the daily schedule. When
 * the schedule allows, it marks the service's last event as started and saves it to the core, runs
 * the job, records the outcome and saves again. It then sleeps for the configured interval and
 * reloads the schedule, source and active flag from the core, stopping once the service is
 * inactive. Failures are written into the same event record, followed by a longer wait. Critical
 * job errors are also posted as JSON to the monitor URL.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;
using static ralmelio.services.service.Infra.Settings;
using ralmelio.bsynccore.Infra;
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Mail;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
namespace ralmelio.bsynccore.Controller
{
    public class SyncController
    {
        /// <summary>
        /// The job this controller drives. Its ConfigService is the state read and changed on every
        /// pass, and ConfigService.UltimoEvento is the event record sent back to the core.
        /// </summary>
        private readonly IBase _jobRun;
        /// <summary>
        /// GetProviders sets this through its out parameter before it parses the schedule, so a
        /// schedule error still leaves this pass's core token here for the catch block. On the
        /// first pass it can still be null.
        /// </summary>
        public Auth authTokenCore;
        /// <summary>
        /// Minutes of the configured error interval, set by GetProviders on each pass.
        /// </summary>
        public int Intervaloerro { get; private set; }

        public SyncController(IBase jobRun)
        {
            _jobRun = jobRun;
        }
        /// <summary>
        /// The loop ends only by returning: after a run that leaves the service inactive, or after
        /// an exception whose messages mention a closed underlying connection.
        /// </summary>
        public async Task RunAsync()
        {
            await Task.Delay(8000);

            if (_jobRun?.ConfigService != null)
                System.Console.WriteLine(_jobRun?.ConfigService?.Nome + "...Destino: " + _jobRun?.ConfigService?.EndPointDestino?.EnderecoAcesso + "Origem: " + _jobRun.ConfigService?.EndPointOrigem?.EnderecoAcesso);

            while (true)
            {
                try
                {
                    // Random.Next excludes its upper bound, so each pass starts after a random
                    // wait of 1 to 9 seconds.
                    Thread.Sleep(new TimeSpan(0, 0, new Random().Next(1, 10)));

                    // Incomplete endpoint or source settings throw here and send the pass straight
                    // to the catch block.
                    ValidateRequirements();

                    var intervaloHora = 0;
                    var intervaloMinuto = 0;
                    List<TimeSpan> daily;
                    Auth tokenDestino;
                    var tokenSource = GetProviders(out tokenDestino, out authTokenCore, out intervaloHora, out intervaloMinuto, out daily);


                    // gravar log no banco
                    var now = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, 0);

                    // A null list means no fixed times, so the job runs on every pass. Otherwise
                    // the current time, cut to the minute, must equal a listed time: a list
                    // holding 14:30 runs only during the minute 14:30. After a run, the wait is at
                    // least the configured interval, which defaults to five minutes when zero, so
                    // the same listed minute does not fire twice.
                    if (daily == null || daily.Contains(now))
                    {
                        // `??` picks the first non-null count, not a sum. Processados null and
                        // NaoProcessados 0 gives 0, so the event is reused. Processados 0 and
                        // NaoProcessados 5 also gives 0 and reuses it. Processados 3 gives 3, so a
                        // new event is created.
                        if ((_jobRun.ConfigService.UltimoEvento?.ID).ToHasValue() == true && (
                                (_jobRun.ConfigService.UltimoEvento?.RegistrosProcessados ??
                                 _jobRun.ConfigService.UltimoEvento?.RegistrosNaoProcessados ??
                                 _jobRun.ConfigService.UltimoEvento?.RegistrosPendentes ?? 0) == 0)
                        )
                        {
                            _jobRun.ConfigService.UltimoEvento.Mensagem = "Processo iniciado...";
                            _jobRun.ConfigService.UltimoEvento.Status = EventoServicoIntegracaoStatus.Iniciado;
                            _jobRun.ConfigService.UltimoEvento.InicioEm = DateTime.Now;
                            _jobRun.ConfigService.UltimoEvento.TerminoEm = null;
                            _jobRun.ConfigService.UltimoEvento.Excecao = null;
                        }
                        else
                        {
                            // A new event gets a fresh Guid, and its counts stay unset until the
                            // run finishes.
                            _jobRun.ConfigService.UltimoEvento = new EventoServicoIntegracao()
                            {
                                ID = Guid.NewGuid(),
                                Mensagem = "Processo iniciado...",
                                Status = EventoServicoIntegracaoStatus.Iniciado,
                                CriadoEm = DateTime.Now,
                                InicioEm = DateTime.Now,
                                Excecao = null
                            };
                        }

                        // The started state is saved before the job runs, so the core shows the
                        // service as running during the run.
                        await SalvarService(authTokenCore.TokenAccess, _jobRun.ConfigService);

                        // A token with no matching credential is passed as null. RegistrosPacote
                        // and Tipo are read with .Value, so they must be set, or the pass ends in
                        // the catch block.
                        var result = _jobRun.RunAsync(new ConfigProvider(
                            tokensource: tokenSource?.TokenAccess,
                            tokendestino: tokenDestino?.TokenAccess,
                            basesource: _jobRun.ConfigService.EndPointOrigem.EnderecoAcesso,
                            basedestino: _jobRun.ConfigService.EndPointDestino.EnderecoAcesso,
                            registerNumber: _jobRun.ConfigService.Origem.RegistrosPacote.Value,
                            codetype: _jobRun.ConfigService.Origem.Tipo.Value,
                            origemcode: _jobRun.ConfigService.Origem.Codigo
                        ));

                        _jobRun.ConfigService.UltimoEvento.RegistrosProcessados = result.SucessItems.Count;
                        _jobRun.ConfigService.UltimoEvento.RegistrosNaoProcessados = result.ErrorItems.Count;
                        _jobRun.ConfigService.UltimoEvento.TerminoEm = DateTime.Now;

                        // Any error item gives ConcluidoPendencias. If at least one item has
                        // StatusProcess.Error, the status becomes ConcluidoComErroCritico and only
                        // those items are posted to the monitor. With no error items the status is
                        // Concluido.
                        if (result.ErrorItems.Any())
                        {
                            var status = EventoServicoIntegracaoStatus.ConcluidoPendencias;
                            var mensagem = "Processo concluído com pendências.";

                            if (result.ErrorItems.Any(obj => obj.StatusProcess == StatusProcess.Error))
                            {
                                mensagem = "Processo concluído com exceções críticas.";
                                status = EventoServicoIntegracaoStatus.ConcluidoComErroCritico;

                                await SendLog(
                                    tipo: StatusProcess.Error,
                                    subject: "[RalmeLio.BSyncCore] :(  " + _jobRun.ConfigService.Nome + " ",
                                    body: JsonConvert.SerializeObject(result.ErrorItems.Where(obj => obj.StatusProcess == StatusProcess.Error), Formatting.Indented)
                                );
                            }

                            _jobRun.ConfigService.UltimoEvento.Mensagem = mensagem;
                            _jobRun.ConfigService.UltimoEvento.Status = status;
                            // Excecao holds every error item, both the critical and the
                            // non-critical ones.
                            _jobRun.ConfigService.UltimoEvento.Excecao = JsonConvert.SerializeObject(result.ErrorItems, Formatting.Indented);
                        }
                        else
                        {
                            _jobRun.ConfigService.UltimoEvento.Mensagem = "Processo Concluído com êxito.";
                            _jobRun.ConfigService.UltimoEvento.Status = EventoServicoIntegracaoStatus.Concluido;
                        }

                        // This second save replaces the started state with the final counts,
                        // status and end time.
                        await SalvarService(authTokenCore.TokenAccess, _jobRun.ConfigService);

                        _jobRun.Dispose();
                        // The wait uses the interval worked out by GetProviders. For example, hour
                        // 1 and minute 30 pause the loop for 90 minutes before the service is
                        // reloaded.
                        Thread.Sleep(new TimeSpan(intervaloHora, intervaloMinuto, 0));

                        // Returns null when the core token is missing or the request or parse
                        // fails. In that case the current settings are kept.
                        var serviceupdate = await this.GetServiceById(_jobRun.ConfigService.ID);
                        // Execucao being present is the sign of a usable record, and only
                        // Execucao, Origem and Ativo are copied. The next pass's schedule and
                        // package size therefore follow the core's latest values.
                        if (serviceupdate?.Execucao != null)
                        {
                            _jobRun.ConfigService.Execucao = serviceupdate.Execucao;
                            _jobRun.ConfigService.Origem = serviceupdate.Origem;
                            _jobRun.ConfigService.Ativo = serviceupdate.Ativo;
                        }
                        // A service switched off on the core stops here.
                        if (_jobRun.ConfigService.Ativo == false)
                            return;
                    }
                    else
                    {
                        // A 50-second wait plus the 1 to 9 second start delay re-checks the
                        // schedule about once a minute.
                        Thread.Sleep(new TimeSpan(0, 0, 50));
                    }
                }
                catch (Exception ex)
                {
                    // The inner try stops failures during error handling from escaping the loop.
                    // Those failures fall to the short wait below.
                    try
                    {
                        // Waits between 60 and 999 seconds before recording the failure.
                        Thread.Sleep(new TimeSpan(0, 0, new Random().Next(60, 1000)));
                        _jobRun.ConfigService.UltimoEvento.Mensagem = "Processo concluído com exceções críticas.";
                        _jobRun.ConfigService.UltimoEvento.Status = EventoServicoIntegracaoStatus.ConcluidoComErroCritico;

                        // This uses the token held in the field, which may be stale or null. The
                        // second save below looks up a fresh one.
                        await this.SalvarService(authTokenCore?.TokenAccess, _jobRun.ConfigService);

                        // The closed-connection text is searched in the exception and up to two
                        // inner exceptions. A match waits 50 to 199 seconds and then leaves
                        // RunAsync for good.
                        if (ex.InnerException?.Message.Contains("A conexão subjacente estava fechada") == true || ex.InnerException?.InnerException?.Message.Contains("A conexão subjacente estava fechada") == true || ex.Message.Contains("A conexão subjacente estava fechada"))
                        {
                            Thread.Sleep(new TimeSpan(0, 0, new Random().Next(50, 200)));
                            return;
                        }

                        // The core token is looked up again in Credentials instead of using the
                        // field, so a token refreshed since the pass began is used.
                        var authtokencore = Credentials.Auths.FirstOrDefault(obj => obj.UrlPoint == UrlBase.UrlCoreBase);

                        // These values overwrite the critical status saved just above. The stored
                        // end state after an exception is ConcluidoPendencias, with the serialized
                        // exception and a "waiting for the next cycle" message.
                        _jobRun.ConfigService.UltimoEvento.TerminoEm = DateTime.Now;
                        _jobRun.ConfigService.UltimoEvento.Status = EventoServicoIntegracaoStatus.ConcluidoPendencias;
                        _jobRun.ConfigService.UltimoEvento.Excecao = JsonConvert.SerializeObject(ex);
                        _jobRun.ConfigService.UltimoEvento.Mensagem = "Aguardando o proximo ciclo.";

                        await this.SalvarService(authtokencore?.TokenAccess, _jobRun.ConfigService);

                        // Missing error-interval settings default to 0 hours and 5 minutes. Hour 0
                        // with minute 15 configured waits 15 minutes.
                        Thread.Sleep(new TimeSpan(_jobRun.ConfigService.Execucao?.Erro?.Intervalo?.Hora ?? 0, _jobRun.ConfigService.Execucao?.Erro?.Intervalo?.Minuto ?? 5, 0));
                    }
                    catch
                    {
                        // Next(1, 2) always returns 1, so a failure while handling the error waits
                        // exactly one minute before the loop resumes.
                        Thread.Sleep(new TimeSpan(0, new Random().Next(1, 2), 0));
                    }
                }
            }
        }

        #region Internal Service Actions:
        /// <summary>
        /// Builds an anonymous object and posts it as JSON to Config.MonitorUrl. Event.Type is 2
        /// for Error or Warning, 1 for Info and 0 otherwise. Body is sent both as Body and as
        /// Exception.
        /// </summary>
        private async Task SendLog(StatusProcess tipo, string subject, string body)
        {
            // IPRequest is the first IPv4 address of the local host.
            var host = Dns.GetHostEntry(Dns.GetHostName());

            using (var client = new HttpClient())
            {
                // Every path of GetLocationProperty adds both keys, so the Latitude and Longitude
                // indexers below find them.
                var dic = GetLocationProperty();

                client.DefaultRequestHeaders.Add("x-access-token", "YOUR_ACCESS_TOKEN");
                var url = Config.MonitorUrl;
                var item = new
                {
                    IPRequest = host.AddressList.FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork).ToString(),
                    Event = new
                    {
                        Type = tipo == StatusProcess.Error || tipo == StatusProcess.Warning ? 2 : tipo == StatusProcess.Info ? 1 : 0,
                        Subject = subject,
                        Body = body,
                        Exception = body
                    },
                    Application = new
                    {
                        AppId = new
                        {
                            Id = "YOUR_APP_ID"
                        },
                        Name = Environment.MachineName,
                        Path = Environment.CurrentDirectory,
                        Verson = Assembly.GetExecutingAssembly().GetName().Version,
                        Url = "",
                        Domain = "",
                        TargetFramework = Environment.OSVersion.VersionString,
                        ProcessorCount = Environment.ProcessorCount,
                        Location = new
                        {
                            Longitude = dic["Longitude"],
                            Latitude = dic["Latitude"],
                        },
                        Error = "",
                        AdditionalInformation = ""
                    },
                    Node = new
                    {
                        BatchId = Config.BatchId,
                        Url = Config.UrlCoreBase
                    },
                    Extra = ""
                };

                // The response is disposed without checking its status, so a rejected post does
                // not affect the sync loop.
                using (await client.PostAsJsonAsync(url, item))
                {
                }
            }
        }

        /// <summary>
        /// Sends an HTML e-mail to Config.SUPORTEEmail over the configured SMTP server. The mail
        /// holds a table of machine and assembly details, the given body in a pre block, and
        /// side-by-side tables of the source and destination parameters.
        /// </summary>
        private void NotifyAdministrators(string subject, string body)
        {
            var smtpClient = new SmtpClient(Config.SmtpHost, Config.SmtpPort)
            {
                UseDefaultCredentials = false,
                Credentials = new NetworkCredential(Config.SmtpUser, Config.SmtpPass),
                EnableSsl = Config.SmtpEnableSsl
            };

            var src = string.Empty;
            // A null parameter list counts as empty, leaving an empty table. Each parameter adds
            // one header-and-value row.
            foreach (var cfg in Settings.ParametrizacaoOrigem ?? new List<Parametro>())
                src += $"<tr><th>{cfg.Nome}</th><td>{cfg.Valor}</td></tr>\r\n";

            var dst = string.Empty;
            foreach (var cfg in Settings.ParametrizacaoDestino ?? new List<Parametro>())
                dst += $"<tr><th>{cfg.Nome}</th><td>{cfg.Valor}</td></tr>\r\n";

            // In this interpolated verbatim string, doubled quotes and doubled braces stand for
            // single literal ones. The caller's body is replaced by the wrapped HTML.
            body =
                $@"
                <style> 
                    @import url(http://fonts.googleapis.com/css?family=Roboto:400,400italic,700,700italic,300,300italic);
                    th {{ text-align: left; }}
                </style>
                <div style=""margin:0;padding:0;background:#f0f0f0;font-family:'Roboto',sans-serif;"">
                    <div style='background:#1565C0;color:#fff;width:100%;margin:0;padding:3px;text-align:center;'>
                        <img style='height:100px;' src='http://resources.example/logos/brand-white-vertical.png' alt='...' />
                    </div>
                    <div style='margin:0;padding:32px!important;'>
                        <h2>{Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase)}</h2>
                        <pre>
                            <table>
                                <tr><th>Assembly</th><td>{Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase)}</td></tr>
                                <tr><th>Versão</th><td>{Assembly.GetExecutingAssembly().GetName().Version}</td></tr>
                                <tr><th>Máquina</th><td>{Environment.MachineName}</td></tr>
                                <tr><th>Domínio</th><td>{Environment.UserDomainName}</td></tr>
                                <tr><th>Usuário</th><td>{Environment.UserName}</td></tr>
                                <tr><th>Diretório</th><td>{Environment.CurrentDirectory}</td></tr>
                                <tr><th>Versão S.O.</th><td>{Environment.OSVersion}</td></tr>
                                <tr><th>Processadores</th><td>{Environment.ProcessorCount}</td></tr>
                            </table>
                        </pre>
                    </div>
                    <pre>
                        {body}
                    </pre>
                    <pre>
                        <table>
                            <tr>
                                <td>
                                    <table>
                                        {src}
                                    </table>
                                </td>
                                <td>
                                    <table>
                                        {dst}
                                    </table>
                                </td>
                            </tr>
                        </table>
                    </pre>
                    <div style='background:#3f51b5;color:#eee;margin:0;padding:10px;text-align:center;font-size:90%;'>Lumen Systems &copy; {DateTime.Today.Year}.</div>
                </div>
            ";

            var message = new MailMessage
            {
                Subject = subject,
                IsBodyHtml = true,
                Body = body,
                From = new MailAddress(Config.SmtpUser)
            };

            // The single recipient is the support address from Config, and the sender is the SMTP
            // user.
            message.To.Add(Config.SUPORTEEmail);

            smtpClient.Send(message);
            smtpClient.Dispose();
        }

        /// <summary>
        /// necessario add o assembly
        /// System.Device
        /// </summary>
        public Dictionary<string, string> GetLocationProperty()
        {
            // Returns both keys on every path. Coordinates use the current culture's number
            // format, and the keys hold empty strings when the position is unknown or reading it
            // throws.
            var watcher = new GeoCoordinateWatcher();
            var dic = new Dictionary<string, string>();
            try
            {
                var coord = watcher.Position.Location;
                if (!coord.IsUnknown)
                {
                    dic.Add("Latitude", coord.Latitude.ToString());
                    dic.Add("Longitude", coord.Longitude.ToString());
                }
                else
                {
                    dic.Add("Latitude", "");
                    dic.Add("Longitude", "");
                }
            }
            catch
            {
                dic.Add("Latitude", "");
                dic.Add("Longitude", "");
            }
            return dic;
        }

        /// <summary>
        /// Posts the service record with a Bearer token. If the response is not 200 OK, it waits 60
        /// to 199 seconds and posts once more, ignoring the result of that retry.
        /// </summary>
        private async Task SalvarService(string token, ServicoIntegracao servico)
        {
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer",
                                                                        token);

                // UrlCoreBase is joined directly to the route, so it has to end with its own path
                // separator.
                var url = $"{ralmelio.services.service.Infra.Settings.UrlBase.UrlCoreBase}ServicoIntegracao/SaveAsync";

                using (var response = await client.PostAsJsonAsync(url, servico))
                {
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        Thread.Sleep(new TimeSpan(0, 0, new Random().Next(60, 200)));
                        using (await client.PostAsJsonAsync(url, servico))
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fetches the service record by ID from the core. It returns null when no core token
        /// exists or when any step throws.
        /// </summary>
        private async Task<ServicoIntegracao> GetServiceById(Guid id)
        {
            try
            {
                var token =
                    Credentials.Auths.FirstOrDefault(obj => obj.UrlPoint == UrlBase.UrlCoreBase);

                if (token == null)
                    return null;

                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization =
                        new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer",
                            token.TokenAccess);

                    var url = $"{UrlBase.UrlCoreBase}ServicoIntegracao/GetByCodigoAsync/{id}";

                    using (var response = await client.GetAsync(url))
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        // The body of a non-success response is still deserialized. A body that is
                        // not a valid record throws and so yields null through the catch.
                        if (content == null)
                            return null;

                        return JsonConvert.DeserializeObject<ServicoIntegracao>(content);
                    }
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Each token is the first credential whose UrlPoint exactly equals the endpoint address or
        /// the core base URL. Missing ones come back as null, not as errors.
        /// </summary>
        private Auth GetProviders(out Auth tokenDestino, out Auth authTokenCore, out int intervaloHora, out int intervaloMinuto, out List<TimeSpan> daily)
        {
            var tokenSource = Credentials.Auths.FirstOrDefault(obj => obj.UrlPoint == _jobRun.ConfigService.EndPointOrigem.EnderecoAcesso);
            tokenDestino = Credentials.Auths.FirstOrDefault(obj => obj.UrlPoint == _jobRun.ConfigService.EndPointDestino.EnderecoAcesso);
            authTokenCore = Credentials.Auths.FirstOrDefault(obj => obj.UrlPoint == UrlBase.UrlCoreBase);

            try
            {
                // A blank Horarios gives a null list, which the loop treats as "run every pass". A
                // parse failure is rethrown as an ArgumentException that stops this pass.
                if (string.IsNullOrWhiteSpace(_jobRun.ConfigService.Execucao.Diaria.Horarios))
                    daily = null;
                else
                    daily = BizBsyncCore.Daily(_jobRun.ConfigService.Execucao.Diaria.Horarios);
            }
            catch
            {
                throw new ArgumentException("Erro ao obter frequência da execução, processo inoperante até correção.");
            }

            // If Execucao, Intervalo or Erro.Intervalo is null, these reads throw and the pass
            // ends in the catch block.
            intervaloHora = (int)_jobRun.ConfigService.Execucao.Intervalo.Hora;
            intervaloMinuto = (int)_jobRun.ConfigService.Execucao.Intervalo.Minuto;

            _jobRun.ConfigService.Origem.RegistrosPacote = _jobRun.ConfigService.Origem.RegistrosPacote;
            Intervaloerro = (int)_jobRun.ConfigService.Execucao.Erro.Intervalo.Minuto;

            // Zero hours and zero minutes become a five-minute interval, so the post-run sleep is
            // never zero.
            if (intervaloHora == 0 && intervaloMinuto == 0)
                intervaloMinuto = 5;

            return tokenSource;
        }

        /// <summary>
        /// Both endpoints need a secret key, an access key and an address, and the source type must
        /// be set. Each gap throws with the service name and code in the message.
        /// </summary>
        private void ValidateRequirements()
        {
            if (string.IsNullOrWhiteSpace(_jobRun.ConfigService.EndPointOrigem.ChaveSecreta) ||
                string.IsNullOrWhiteSpace(_jobRun.ConfigService.EndPointOrigem.ChaveAcesso) ||
                string.IsNullOrWhiteSpace(_jobRun.ConfigService.EndPointOrigem.EnderecoAcesso))
                throw new ArgumentException("Parâmetros de EndPoint de origem do serviço '" + _jobRun.ConfigService.Nome + "' (" +
                                            _jobRun.ConfigService.Codigo + ") estão incompletos.");

            if (string.IsNullOrWhiteSpace(_jobRun.ConfigService.EndPointDestino.ChaveAcesso) ||
                string.IsNullOrWhiteSpace(_jobRun.ConfigService.EndPointDestino.ChaveSecreta) ||
                string.IsNullOrWhiteSpace(_jobRun.ConfigService.EndPointDestino.EnderecoAcesso))
                throw new ArgumentException("Parâmetros de EndPoint de destino do serviço '" + _jobRun.ConfigService.Nome +
                                            "' (" + _jobRun.ConfigService.Codigo + ") estão incompletos.");

            if (_jobRun.ConfigService.Origem.Tipo == null)
                throw new ArgumentNullException("O tipo de origem do serviço '" + _jobRun.ConfigService.Nome + "' (" +
                                                _jobRun.ConfigService.Codigo + ") deve ser informado.");
        }
        #endregion
    }
}
