/*
 * Exposes the synchronization endpoints for product groups: clients pull pending changes, push
 * saves and deletes, and report back the outcome of each change. GetTakeAsync asks the shared
 * CoreSync helper for the pending items of the "GroupOfProduct" class and fills each one with its
 * current entity. SaveAsync and DeleteAsync instead work through a biz.Grupo built per request
 * from the caller's credentials, and SaveStatusAsync passes an item back to CoreSync to record its
 * result. Save, delete and status failures are folded into the returned item with HTTP 200, so
 * callers must read StatusProcess rather than the HTTP status code.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Data;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using ralmelio.data.infra;

namespace ralmelio.api.WebApi
{
    [RoutePrefix("Grupo")]
    [Authorize]
    public class GrupoController : ApiController
    {
        /// <summary>
        /// Created once per controller instance and used by GetTakeAsync and SaveStatusAsync, while
        /// the credential-bound biz.Grupo objects are created inside each call.
        /// </summary>
        private readonly biz.CoreSync<entities.Grupo> _bizCoresSync;

        public GrupoController()
        {
            this._bizCoresSync = new biz.CoreSync<entities.Grupo>();
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(entities.ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                var biz = new biz.Grupo { Credentials = User.GetCredentials() };

                // The blocking lookup runs on a thread-pool thread through Task.Run. The items it
                // returns carry an EntityID but still need their Entity loaded.
                var itens = await Task.Run(() => this._bizCoresSync.GetItensToSync(sync, ralmelio.data.Classe.Get("GroupOfProduct")));

                // Entities load one at a time, each awaited before the next, so N pending items
                // cost N sequential Get calls. An exception from any one of them sends the whole
                // batch to the 500 response.
                foreach (var item in itens)
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, itens.ToSync());
            }
            catch (Exception ex)
            {
                // Unlike the other endpoints, a failure here returns 500 with only the message,
                // because there is no single item to carry a status.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        /// <summary>
        /// Of the four endpoints, only this one has the request/response logging attribute.
        /// </summary>
        [Models.Security.LogRequestAndResponseHandler]
        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(entities.ItemChange<entities.Grupo> item)
        {
            try
            {
                var biz = new biz.Grupo { Credentials = User.GetCredentials() };

                // The item takes whatever Save returns, so the client gets back the persisted
                // entity rather than the one it posted.
                item.Entity = await Task.Run(() => biz.Save(item.Entity));
                // ClassID is set only on success; on failure the item goes back with the ClassID
                // it arrived with.
                item.ClassID = data.Classe.Get("GroupOfProduct");

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException bizEx)
            {
                // não precisa realizar log no server central pois este tipo de erro eh esperado, pois já validado em outros pontos.
                item.StatusProcess = entities.StatusProcess.Warning;
                // Message and stack trace travel back in the body while the response stays HTTP
                // 200.
                item.ErrorMessage = bizEx.Message;
                item.StackTrace = bizEx.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // if error eh de relacionamento, reenviar para o servidor depois de um tempo.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? entities.StatusProcess.Warning : entities.StatusProcess.Error;
                // The "FOREIGN KEY" test is a case-sensitive substring match on the message alone:
                // a match gives Warning, anything else, such as a timeout, gives Error.
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(entities.ItemChange<entities.Grupo> item)
        {
            try
            {
                // SetSincronize receives the item as posted, including the StatusProcess and
                // ErrorMessage the client filled in.
                await Task.Run(() => this._bizCoresSync.SetSincronize(item));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException bizEx)
            {
                // não precisa realizar log no server central pois este tipo de erro eh esperado, pois já validado em outros pontos.
                item.StatusProcess = entities.StatusProcess.Warning;
                item.ErrorMessage = bizEx.Message;
                item.StackTrace = bizEx.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Any non-business failure here becomes Error with no check of the message, unlike
                // SaveAsync and DeleteAsync.
                item.StatusProcess = entities.StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(entities.ItemChange<entities.Grupo> item)
        {
            try
            {
                var biz = new biz.Grupo { Credentials = User.GetCredentials() };

                // Only EntityID is used; the Entity payload of the item plays no part in the
                // delete.
                await Task.Run(() => biz.Delete(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException bizEx)
            {
                // não precisa realizar log no server central pois este tipo de erro eh esperado, pois já validado em outros pontos.
                item.StatusProcess = entities.StatusProcess.Warning;
                item.ErrorMessage = bizEx.Message;
                item.StackTrace = bizEx.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // if error eh de relacionamento, reenviar para o servidor depois de um tempo.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? entities.StatusProcess.Warning : entities.StatusProcess.Error;
                // Delete looks for "REFERENCE" rather than "FOREIGN KEY". A match yields Warning,
                // anything else Error.
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
