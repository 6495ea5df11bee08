/*
 * Exposes sync endpoints for EspecieSerie records to authorized callers. GetTakeAsync asks the
 * CoreSync tracker for pending change items of the class found under the key "KindSerie", loads
 * each item's entity from the business layer, and returns the list converted by ToSync. SaveAsync
 * and DeleteAsync apply one item through a business object built with the caller's credentials.
 * SaveStatusAsync passes the item back to the tracker through SetSincronize. Only GetTakeAsync
 * answers with an HTTP error; the other endpoints reply 200 and put any failure inside the item,
 * so callers must read StatusProcess.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using ralmelio.api;
using ralmelio.api.Models.Security;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.entities;
using EspecieSerie = ralmelio.entities.EspecieSerie;

namespace ralmelio.api.WebApi
{
    [RoutePrefix("EspecieSerie")]
    [Authorize]
    public class EspecieSerieController : ApiController
    {
        /// <summary>
        /// The tracker is created with the controller and used only for listing pending items and
        /// recording their status; entities are saved and deleted through the business objects
        /// instead.
        /// </summary>
        private readonly CoreSync<EspecieSerie> _bizCoresSync;

        public EspecieSerieController()
        {
            _bizCoresSync = new CoreSync<EspecieSerie>();
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                // A new business object per call, so Get runs under the current user's
                // credentials.
                var biz = new ralmelio.biz.EspecieSerie { Credentials = User.GetCredentials() };
                var list = await Task.Run(() => _bizCoresSync.GetItensToSync(sync, Classe.Get("KindSerie")));
                // Each entity is loaded by its own awaited call, one item after another. An
                // exception on any item abandons the whole list and falls to the 500 branch.
                foreach (var item in list)
                {
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));
                }

                return Request.CreateResponse(HttpStatusCode.OK, list.ToSync());
            }
            catch (Exception e)
            {
                // Only the exception message goes back; the caller gets no partial list.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, e.Message);
            }
        }

        [LogRequestAndResponseHandler]
        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<EspecieSerie> item)
        {
            try
            {
                var biz = new ralmelio.biz.EspecieSerie { Credentials = User.GetCredentials() };
                var entity = await Task.Run(() => biz.Save(item.Entity));
                item.Entity = entity;
                // ClassID is set only when the save succeeds. On the error paths the item keeps
                // whatever ClassID the caller sent.
                item.ClassID = Classe.Get("KindSerie");
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException e)
            {
                // A business-rule failure still returns 200, with the item marked SaveError and
                // carrying the message and stack trace.
                item.StatusProcess = StatusProcess.SaveError;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception e)
            {
                // A message containing "FOREIGN KEY" is treated as a SaveError. Any other message
                // makes the failure SaveFatal.
                item.StatusProcess = e.Message.Contains("FOREIGN KEY") ? StatusProcess.SaveError : StatusProcess.SaveFatal;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<EspecieSerie> item)
        {
            try
            {
                await Task.Run(() => _bizCoresSync.SetSincronize(item));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException e)
            {
                item.StatusProcess = StatusProcess.SaveError;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception e)
            {
                // Unlike the save and delete endpoints, every non-business failure here becomes
                // SaveFatal, with no check of the message text.
                item.StatusProcess = StatusProcess.SaveFatal;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<EspecieSerie> item)
        {
            try
            {
                var biz = new ralmelio.biz.EspecieSerie { Credentials = User.GetCredentials() };
                // Only EntityID is read; the entity carried in the item is ignored on delete.
                await Task.Run(() => biz.Delete(item.EntityID));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException e)
            {
                item.StatusProcess = StatusProcess.SaveError;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception e)
            {
                // The same split as in SaveAsync, but keyed on "REFERENCE". For example, a message
                // containing "REFERENCE constraint" maps to SaveError, and any other message maps
                // to SaveFatal.
                item.StatusProcess = e.Message.Contains("REFERENCE") ? StatusProcess.SaveError : StatusProcess.SaveFatal;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
