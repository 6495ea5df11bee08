/*
 * Serves payment-term entities to a sync client through authenticated POST routes under
 * "CondicaoPagamento". GetTakeAsync asks the CoreSync field for pending changes of the class ID
 * that Classe.Get returns for "PaymentTerm", then attaches each current entity. SaveAsync,
 * SaveStatusAsync and DeleteAsync act on one posted ItemChange. SaveAsync and DeleteAsync create a
 * biz.CondicaoPagamento per call with the caller's credentials. Failures on these three routes
 * still return HTTP 200 with the item's StatusProcess, ErrorMessage and StackTrace set. Only
 * GetTakeAsync answers 500.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http;
using System.Net.Http;
using ralmelio.api.Models.Security;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.entities;

namespace ralmelio.api.WebApi
{
    [RoutePrefix("CondicaoPagamento")]
    [Authorize]
    public class CondicaoPagamentoController : ApiController
    {
        /// <summary>
        /// Shared by GetTakeAsync and SaveStatusAsync; it carries no credentials of its own.
        /// </summary>
        private readonly CoreSync<entities.CondicaoPagamento> _bizCoresSync;

        public CondicaoPagamentoController()
        {
            _bizCoresSync = new CoreSync<entities.CondicaoPagamento>();
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<System.Net.Http.HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                // Built before the change query but used only for the per-item Get calls.
                var biz = new biz.CondicaoPagamento { Credentials = User.GetCredentials() };

                var itensToSync = await Task.Run(() => _bizCoresSync.GetItensToSync(sync, Classe.Get("PaymentTerm")));

                // Each Get is awaited before the next starts, so five pending changes mean five
                // sequential loads; if no changes are pending, ToSync runs on an empty result.
                foreach (var item in itensToSync)
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, itensToSync.ToSync());
            }
            catch (System.Exception ex)
            {
                // Returns the bare exception message with status 500, with no item list, unlike
                // the write routes.
                return Request.CreateResponse(System.Net.HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [LogRequestAndResponseHandler]
        [Route("SaveAsync")]
        [HttpPost]
        public async Task<System.Net.Http.HttpResponseMessage> SaveAsync(entities.ItemChange<entities.CondicaoPagamento> item)
        {
            try
            {

                var biz = new biz.CondicaoPagamento { Credentials = User.GetCredentials() };

                // The entity returned by Save replaces the posted one, so the response carries
                // whatever Save produced rather than the client's copy.
                item.Entity = await Task.Run(() => biz.Save(item.Entity));

                // Runs only when Save did not throw; error responses keep the client's ClassID.
                item.ClassID = Classe.Get("PaymentTerm");

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.BusinessError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
            catch (System.Exception ex)
            {
                // The class is chosen from the message text: a message containing "FOREIGN KEY"
                // becomes BusinessError, and any other becomes SystemError. Contains is
                // case-sensitive, so "foreign key" would not match.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.BusinessError : StatusProcess.SystemError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<System.Net.Http.HttpResponseMessage> SaveStatusAsync(ItemChange<entities.CondicaoPagamento> item)
        {
            try
            {
                // The posted item is handed to SetSincronize as is, and the same object is echoed
                // back on success.
                await Task.Run(() => _bizCoresSync.SetSincronize(item));

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.BusinessError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
            catch (System.Exception ex)
            {
                // Unlike SaveAsync and DeleteAsync, no message text is inspected here.
                item.StatusProcess = StatusProcess.SystemError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
        }

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<System.Net.Http.HttpResponseMessage> DeleteAsync(entities.ItemChange<entities.CondicaoPagamento> item)
        {
            try
            {
                var biz = new biz.CondicaoPagamento { Credentials = User.GetCredentials() };

                // Only EntityID matters to the delete; the rest of the posted item is simply
                // returned.
                await Task.Run(() => biz.Delete(item.EntityID));

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.BusinessError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
            catch (System.Exception ex)
            {
                // A message containing "REFERENCE" counts as BusinessError, covering a delete
                // refused because other rows point at this one; otherwise SystemError.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.BusinessError : StatusProcess.SystemError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
        }
    }
}
