/*
 * Exposes sync endpoints for tax composition groups, all tied to the class key
 * "TaxCompositionGroup". GetTakeAsync asks CoreSync for a batch of pending changes and fills each
 * one with the current entity from the business layer. SaveAsync and DeleteAsync apply a client
 * change through a per-request business object that carries the caller's credentials.
 * SaveStatusAsync records the sync state of a change through CoreSync. Only GetTakeAsync answers
 * errors with HTTP 500; the others return HTTP 200 and put the error in the returned item.
 */
#region

using ralmelio.apiposnativo.Models.Security;
using ralmelio.biz;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using GrupoComposicaoImposto = ralmelio.entities.GrupoComposicaoImposto;

#endregion

namespace ralmelio.apiposnativo.WebApi
{
    /// <summary>
    /// The Authorize attribute applies to every action, and the actions that use the business
    /// object pass the current user's credentials to it.
    /// </summary>
    [RoutePrefix("GrupoComposicaoImposto")]
    [Authorize]
    public class GrupoComposicaoImpostoController : ApiController
    {
        /// <summary>
        /// Used only for sync bookkeeping (pending lists and status); entity reads, saves and
        /// deletes go through a fresh business object created in each action.
        /// </summary>
        private readonly CoreSync<GrupoComposicaoImposto> _bizCoresSync;

        public GrupoComposicaoImpostoController()
        {
            _bizCoresSync = new CoreSync<GrupoComposicaoImposto>();
        }

        #region Get

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ralmelio.entities.ServicoIntegracaoOrigem sync)
        {
            try
            {
                var biz = new ralmelio.biz.GrupoComposicaoImposto { Credentials = this.User.GetCredentials() };

                // The batch size comes from RegistrosPacote and falls back to 100 when it is null,
                // so a request without a size asks for 100 changes.
                var items = await Task.Run(() => _bizCoresSync.GetItensToSync(ralmelio.data.Classe.Get("TaxCompositionGroup"), sync.RegistrosPacote ?? 100));

                // Each entity is loaded in turn, awaiting one before the next; an exception on any
                // item drops the whole batch and yields the 500 below.
                foreach (var item in items)
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, items.ToSync());
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        #endregion

        #region Save        

        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ralmelio.entities.ItemChange<GrupoComposicaoImposto> item)
        {
            try
            {
                var biz = new ralmelio.biz.GrupoComposicaoImposto { Credentials = User.GetCredentials() };

                // If Save throws, item.Entity keeps the submitted value and ClassID below is never
                // set, so the client gets its own payload back with the error fields.
                item.Entity = await Task.Run(() => biz.Save(item.Entity));

                // Stamps the same class key that GetTakeAsync and SaveStatusAsync use, so the
                // returned change matches this entity type.
                item.ClassID = ralmelio.data.Classe.Get("TaxCompositionGroup");

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException be)
            {
                // Business errors still return HTTP 200, so callers must check StatusProcess
                // rather than the HTTP status.
                item.StatusProcess = ralmelio.entities.StatusProcess.Business;

                item.ErrorMessage = be.Message;

                item.StackTrace = be.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {

                // Any message containing "FOREIGN KEY" counts as a business error; every other
                // exception is marked Failure.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? ralmelio.entities.StatusProcess.Business : ralmelio.entities.StatusProcess.Failure;

                item.ErrorMessage = ex.Message;

                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ralmelio.entities.ItemChange<GrupoComposicaoImposto> item)
        {
            try
            {

                // Only EntityID, the class key and ChangeKind are sent to CoreSync; the Entity
                // payload is not used here.
                await Task.Run(() => _bizCoresSync.SetSincronize(item.EntityID, ralmelio.data.Classe.Get("TaxCompositionGroup"), item.ChangeKind));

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

                // Unlike SaveAsync, no message test is done here, so every non-business exception
                // becomes Failure.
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
        public async Task<HttpResponseMessage> DeleteAsync(ralmelio.entities.ItemChange<GrupoComposicaoImposto> item)
        {
            try
            {

                var biz = new ralmelio.biz.GrupoComposicaoImposto { Credentials = User.GetCredentials() };

                // Deletes by EntityID alone; the entity sent in the change is ignored.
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

                // Messages containing "REFERENCE" are classed as business errors, and anything
                // else is Failure.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? ralmelio.entities.StatusProcess.Business : ralmelio.entities.StatusProcess.Failure;

                item.ErrorMessage = ex.Message;

                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        #endregion
    }
}
