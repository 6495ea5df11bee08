/*
 * Exposes POST endpoints that let an authorized client pull pending product-type changes and push
 * saves, deletions and sync acknowledgements back. GetTakeAsync reads a batch of pending change
 * records from the CoreSync field and fills each one with the current entity from the business
 * layer. SaveStatusAsync reports back through that same field. SaveAsync and DeleteAsync build a
 * business object carrying the caller's credentials on each call. Except for GetTakeAsync, every
 * failure is answered with status 200 and the item annotated, so the client reads the outcome from
 * the item rather than from the HTTP code.
 */
using ralmelio.apiposnativo.Models.Security;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.entities;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;

namespace ralmelio.apiposnativo.WebApi
{
    [RoutePrefix("TipoProduto")]
    [Authorize]
    public class TipoProdutoController : ApiController
    {
        private readonly CoreSync<ralmelio.entities.TipoProduto> _bizCoresSync;

        public TipoProdutoController()
        {
            _bizCoresSync = new CoreSync<ralmelio.entities.TipoProduto>();
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigem sync)
        {
            try
            {
                var biz = new ralmelio.biz.TipoProduto { Credentials = User.GetCredentials() };

                // The batch size falls back to 100 when the client sends no RegistrosPacote; a
                // value of 25 limits the batch to 25 records.
                var itenstosync = await Task.Run(() => _bizCoresSync.GetItensToSync(Classe.Get("TypeOfProduct"), sync.RegistrosPacote ?? 100));

                // Each entity is awaited before the next is fetched, so a batch of N records costs
                // N sequential biz.Get calls.
                foreach (var item in itenstosync) item.Entity = await Task.Run(() => biz.Get(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, itenstosync.ToSync());
            }
            catch (Exception ex)
            {
                // Unlike the other endpoints, a failure here returns 500 with only the exception
                // message, since there is no single item to annotate.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }

        }

        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<ralmelio.entities.TipoProduto> item)
        {
            try
            {
                var biz = new ralmelio.biz.TipoProduto { Credentials = User.GetCredentials() };

                var result = await Task.Run(() => biz.Save(item.Entity));

                // The entity returned by Save replaces the one the client sent, and ClassID is
                // stamped, so the reply carries the stored state and its class.
                item.Entity = result;
                item.ClassID = Classe.Get("TypeOfProduct");

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException bex)
            {
                // Business rule violations are marked Error and still returned with 200, so the
                // client handles the item rather than the request.
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = bex.Message;
                item.StackTrace = bex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // An exception whose message contains "FOREIGN KEY" is marked Error like a
                // business failure; any other exception is marked Failed.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.Error : StatusProcess.Failed;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<ralmelio.entities.TipoProduto> item)
        {
            try
            {
                // The entity ID, the class ID and the ChangeKind sent by the client are handed to
                // SetSincronize; on success the item is echoed back unchanged.
                await Task.Run(() => _bizCoresSync.SetSincronize(item.EntityID, Classe.Get("TypeOfProduct"), item.ChangeKind));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException bex)
            {
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = bex.Message;
                item.StackTrace = bex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Every non-business exception counts as Failed here, with no message test as in
                // SaveAsync and DeleteAsync.
                item.StatusProcess = StatusProcess.Failed;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }


        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<ralmelio.entities.TipoProduto> item)
        {

            try
            {
                var biz = new ralmelio.biz.TipoProduto { Credentials = User.GetCredentials() };

                // Only EntityID is used; any entity payload in the item is ignored when deleting.
                await Task.Run(() => biz.Delete(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException bex)
            {
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = bex.Message;
                item.StackTrace = bex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // An exception whose message contains "REFERENCE" is marked Error; any other
                // exception is marked Failed.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.Error : StatusProcess.Failed;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }


        }
    }
}
