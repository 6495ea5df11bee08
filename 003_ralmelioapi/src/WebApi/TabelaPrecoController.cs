/*
 * Authorized Web API endpoints for price tables used by a synchronization process. GetTakeAsync
 * returns pending changes for an integration origin/destination with each entity loaded, while
 * SaveAsync, SaveStatusAsync and DeleteAsync apply one change and report the outcome inside the
 * returned ItemChange instead of through the HTTP status. Add and Delete are synchronous variants
 * returning plain results. Each business call uses a new business object carrying the current
 * user's credentials.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.entities;
using TabelaPreco = ralmelio.entities.TabelaPreco;
using ralmelio.api.Models.Security;

namespace ralmelio.api.WebApi
{
    [RoutePrefix("TabelaPreco")]
    [Authorize]
    public class TabelaPrecoController : ApiController
    {

        /// <summary>
        /// Sync helper for price tables, used to read pending changes and to mark them as
        /// synchronized.
        /// </summary>
        private readonly CoreSync<TabelaPreco> _bizCoresSync;

        public TabelaPrecoController()
        {
            _bizCoresSync = new CoreSync<TabelaPreco>();
        }

        #region Assync

        [HttpPost]
        [Route("GetTakeAsync")]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                var biz = new ralmelio.biz.TabelaPreco { Credentials = User.GetCredentials() };
                // Pending changes are fetched for the PriceTable class; their entities are then
                // loaded one at a time, each awaited before the next.
                var items = await Task.Run(() => _bizCoresSync.GetItensToSync(sync, Classe.Get("PriceTable")));

                foreach (var item in items)
                {
                    var entity = await Task.Run(() => biz.Get(item.EntityID));
                    item.Entity = entity;
                }

                return Request.CreateResponse(HttpStatusCode.OK, items.ToSync());
            }
            catch (Exception ex)
            {
                // Failures here answer with status 300 and the exception message, unlike the save,
                // status and delete actions, which answer 200.
                return Request.CreateResponse(HttpStatusCode.MultipleChoices, ex.Message);
            }
        }

        /// <summary>
        /// The logging filter runs after this action and, if ItemChange exposes the properties it
        /// reads, logs the item only while StatusProcess is still NotProcess, so saves that set an
        /// exception status below are not logged.
        /// </summary>
        [LogRequestAndResponseHandler]
        [HttpPost]
        [Route("SaveAsync")]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<TabelaPreco> item)
        {
            try
            {
                var biz = new ralmelio.biz.TabelaPreco { Credentials = User.GetCredentials() };
                var entity = await Task.Run(() => biz.Save(item.Entity));

                item.Entity = entity;
                // ClassID is set to PriceTable on the response so the logging filter records the
                // change under that class.
                item.ClassID = Classe.Get("PriceTable");

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.ExceptionNotImplement;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A message containing FOREIGN KEY is classed like a business error as
                // ExceptionNotImplement; any other becomes ExceptionInternalError. Either way the
                // response is 200, so callers must read StatusProcess.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.ExceptionNotImplement : StatusProcess.ExceptionInternalError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [HttpPost]
        public HttpResponseMessage Add(TabelaPreco item)
        {
            try
            {
                var biz = new ralmelio.biz.TabelaPreco { Credentials = User.GetCredentials() };
                // Saves directly with no sync bookkeeping and returns the saved entity, or 500
                // with the message.
                var itemSaved = biz.Save(item);

                return Request.CreateResponse(HttpStatusCode.OK, itemSaved);
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [HttpPost]
        [Route("SaveStatusAsync")]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<TabelaPreco> item)
        {
            try
            {
                // Marks the change as synchronized; unlike SaveAsync, every non-business exception
                // here becomes ExceptionInternalError.
                await Task.Run(() => _bizCoresSync.SetSincronize(item));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.ExceptionNotImplement;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                item.StatusProcess = StatusProcess.ExceptionInternalError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [HttpPost]
        [Route("DeleteAsync")]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<TabelaPreco> item)
        {
            try
            {
                var biz = new ralmelio.biz.TabelaPreco { Credentials = User.GetCredentials() };
                // Deletion uses EntityID from the change; on success the item is echoed back
                // unchanged.
                await Task.Run(() => biz.Delete(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.ExceptionNotImplement;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A message containing REFERENCE is reported as ExceptionNotImplement, as FOREIGN
                // KEY is in SaveAsync; anything else is ExceptionInternalError.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.ExceptionNotImplement : StatusProcess.ExceptionInternalError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        #endregion

        #region Sincrono

        [System.Web.Mvc.HttpPost]
        public HttpResponseMessage Delete(Guid id)
        {
            try
            {
                var biz = new ralmelio.biz.TabelaPreco { Credentials = User.GetCredentials() };

                // Deletes by ID and returns the ID with 200, or 500 with the exception message.
                biz.Delete(id);

                return Request.CreateResponse(HttpStatusCode.OK, id);
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        #endregion
    }
}
