/*
 * Exposes authorized POST endpoints that let a sync client pull pending collection changes, push
 * saves and deletes, and confirm what it has processed. GetTakeAsync asks the shared CoreSync
 * instance for a batch of pending changes and fills each one with the current entity from the
 * business layer. SaveStatusAsync then records a change as synchronized through the same CoreSync.
 * Save, status and delete failures come back inside the returned item with HTTP 200, not as HTTP
 * error codes.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using ralmelio.apiposnativo.Models.Security;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.entities;
using Colecao = ralmelio.entities.Colecao;

namespace ralmelio.apiposnativo.WebApi
{
    [RoutePrefix("Colecao")]
    [Authorize]
    public class ColecaoController : ApiController
    {
        /// <summary>
        /// Created in the constructor and used only by GetTakeAsync and SaveStatusAsync; get, save
        /// and delete go through a new business object built on each request.
        /// </summary>
        private readonly CoreSync<Colecao> _bizCoresSync;

        public ColecaoController() { _bizCoresSync = new CoreSync<Colecao>(); }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigem sync)
        {
            try
            {
                // Built per request so the business object carries the calling user's credentials.
                var biz = new ralmelio.biz.Colecao {Credentials = User.GetCredentials()};
                // The batch size comes from RegistrosPacote and falls back to 100 when the client
                // sends null.
                var syncList = await Task.Run(() => _bizCoresSync.GetItensToSync(Classe.Get("CollectionOfProduct"), sync.RegistrosPacote ?? 100));
                foreach (var item in syncList)
                {
                    var entity = item;
                    // Items are loaded one after another, each call awaited, so a batch of 100
                    // makes 100 sequential Get calls.
                    entity.Entity = await Task.Run(() => biz.Get(item.EntityID));
                }
                // Unlike the other endpoints, any failure here returns HTTP 500 carrying only the
                // exception message.
                return Request.CreateResponse(HttpStatusCode.OK, syncList.ToSync());
            }
            catch (Exception e) { return Request.CreateResponse(HttpStatusCode.InternalServerError, e.Message); }
        }

        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<Colecao> item)
        {
            try
            {
                var biz = new ralmelio.biz.Colecao {Credentials = User.GetCredentials()};
                // The entity returned by Save replaces the one the client sent, so the response
                // carries what the business layer returned.
                item.Entity = await Task.Run(() => biz.Save(item.Entity));
                // ClassID is set only after a successful save; on failure the item goes back with
                // whatever ClassID the client sent.
                item.ClassID = Classe.Get("CollectionOfProduct");
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException e)
            {
                // Business rejections are marked Recusado but still returned with HTTP 200, so the
                // client must read StatusProcess rather than the status code.
                item.StatusProcess = StatusProcess.Recusado;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception e)
            {
                // A message containing "FOREIGN KEY" is treated as a rejection; any other failure
                // becomes Erro.
                item.StatusProcess = e.Message.Contains("FOREIGN KEY") ? StatusProcess.Recusado : StatusProcess.Erro;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<Colecao> item)
        {
            try
            {
                // Marks the change as synchronized by EntityID, the collection class and
                // ChangeKind; on success the item is echoed back unchanged.
                await Task.Run(() => _bizCoresSync.SetSincronize(item.EntityID, Classe.Get("CollectionOfProduct"), item.ChangeKind));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException e)
            {
                item.StatusProcess = StatusProcess.Recusado;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception e)
            {
                // No message text is inspected here, so every non-business failure becomes Erro.
                item.StatusProcess = StatusProcess.Erro;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<Colecao> item)
        {
            try
            {
                var biz = new ralmelio.biz.Colecao {Credentials = User.GetCredentials()};
                await Task.Run(() => biz.Delete(item.EntityID));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException e)
            {
                item.StatusProcess = StatusProcess.Recusado;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception e)
            {
                // Delete failures whose message contains "REFERENCE" become Recusado, others Erro;
                // SaveAsync checks for "FOREIGN KEY" instead.
                item.StatusProcess = e.Message.Contains("REFERENCE") ? StatusProcess.Recusado : StatusProcess.Erro;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
