/*
 * Serves tax composition group records to a sync client through authorized POST endpoints.
 * GetTakeAsync asks CoreSync for the pending change items of this class and fills each one with
 * the full entity loaded through the business layer, using the caller's credentials. SaveAsync and
 * DeleteAsync apply incoming changes through that layer, and SaveStatusAsync records the sync
 * outcome through CoreSync. The write endpoints answer 200 even on failure and return the item
 * with a status, message and stack trace, so the client can tell integration errors from
 * processing errors.
 */
using ralmelio.api.Models.Security;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.entities;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using GrupoComposicaoImposto = ralmelio.entities.GrupoComposicaoImposto;

namespace ralmelio.api.WebApi
{
    [RoutePrefix("GrupoComposicaoImposto")]
    [Authorize]
    public class GrupoComposicaoImpostoController : ApiController
    {
        /// <summary>
        /// Shared by GetTakeAsync, which reads the pending items, and SaveStatusAsync, which marks
        /// them as synchronized.
        /// </summary>
        readonly CoreSync<GrupoComposicaoImposto> _bizCoresSync = new CoreSync<GrupoComposicaoImposto>();

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                var biz = new ralmelio.biz.GrupoComposicaoImposto() { Credentials = User.GetCredentials() };

                // The class identifier limits the result to change items for this entity type.
                var listItem = await Task.Run(() => _bizCoresSync.GetItensToSync(sync, Classe.Get("TaxCompositionGroup")));

                // Each entity is loaded and awaited one at a time, so n items cost n sequential
                // biz.Get calls, and one failure aborts the whole response.
                foreach (var item in listItem)
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, listItem.ToSync());
            }
            catch (Exception ex)
            {
                // This is the only endpoint here that reports failure as a 500 with just the
                // message; the others keep 200 and embed the error in the item.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }


        [LogRequestAndResponseHandler]
        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<GrupoComposicaoImposto> item)
        {
            try
            {
                var biz = new ralmelio.biz.GrupoComposicaoImposto() { Credentials = User.GetCredentials() };
                var entity = await Task.Run(() => biz.Save(item.Entity));

                item.Entity = entity;

                // ClassID is set on the returned item after the save, whatever value the client
                // sent.
                item.ClassID = Classe.Get("TaxCompositionGroup");
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                // A business rule failure is treated as an integration error.
                item.StatusProcess = StatusProcess.ErrorIntegration;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A message containing "FOREIGN KEY" is treated as an integration error, and any
                // other exception as a processing error.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.ErrorIntegration : StatusProcess.ErrorProcess;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<GrupoComposicaoImposto> item)
        {
            try
            {
                await Task.Run(() => _bizCoresSync.SetSincronize(item));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.ErrorIntegration;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Unlike save and delete, any non-business failure here is a processing error,
                // whatever its message.
                item.StatusProcess = StatusProcess.ErrorProcess;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<GrupoComposicaoImposto> item)
        {
            try
            {
                var biz = new ralmelio.biz.GrupoComposicaoImposto() { Credentials = User.GetCredentials() };
                await Task.Run(() => biz.Delete(item.EntityID));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.ErrorIntegration;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Uses the same split as SaveAsync, but it keys on "REFERENCE" in the message.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.ErrorIntegration : StatusProcess.ErrorProcess;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }        
    }
}
