/*
 * Talks to a JSON HTTP API for the sync framework. GetChanges posts the configured sync parameter
 * to GetChangesEndPointInfo.Url and reads back a list of ItemChange records. SaveChanges and
 * SaveListChanges post changes to that same Url, or to UrlDelete for deletions, and record one
 * SaveItem per item in a SaveResult. Each call builds its own HttpClient with a ten-minute timeout
 * and a Bearer token taken from GetChangesEndPointInfo.Token. On a 401 response the call gets a
 * new token through UpdateToken, which also stores it back into GetChangesEndPointInfo, and
 * repeats the same request once. Async HTTP calls are run as blocking calls through
 * AsyncHelpers.RunSync.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using ralmelio.entities;
using Newtonsoft.Json;
using static ralmelio.services.service.Infra.Settings;

namespace ralmelio.services.service.Infra
{
    /// <summary>
    /// Subclasses must fill GetChangesEndPointInfo (Url, UrlBase, Token, SyncParameter and, when
    /// wanted, UrlDelete) before calling the operations below, because all three read their
    /// addresses, token and parameter from that object.
    /// </summary>
    public abstract class ApiSyncProvider<TEntity> : DefaultSyncProvider<TEntity> where TEntity : class
    {
        private readonly HttpClient _client;

        /// <summary>
        ///     Informações da requisição dos dados.
        /// </summary>
        public ApiEndpointInfo GetChangesEndPointInfo { get; }

        /// <summary>
        ///     Informações da requisição do salvamento de dados.
        /// </summary>
        public ApiEndpointInfo SaveChangesEndPointInfo { get; }

        /// <summary>
        /// Both endpoint objects start with Method set to POST, but the requests below call
        /// PostAsJsonAsync directly and do not read Method.
        /// </summary>
        protected ApiSyncProvider()
        {
            _client = new HttpClient();

            GetChangesEndPointInfo = new ApiEndpointInfo { Method = HttpMethod.Post };
            SaveChangesEndPointInfo = new ApiEndpointInfo { Method = HttpMethod.Post };
        }

        /// <summary>
        /// When disposing is false nothing is released; the null-conditional call tolerates a
        /// client that was never created.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposing) return;
            _client?.Dispose();
        }

        /// <summary>
        /// Posts SyncParameter as JSON and deserializes the reply into the change list. A failing
        /// status other than 401 throws with the response body in the message. A 401 refreshes the
        /// token and retries exactly once, and a failing retry also throws.
        /// </summary>
        public override IEnumerable<ItemChange<TEntity>> GetChanges()
        {
            using (var client = new HttpClient())
            {
                var uri = new Uri(GetChangesEndPointInfo.Url);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                    "Bearer",
                    GetChangesEndPointInfo.Token);
                // Replaces the default HttpClient timeout; a request running longer than ten
                // minutes is cancelled and surfaces as an exception from RunSync.
                client.Timeout = TimeSpan.FromMinutes(10);

                using (var response = AsyncHelpers.RunSync(() =>
                    client.PostAsJsonAsync(uri, GetChangesEndPointInfo.SyncParameter)))
                {
                    // && binds tighter than ||, so this throws when the response is null or when
                    // it failed with any code other than 401; a 401 falls through to the retry
                    // below.
                    if (response == null || !response.IsSuccessStatusCode && response.StatusCode != HttpStatusCode.Unauthorized)
                        throw new Exception("Problema ao tentar acessar api " + GetChangesEndPointInfo.Url + ", segue descrição do erro :  " +
                                            response.Content.ReadAsStringAsync().Result);

                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // UpdateToken also writes the new token into GetChangesEndPointInfo.Token,
                        // so later calls on this provider start with it.
                        var tk = UpdateToken();
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", tk);

                        using (var responseteste = AsyncHelpers.RunSync(() =>
                                client.PostAsJsonAsync(uri, GetChangesEndPointInfo.SyncParameter)))
                        {
                            if (responseteste == null || !responseteste.IsSuccessStatusCode)
                            {
                                throw new Exception("Problema ao tentar acessar api " + GetChangesEndPointInfo.Url + ", segue descrição do erro :  " +
                                                    response.Content.ReadAsStringAsync().Result);
                            }
                            // BuildGet reads the body before this using block disposes the retried
                            // response.
                            return BuildGet(responseteste);
                        }
                    }

                    return BuildGet(response);
                }
            }
        }

        /// <summary>
        /// ReadAsAsync deserializes the body according to its media type, so the API must return an
        /// array of ItemChange&lt;TEntity&gt; for this to succeed.
        /// </summary>
        private static IEnumerable<ItemChange<TEntity>> BuildGet(HttpResponseMessage response)
        {
            var retorno = AsyncHelpers.RunSync(() => response.Content.ReadAsAsync<IEnumerable<ItemChange<TEntity>>>());
            return retorno;
        }

        /// <summary>
        /// Sends items in batches of at most 200 per group: items with no entity on a SaveAsync
        /// path, deletions when UrlDelete is set, and everything else. Deletions are posted one by one
        /// to UrlDelete, saves as one batch to Url.
        /// </summary>
        public override SaveResult SaveListChanges(IEnumerable<ItemChange<TEntity>> items)
        {
            // The stopwatch only feeds the console line at the end; StartTime and EndTime in the
            // result are taken separately from the wall clock.
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();

            // Batch saves also go to GetChangesEndPointInfo.Url, the same address GetChanges posts
            // to.
            var uri = new Uri(GetChangesEndPointInfo.Url);
            var infoprocess = new SaveResult { StartTime = DateTime.Now };

            using (var client = new HttpClient())
            {
                client.Timeout = TimeSpan.FromMinutes(10);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                    "Bearer",
                    GetChangesEndPointInfo.Token);
                // Every item is stamped with the sync parameter before grouping, so each posted
                // item carries it.
                items.ToList().ForEach(obj => obj.SyncIdentification = GetChangesEndPointInfo.SyncParameter);

                // The three groups are lazy queries and are re-evaluated each time they are
                // enumerated. Later groups exclude items by EntityID from earlier ones. Each group
                // is capped at 200, so with 500 plain saves only the first 200 are posted and
                // reported by this call.
                var listNoAction = items.Where(item => item.Entity == null && uri.AbsolutePath.Contains("SaveAsync")).Take(200);

                // Deletions form their own group only when UrlDelete is set; otherwise Excluir
                // items stay in listSave and go to Url inside the batch.
                var listDelete = items.Where(item => listNoAction.All(obj => obj.EntityID != item.EntityID) && item.ChangeKind == ChangeKind.Excluir && !string.IsNullOrWhiteSpace(GetChangesEndPointInfo.UrlDelete)).Take(200);

                var listSave = items.Where(item => listNoAction.All(obj => obj.EntityID != item.EntityID) && listDelete.All(obj => obj.EntityID != item.EntityID)).Take(200);

                // Items with no entity on a SaveAsync endpoint are not sent at all; they are
                // reported as successful with code 410 Gone and a null response.
                listNoAction.ToList().ForEach(item => infoprocess.Items.Add(new SaveItem()
                {
                    ChangeKind = item.ChangeKind,
                    EntityID = item.EntityID,
                    Status = SaveStatus.Success,
                    Code = HttpStatusCode.Gone,
                    Response = null
                }));

                HttpResponseMessage response;
                // The whole listSave group goes as one JSON array in a single POST, and that one
                // response stands for all of its items.
                using (response = AsyncHelpers.RunSync(() => client.PostAsJsonAsync(uri, listSave)))
                {
                    // As in GetChanges, the only failure code that passes this check is 401.
                    if (response == null || !response.IsSuccessStatusCode && response.StatusCode != HttpStatusCode.Unauthorized)
                        throw new Exception("Problema ao tentar acessar api  " + GetChangesEndPointInfo.Url + ", segue descrição do erro :  " +
                                            response.Content.ReadAsStringAsync().Result);

                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        var tk = UpdateToken();
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", tk);
                        // After this retry no status check is made: a still-failing reply does not
                        // throw, and the items below are recorded as Fail with its status code.
                        response = AsyncHelpers.RunSync(() => client.PostAsJsonAsync(uri, listSave));
                    }

                    var content = AsyncHelpers.RunSync(() => response.Content.ReadAsStringAsync());
                    var resultcontent = JsonConvert.DeserializeObject<IEnumerable<ItemChange<TEntity>>>(content);
                    // Every item in the batch gets the same response body, status and code,
                    // because the API answers once for the whole batch.
                    listSave.ToList().ForEach(item =>
                    {
                        infoprocess.Items.Add(new SaveItem()
                        {
                            ChangeKind = item.ChangeKind,
                            EntityID = item.EntityID,
                            Response = AsyncHelpers.RunSync(() => response.Content.ReadAsStringAsync()),
                            Status = response.IsSuccessStatusCode ? SaveStatus.Success : SaveStatus.Fail,
                            Code = response.StatusCode
                        });
                    });
                }

                // Deletions are posted one at a time to UrlDelete, whose endpoint takes a single item.
                foreach (var itemDelete in listDelete.ToList())
                using (response = AsyncHelpers.RunSync(() => client.PostAsJsonAsync(new Uri(GetChangesEndPointInfo.UrlDelete), itemDelete)))
                {
                    // A failed delete with a code other than 401 throws, which abandons the
                    // remaining deletions and the whole SaveResult built so far.
                    if (response == null || !response.IsSuccessStatusCode && response.StatusCode != HttpStatusCode.Unauthorized)
                        throw new Exception("Problema ao tentar acessar api " + GetChangesEndPointInfo.Url + ", segue descrição do erro :  " +
                                            response.Content.ReadAsStringAsync().Result);

                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        var tk = UpdateToken();
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", tk);
                        response = AsyncHelpers.RunSync(() => client.PostAsJsonAsync(new Uri(GetChangesEndPointInfo.UrlDelete), itemDelete));
                    }

                    // Unlike the batch, each deletion is recorded from its own response.
                    infoprocess.Items.Add(new SaveItem()
                    {
                        ChangeKind = itemDelete.ChangeKind,
                        EntityID = itemDelete.EntityID,
                        Response = AsyncHelpers.RunSync(() => response.Content.ReadAsStringAsync()),
                        Status = response.IsSuccessStatusCode ? SaveStatus.Success : SaveStatus.Fail,
                        Code = response.StatusCode
                    });
                }
            }
            stopWatch.Stop();
            // The elapsed time is only written to the console and is not stored in the result.
            Console.WriteLine("Time {0}", stopWatch.Elapsed);
            infoprocess.EndTime = DateTime.Now;
            return infoprocess;
        }

        /// <summary>
        /// Posts each item separately, in input order, and records one SaveItem per item, including
        /// EntityCode. No failure status throws here. Failures, including a 401 that persists after
        /// one token refresh, are recorded as Fail.
        /// </summary>
        public override SaveResult SaveChanges(IEnumerable<ItemChange<TEntity>> items)
        {
            var uri = new Uri(GetChangesEndPointInfo.Url);
            var infoprocess = new SaveResult { StartTime = DateTime.Now };

            using (var client = new HttpClient())
            {
                client.Timeout = TimeSpan.FromMinutes(10);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                    "Bearer",
                    GetChangesEndPointInfo.Token);
                foreach (var item in items)
                {
                    // Each item starts from the base Url and switches to UrlDelete only when it is
                    // an Excluir item and UrlDelete is set.
                    var itemUri = uri;

                    //DELETE
                    if (item.ChangeKind == ChangeKind.Excluir && !string.IsNullOrWhiteSpace(GetChangesEndPointInfo.UrlDelete)) itemUri = new Uri(GetChangesEndPointInfo.UrlDelete);

                    // The SaveAsync test runs on the URI chosen for this item. A deletion routed
                    // to UrlDelete is therefore still sent with a null entity unless that path
                    // also contains SaveAsync.
                    if (item.Entity == null && itemUri.AbsolutePath.Contains("SaveAsync"))
                    {
                        infoprocess.Items.Add(new SaveItem()
                        {
                            ChangeKind = item.ChangeKind,
                            EntityID = item.EntityID,
                            EntityCode = item.EntityCode,
                            Status = SaveStatus.Success,
                            Code = HttpStatusCode.Gone,
                            Response = null
                        });
                        continue;
                    }

                    // Each posted item carries the sync parameter in SyncIdentification.
                    item.SyncIdentification = GetChangesEndPointInfo.SyncParameter;
                    HttpResponseMessage response;
                    using (response = AsyncHelpers.RunSync(() => client.PostAsJsonAsync(itemUri, item)))
                    {
                        item.SyncIdentification = GetChangesEndPointInfo.SyncParameter;

                        // Only a 401 triggers a token refresh and one resend; the resent response
                        // replaces the first one in the SaveItem recorded below.
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            var tk = UpdateToken();
                            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", tk);
                            response = AsyncHelpers.RunSync(() => client.PostAsJsonAsync(itemUri, item));
                        }
                        infoprocess.Items.Add(new SaveItem()
                        {
                            ChangeKind = item.ChangeKind,
                            EntityID = item.EntityID,
                            EntityCode = item.EntityCode,
                            Response = AsyncHelpers.RunSync(() => response.Content.ReadAsStringAsync()),
                            Status = response.IsSuccessStatusCode ? SaveStatus.Success : SaveStatus.Fail,
                            Code = response.StatusCode
                        });
                    }
                }
            }
            infoprocess.EndTime = DateTime.Now;
            return infoprocess;
        }

        /// <summary>
        /// Finds the stored credential whose UrlPoint equals UrlBase and fetches a fresh token with
        /// its user and password. The token is written to both the credential and
        /// GetChangesEndPointInfo.Token. No matching credential throws ApplicationException. A
        /// blank token throws only after it has already been stored.
        /// </summary>
        private String UpdateToken()
        {
            var autenticacao = Credentials.Auths.FirstOrDefault(obj => obj.UrlPoint == GetChangesEndPointInfo.UrlBase);
            if (autenticacao == null)
                throw new ApplicationException("Não foi possível recuperar a credencial de autenticação.");

            autenticacao.TokenAccess = Credentials.GetTokenServiceInProgress(autenticacao.UrlPoint, autenticacao.Usuario, autenticacao.Senha);

            GetChangesEndPointInfo.Token = autenticacao.TokenAccess;
            if (string.IsNullOrWhiteSpace(autenticacao.TokenAccess))
                throw new Exception("Problema ao tentar atualizar token expirado.");
            return autenticacao.TokenAccess;
        }
    }
}
