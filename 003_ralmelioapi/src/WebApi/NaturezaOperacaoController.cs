/*
 * Provides the same four sync endpoints for NaturezaOperacao records, keyed on the class
 * "TaxOperation". GetTakeAsync fetches pending change items from the CoreSync tracker and fills
 * each one's entity from the business layer. SaveAsync first replaces the ID of the nested
 * GrupoFiscalOperacao with the one found from its Codigo under "TaxOperationType", then saves
 * through a business object built with the caller's credentials. SaveStatusAsync records sync
 * status through the tracker, and DeleteAsync removes by EntityID. Except in GetTakeAsync,
 * failures come back with status 200 inside the item, classed as SaveError or SaveFatal.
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
using ralmelio.data.infra;
using ralmelio.entities;
using NaturezaOperacao = ralmelio.entities.NaturezaOperacao;

namespace ralmelio.api.WebApi
{
    [RoutePrefix("NaturezaOperacao")]
    [Authorize]
    public class NaturezaOperacaoController : ApiController
    {
        /// <summary>
        /// Created once for each controller instance; it handles only the pending-item list and
        /// status updates, never entity persistence.
        /// </summary>
        private readonly CoreSync<NaturezaOperacao> _bizCoresSync;

        public NaturezaOperacaoController()
        {
            _bizCoresSync = new CoreSync<NaturezaOperacao>();
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                // Built per request so entity reads carry the current user's credentials.
                var biz = new ralmelio.biz.NaturezaOperacao { Credentials = User.GetCredentials() };
                var list = await Task.Run(() => _bizCoresSync.GetItensToSync(sync, Classe.Get("TaxOperation")));
                // Entities are fetched one at a time in list order. If any fetch throws, the whole
                // request ends in the 500 branch, and no items are returned.
                foreach (var item in list)
                {
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));
                }

                return Request.CreateResponse(HttpStatusCode.OK, list.ToSync());
            }
            catch (Exception e)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, e.Message);
            }
        }

        [LogRequestAndResponseHandler]
        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<NaturezaOperacao> item)
        {
            try
            {
                var biz = new ralmelio.biz.NaturezaOperacao { Credentials = User.GetCredentials() };
                // The save depends on this lookup. GrupoFiscalOperacao must be present and carry a
                // Codigo. Whatever ID the caller sent is overwritten by the ID found for that
                // code, so the saved reference follows the code and not the incoming ID. A missing
                // GrupoFiscalOperacao throws before Save runs and lands in the general catch.
                item.Entity.GrupoFiscalOperacao.ID = Utils.GetEntityIdByCode(item.Entity.GrupoFiscalOperacao.Codigo, "TaxOperationType");
                var entity = await Task.Run(() => biz.Save(item.Entity));
                item.Entity = entity;

                // The class tag is added only on success; error replies keep the caller's ClassID.
                item.ClassID = Classe.Get("TaxOperation");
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
                // Only messages containing "FOREIGN KEY" are downgraded to SaveError. Anything
                // else, including a failure in the code lookup above, is reported as SaveFatal.
                item.StatusProcess = e.Message.Contains("FOREIGN KEY") ? StatusProcess.SaveError : StatusProcess.SaveFatal;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<NaturezaOperacao> item)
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
                // Every non-business exception here is SaveFatal; the message text is not
                // inspected.
                item.StatusProcess = StatusProcess.SaveFatal;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<NaturezaOperacao> item)
        {
            try
            {
                var biz = new ralmelio.biz.NaturezaOperacao { Credentials = User.GetCredentials() };
                // Deletion uses only EntityID; the item's Entity is not needed.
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
                // A message containing "REFERENCE" is classed as SaveError, and any other
                // exception as SaveFatal. The item is still returned with status 200 either way.
                item.StatusProcess = e.Message.Contains("REFERENCE") ? StatusProcess.SaveError : StatusProcess.SaveFatal;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
