/*
 * Synchronization endpoints for invoices, following the same pull, save, delete and status-report
 * cycle as the other sync controllers. GetTakeAsync reads pending "Invoice" items from the shared
 * CoreSync helper and loads each invoice. SaveAsync prepares the incoming invoice, saves it by
 * alternate key and returns it with its server ID and class, and SaveStatusAsync records the
 * client's outcome through CoreSync. Save and delete errors come back as HTTP 200 with
 * StatusProcess, ErrorMessage and StackTrace set. GetTakeAsync and SaveStatusAsync answer failures
 * with 500 and the bare message.
 */
using ralmelio.biz;
using ralmelio.data;
using ralmelio.data.infra;
using ralmelio.entities;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;

namespace ralmelio.api.WebApi
{
    [RoutePrefix("NotaFiscal")]
    [Authorize]
    public class NotaFiscalController : ApiController
    {
        /// <summary>
        /// Created in the constructor and used by GetTakeAsync and SaveStatusAsync. Each request
        /// builds its own credential-bound biz.NotaFiscal.
        /// </summary>
        private biz.CoreSync<entities.NotaFiscal> _bizCoresSync;

        public NotaFiscalController()
        {
            this._bizCoresSync = new biz.CoreSync<entities.NotaFiscal>();
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(entities.ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                var biz = new biz.NotaFiscal { Credentials = User.GetCredentials() };

                // Pending items come back with an EntityID only, and the loop below fills in each
                // invoice.
                var itens = await Task.Run(() => this._bizCoresSync.GetItensToSync(sync, ralmelio.data.Classe.Get("Invoice")));

                // Invoices load sequentially, one awaited Get per item. A failure on any one of
                // them turns the whole call into a 500.
                foreach (var item in itens)
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, itens.ToSync());
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [Models.Security.LogRequestAndResponseHandler]
        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(entities.ItemChange<entities.NotaFiscal> item)
        {
            try
            {
                var biz = new biz.NotaFiscal { Credentials = User.GetCredentials() };

                // PrepareIntegracao runs synchronously on the request thread before the save. Any
                // exception it throws is sorted by the same catch blocks as a save failure.
                var nfPrepararIntegracao = biz.PrepareIntegracao(item.Entity);

                // SaveByAlternateKey returns the stored invoice, and that result replaces the
                // posted one below.
                var nota = await Task.Run(() => biz.SaveByAlternateKey(item.Entity));

                item.Entity = nota;
                // EntityID is replaced with the stored invoice's ID, so the client gets back the
                // server-side key.
                item.EntityID = nota.ID;
                // ClassID is found by scanning Classe.All for the entry named "Invoice", not
                // through Classe.Get as in GetTakeAsync.
                item.ClassID = ralmelio.data.Classe.All.FirstOrDefault(a => a.Nome == "Invoice").ID;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException bizEx)
            {
                // não precisa realizar log no server central pois este tipo de erro eh esperado, pois já validado em outros pontos.
                item.StatusProcess = entities.StatusProcess.Warning;
                item.ErrorMessage = bizEx.Message;
                item.StackTrace = bizEx.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (SynchronizationErrorException ex)
            {
                // The two synchronization exceptions map straight to a status, this one to Error
                // and the next to Warning, without inspecting the message. Both catches sit before
                // the general one, which would otherwise take them.
                item.StatusProcess = entities.StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (SynchronizationWarningException ex)
            {
                item.StatusProcess = entities.StatusProcess.Warning;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // if error eh de relacionamento, reenviar para o servidor depois de um tempo.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? entities.StatusProcess.Warning : entities.StatusProcess.Error;
                // For the remaining exceptions, "FOREIGN KEY" in the message gives Warning and
                // anything else gives Error.
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(entities.ItemChange<entities.NotaFiscal> item)
        {
            try
            {
                // The item is passed to SetSincronize as posted, carrying the client's own status
                // and error text.
                await Task.Run(() => this._bizCoresSync.SetSincronize(item));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // StatusProcess is changed on the item, but the response body holds only the
                // exception message with status 500, so the item is not sent back here.
                item.StatusProcess = entities.StatusProcess.Error;
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(entities.ItemChange<entities.NotaFiscal> item)
        {
            try
            {
                var biz = new biz.NotaFiscal { Credentials = User.GetCredentials() };

                // Only EntityID is used for the delete.
                await Task.Run(() => biz.Delete(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException bizEx)
            {
                // não precisa realizar log no server central pois este tipo de erro eh esperado, pois já validado em outros pontos.
                item.StatusProcess = entities.StatusProcess.Warning;
                item.ErrorMessage = bizEx.Message;
                item.StackTrace = bizEx.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // if error eh de relacionamento, reenviar para o servidor depois de um tempo.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? entities.StatusProcess.Warning : entities.StatusProcess.Error;
                // "REFERENCE" in the message gives Warning, anything else Error.
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
