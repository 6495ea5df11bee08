/*
 * Serves authorized POST endpoints that sync tax operation records with a client. The client pulls
 * a batch of pending change entries, each filled with its entity loaded through the business
 * class. It pushes saves and deletes, then confirms each entry through the status endpoint. Each
 * call builds its own business object from the caller's credentials. Only the batch pull answers
 * with HTTP 500; the other endpoints return 200 and report failures inside the returned item
 * through StatusProcess, ErrorMessage and StackTrace.
 */
using System.Linq;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.entities;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using ralmelio.data.infra;
using ralmelio.apiposnativo.Models.Security;
using NaturezaOperacao = ralmelio.entities.NaturezaOperacao;
using Classe = ralmelio.data.Classe;

namespace ralmelio.apiposnativo.WebApi
{
    [RoutePrefix("NaturezaOperacao")]
    [Authorize]
    public class NaturezaOperacaoController : ApiController
    {
        /// <summary>
        /// Sync tracker built once per controller and shared by GetTakeAsync and SaveStatusAsync;
        /// it carries no credentials, unlike the per-call business objects.
        /// </summary>
        private readonly CoreSync<NaturezaOperacao> _bizCoresSync;

        public NaturezaOperacaoController()
        {
            _bizCoresSync = new CoreSync<NaturezaOperacao>();
        }

        [Route("GetTakeAsync"), HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigem sync)
        {
            try
            {
                var biz = new ralmelio.biz.NaturezaOperacao { Credentials = User.GetCredentials() };

                // A null RegistrosPacote falls back to a batch size of 100, e.g. null passes 100
                // and 20 passes 20; the class ID is looked up by the name "TaxOperation".
                var list = await Task.Run(() => _bizCoresSync.GetItensToSync(Classe.Get("TaxOperation"), sync.RegistrosPacote ?? 100));

                // Entities are loaded one at a time, each awaited before the next, so a batch of
                // 100 makes 100 sequential Get calls.
                foreach (var item in list)
                {
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));
                }

                return Request.CreateResponse(HttpStatusCode.OK, list.ToSync());
            }
            catch (Exception ex)
            {
                // Only the message text goes back here; no partial list is returned once any load
                // fails.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [Route("SaveAsync"), HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<NaturezaOperacao> item)
        {
            try
            {
                var biz = new ralmelio.biz.NaturezaOperacao { Credentials = User.GetCredentials() };

                // The client sends the group by code, and it is translated into the local ID under
                // "TaxOperationType" before saving; a null GrupoFiscalOperacao throws here and
                // ends in the generic catch with status Error.
                item.Entity.GrupoFiscalOperacao.ID = Utils.GetIdByCode(item.Entity.GrupoFiscalOperacao.Codigo, "TaxOperationType");
                var naturezaOperacao = await Task.Run(() => biz.Save(item.Entity));

                // The saved entity and the class ID are echoed back so the client can match the
                // result to its change entry.
                item.Entity = naturezaOperacao;
                item.ClassID = Classe.Get("TaxOperation");

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                // Business rule failures are marked Send rather than Error and still answered with
                // 200 OK.
                item.StatusProcess = StatusProcess.Send;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Only a message containing "FOREIGN KEY" is treated like a business failure
                // (Send); any other exception becomes Error.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.Send : StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync"), HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<NaturezaOperacao> item)
        {
            try
            {
                // Marks the entry synchronized using its EntityID, the "TaxOperation" class and
                // its ChangeKind.
                await Task.Run(
                    () => _bizCoresSync.SetSincronize(item.EntityID, Classe.Get("TaxOperation"), item.ChangeKind));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Send;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }

            catch (Exception ex)
            {
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("DeleteAsync"), HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<NaturezaOperacao> item)
        {
            try
            {
                var biz = new ralmelio.biz.NaturezaOperacao { Credentials = User.GetCredentials() };

                await Task.Run(() => biz.Delete(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Send;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Here the matched text is "REFERENCE" rather than "FOREIGN KEY"; a matching
                // message gives Send and any other gives Error.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.Send : StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
