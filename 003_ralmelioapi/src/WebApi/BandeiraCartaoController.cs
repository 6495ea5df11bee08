/*
 * Serves card-brand records to a sync client through authorized POST routes under BandeiraCartao.
 * GetTakeAsync pulls the pending change items and loads their entities. SaveAsync and DeleteAsync
 * apply incoming changes, and SaveStatusAsync records an item's sync state through the CoreSync
 * instance the constructor creates. Save, delete and status failures still return HTTP 200, with
 * the outcome written into the item's StatusProcess, ErrorMessage and StackTrace, so callers must
 * read the body rather than the status code.
 */
using ralmelio.api.Models.Security;
using ralmelio.biz;
using ralmelio.data;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using Biz = ralmelio.biz;

namespace ralmelio.api.WebApi
{
    [RoutePrefix("BandeiraCartao"), Authorize]
    public class BandeiraCartaoController : ApiController
    {
        /// <summary>
        /// Shared by GetTakeAsync and SaveStatusAsync; the business objects, by contrast, are built
        /// per call with the current user's credentials.
        /// </summary>
        private readonly CoreSync<entities.BandeiraCartao> _bizCoresSync;

        [Route("GetTakeAsync"), HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(entities.ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                var biz = new Biz.BandeiraCartao() { Credentials = User.GetCredentials() };
                // Selects the items pending for this origin/destination pair, limited to the class
                // ID that "CardBrand" resolves to.
                var list = await Task.Run(() => _bizCoresSync.GetItensToSync(sync, Classe.Get("CardBrand")));

                // Each entity is awaited before the next is requested, so a list of 20 items costs
                // 20 sequential Get calls.
                foreach (var item in list)
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, list.ToSync());
            }
            catch (Exception ex)
            {
                // Unlike the other actions, a failure here returns 500 with only the message text
                // and no item list.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [LogRequestAndResponseHandler()]
        [Route("SaveAsync"), HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(entities.ItemChange<entities.BandeiraCartao> item)
        {
            try
            {
                var biz = new Biz.BandeiraCartao() { Credentials = User.GetCredentials() };
                var entity = await Task.Run(() => biz.Save(item.Entity));
                // The entity returned by Save replaces the one sent, so the response carries the
                // saved state.
                item.Entity = entity;
                item.ClassID = Classe.Get("CardBrand");
                return Request.CreateResponse(HttpStatusCode.OK, item);

            }
            catch (BusinessException ex)
            {
                // A business rule violation is reported inside a 200 response, with the item
                // marked as a business error.
                item.StatusProcess = entities.StatusProcess.ERRO_DE_NEGOCIO;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A message such as "...conflicted with the FOREIGN KEY constraint..." is classed
                // as a business error; any other unexpected exception becomes ERRO_DESCONHECIDO.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? entities.StatusProcess.ERRO_DE_NEGOCIO : entities.StatusProcess.ERRO_DESCONHECIDO;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
        [Route("SaveStatusAsync"), HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(entities.ItemChange<entities.BandeiraCartao> item)
        {
            try
            {
                // On success the item is echoed back as received.
                await Task.Run(() => _bizCoresSync.SetSincronize(item));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = entities.StatusProcess.ERRO_DE_NEGOCIO;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                item.StatusProcess = entities.StatusProcess.ERRO_DESCONHECIDO;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("DeleteAsync"), HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(entities.ItemChange<entities.BandeiraCartao> item)
        {
            try
            {
                var biz = new Biz.BandeiraCartao() { Credentials = User.GetCredentials() };

                await Task.Run(() => biz.Delete(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = entities.StatusProcess.ERRO_DE_NEGOCIO;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // On delete, a message containing "REFERENCE" (a row still referenced elsewhere)
                // counts as a business error rather than an unknown one.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? entities.StatusProcess.ERRO_DE_NEGOCIO : entities.StatusProcess.ERRO_DESCONHECIDO;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        public BandeiraCartaoController()
        {
            // Each controller instance gets its own CoreSync, so no sync state is held across
            // instances here.
            _bizCoresSync = new CoreSync<entities.BandeiraCartao>();
        }
    }
}
