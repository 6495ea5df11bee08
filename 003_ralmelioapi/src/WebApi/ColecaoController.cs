/*
 * Serves collection entities to a sync client through authenticated POST routes under "Colecao".
 * One route lists pending changes together with their current entities. The others save an entity,
 * record a sync status or delete by ID. Pending changes come from the CoreSync field, keyed by the
 * class ID that Classe.Get returns for "CollectionOfProduct". Reads, saves and deletes go through
 * a biz.Colecao built per call with the caller's credentials. Write routes answer HTTP 200 even on
 * failure and fill StatusProcess, ErrorMessage and StackTrace on the returned item, so callers
 * must check StatusProcess, not the status code.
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
    [RoutePrefix("Colecao")]
    [Authorize]
    public class ColecaoController : ApiController
    {
        /// <summary>
        /// Used only by GetTakeAsync and SaveStatusAsync, and unlike the biz objects it is given no
        /// credentials.
        /// </summary>
        private readonly CoreSync<entities.Colecao> _bizCoresSync;

        public ColecaoController()
        {
            _bizCoresSync = new CoreSync<entities.Colecao>();
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<System.Net.Http.HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                // Credentials come from the authenticated User of this request; this object only
                // loads entities and is not used for the change query below.
                var biz = new biz.Colecao { Credentials = User.GetCredentials() };

                var itensToSync = await Task.Run(() => _bizCoresSync.GetItensToSync(sync, Classe.Get("CollectionOfProduct")));

                // Entities load one at a time, each awaited before the next, so N pending changes
                // cost N sequential Get calls; an empty list skips the loop.
                foreach (var item in itensToSync)
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, itensToSync.ToSync());
            }
            catch (System.Exception ex)
            {
                // Unlike the write routes, a failure here returns 500 with only the message text,
                // so the client gets no partial list.
                return Request.CreateResponse(System.Net.HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [LogRequestAndResponseHandler]
        [Route("SaveAsync")]
        [HttpPost]
        public async Task<System.Net.Http.HttpResponseMessage> SaveAsync(entities.ItemChange<entities.Colecao> item)
        {
            try
            {

                var biz = new biz.Colecao { Credentials = User.GetCredentials() };

                item.Entity = await Task.Run(() => biz.Save(item.Entity));

                // Set only after Save succeeds; on either catch path the item keeps whatever
                // ClassID the client sent.
                item.ClassID = Classe.Get("CollectionOfProduct");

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
                // A message containing "FOREIGN KEY" (case-sensitive Contains) is reported as
                // BusinessError like a rule violation; any other message, such as a timeout,
                // becomes SystemError.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.BusinessError : StatusProcess.SystemError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<System.Net.Http.HttpResponseMessage> SaveStatusAsync(ItemChange<entities.Colecao> item)
        {
            try
            {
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
                // No message check here: every failure that is not a BusinessException is
                // SystemError.
                item.StatusProcess = StatusProcess.SystemError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
        }

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<System.Net.Http.HttpResponseMessage> DeleteAsync(entities.ItemChange<entities.Colecao> item)
        {
            try
            {
                var biz = new biz.Colecao { Credentials = User.GetCredentials() };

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
                // Delete checks "REFERENCE" instead of "FOREIGN KEY", so a delete blocked by a
                // referencing row becomes BusinessError; the match is case-sensitive.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.BusinessError : StatusProcess.SystemError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
        }
    }
}
