/*
 * Serves sync endpoints for product groups under the class key "GroupOfProduct", with the same
 * flow as the other sync controllers. CoreSync provides the batch of pending changes and stores
 * their sync status. A business object created per request with the user's credentials loads,
 * saves and deletes entities. Errors are returned in the item with HTTP 200, except in
 * GetTakeAsync, which replies with HTTP 500 and the exception message.
 */
#region

using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using ralmelio.apiposnativo.Models.Security;
using ralmelio.biz;
using Grupo = ralmelio.entities.Grupo;

#endregion

namespace ralmelio.apiposnativo.WebApi
{
    [RoutePrefix("Grupo")]
    [Authorize]
    public class GrupoController : ApiController
    {
        /// <summary>
        /// Holds the sync queue access for this entity type; GetTakeAsync reads from it and
        /// SaveStatusAsync writes to it.
        /// </summary>
        private readonly CoreSync<Grupo> _bizCoresSync;

        public GrupoController()
        {
            _bizCoresSync = new CoreSync<Grupo>();
        }

        #region Get

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ralmelio.entities.ServicoIntegracaoOrigem sync)
        {
            try
            {

                var biz = new ralmelio.biz.Grupo { Credentials = this.User.GetCredentials() };

                // Requests up to RegistrosPacote pending changes, or 100 when the value is null.
                var items = await Task.Run(() => _bizCoresSync.GetItensToSync(ralmelio.data.Classe.Get("GroupOfProduct"), sync.RegistrosPacote ?? 100));

                // Fills each change with the current entity by EntityID, one awaited call at a
                // time, so a batch of 100 makes 100 sequential Get calls.
                foreach (var item in items)
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, items.ToSync());
            }
            catch (Exception ex)
            {
                // Any failure, including a missing request body that makes sync null, reaches here
                // and returns only the message text.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        #endregion

        #region Save        

        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ralmelio.entities.ItemChange<Grupo> item)
        {
            try
            {
                var biz = new ralmelio.biz.Grupo { Credentials = User.GetCredentials() };

                // The saved entity returned by biz.Save replaces what the client sent, so the
                // response carries the stored state.
                item.Entity = await Task.Run(() => biz.Save(item.Entity));

                // Set only after a successful save, so error responses keep the ClassID the client
                // sent.
                item.ClassID = ralmelio.data.Classe.Get("GroupOfProduct");

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException be)
            {
                item.StatusProcess = ralmelio.entities.StatusProcess.Business;

                item.ErrorMessage = be.Message;

                item.StackTrace = be.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {

                // The text "FOREIGN KEY" in the message turns an unexpected exception into a
                // business error; anything else is Failure.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? ralmelio.entities.StatusProcess.Business : ralmelio.entities.StatusProcess.Failure;

                item.ErrorMessage = ex.Message;

                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ralmelio.entities.ItemChange<Grupo> item)
        {
            try
            {

                // Records the change as synchronized using EntityID, the class key and ChangeKind,
                // and echoes the item back unchanged on success.
                await Task.Run(() => _bizCoresSync.SetSincronize(item.EntityID, ralmelio.data.Classe.Get("GroupOfProduct"), item.ChangeKind));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException be)
            {
                item.StatusProcess = ralmelio.entities.StatusProcess.Business;

                item.ErrorMessage = be.Message;

                item.StackTrace = be.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {

                // Every exception other than BusinessException is marked Failure, with no message
                // inspection.
                item.StatusProcess = ralmelio.entities.StatusProcess.Failure;

                item.ErrorMessage = ex.Message;

                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        #endregion

        #region Delete

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ralmelio.entities.ItemChange<Grupo> item)
        {
            try
            {

                var biz = new ralmelio.biz.Grupo { Credentials = User.GetCredentials() };

                // Only EntityID is needed; the rest of the change is returned as it came.
                await Task.Run(() => biz.Delete(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException be)
            {
                item.StatusProcess = ralmelio.entities.StatusProcess.Business;

                item.ErrorMessage = be.Message;

                item.StackTrace = be.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {

                // Messages containing "REFERENCE" mark the item as a business error instead of
                // Failure.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? ralmelio.entities.StatusProcess.Business : ralmelio.entities.StatusProcess.Failure;

                item.ErrorMessage = ex.Message;

                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        #endregion
    }
}
