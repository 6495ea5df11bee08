using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using Newtonsoft.Json;
using ralmelio.bsynccore.Controller;
using ralmelio.entities;
using ralmelio.services.service.Infra;
using static ralmelio.services.service.Infra.Settings;

namespace ralmelio.bsynccore
{
    /// <summary>
    /// Runs the batch's integration services: one SyncController per service, each on its own
    /// thread, and never exits (the Windows service treats an exit as a failure).
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            List<ServicoIntegracao> servicos;
            while (true)
            {
                try
                {
                    servicos = Load();
                    break;
                }
                catch (Exception ex)
                {
                    // The core may not be up yet: try again in a minute.
                    Console.WriteLine("Não foi possível carregar os serviços do lote: " + ex.Message);
                    Thread.Sleep(new TimeSpan(0, 1, 0));
                }
            }

            foreach (var servico in servicos)
            {
                var job = JobRegistry.Get(servico);
                if (job == null)
                {
                    Console.WriteLine("Serviço '" + servico.Nome + "' (" + servico.Codigo + "): nenhum job com o JobID " + servico.JobID + ".");
                    continue;
                }

                var controller = new SyncController(job);
                new Thread(() => AsyncHelpers.RunSync(() => controller.RunAsync())) { Name = servico.Codigo }.Start();
            }

            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Logs in to the core, loads the batch's active services and logs in to each endpoint they
        /// name. Credentials.Auths holds one entry per address, which is how the jobs find tokens.
        /// </summary>
        private static List<ServicoIntegracao> Load()
        {
            Credentials.Auths.Clear();
            var tokenCore = Credentials.GetToken(Config.UrlCoreBase.TrimEnd('/'), Credentials.UserNameCore, Credentials.PasswordCore);
            Credentials.Auths.Add(new Auth { UrlPoint = Config.UrlCoreBase, Usuario = Credentials.UserNameCore, Senha = Credentials.PasswordCore, TokenAccess = tokenCore });

            List<ServicoIntegracao> servicos;
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", tokenCore);
                using (var response = client.GetAsync($"{Config.UrlCoreBase}ServicoIntegracao/GetByBatchIdAsync/{Config.BatchId}").Result)
                {
                    var content = response.Content.ReadAsStringAsync().Result;
                    if (!response.IsSuccessStatusCode)
                        throw new Exception(content);
                    servicos = JsonConvert.DeserializeObject<List<ServicoIntegracao>>(content) ?? new List<ServicoIntegracao>();
                }
            }
            Console.WriteLine(servicos.Count + " serviço(s) no lote " + Config.BatchId + ".");

            foreach (var endPoint in servicos.SelectMany(obj => new[] { obj.EndPointOrigem, obj.EndPointDestino }).Where(obj => !string.IsNullOrWhiteSpace(obj?.EnderecoAcesso)))
            {
                if (Credentials.Auths.Any(obj => obj.UrlPoint == endPoint.EnderecoAcesso))
                    continue;

                var auth = new Auth { UrlPoint = endPoint.EnderecoAcesso, Usuario = endPoint.ChaveAcesso, Senha = endPoint.ChaveSecreta };
                try
                {
                    auth.TokenAccess = Credentials.GetToken(endPoint.EnderecoAcesso, endPoint.ChaveAcesso, endPoint.ChaveSecreta);
                }
                catch (Exception ex)
                {
                    // Kept without a token: the job's first 401 renews it through this entry.
                    Console.WriteLine("Token de " + endPoint.EnderecoAcesso + ": " + ex.Message);
                }
                Credentials.Auths.Add(auth);
            }
            return servicos;
        }
    }
}
