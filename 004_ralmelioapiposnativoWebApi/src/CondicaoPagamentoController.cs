/*
 * Exposes authenticated POST endpoints that synchronise payment-term records identified by the
 * class key "PaymentTerm". A client first calls GetTakeAsync to pull a batch of pending changes
 * with their entities loaded, then sends each change back to SaveAsync or DeleteAsync, and reports
 * completion through SaveStatusAsync. Every business object is built per call with the caller's
 * credentials. The CoreSync instance is the only state shared between methods and is created in
 * the constructor. Write endpoints report failures inside the returned item with HTTP 200, so
 * callers must read StatusProcess rather than the status code.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using ralmelio.entities;
using Newtonsoft.Json;
using ralmelio.apiposnativo.Models.Security;
using ralmelio.data;

namespace ralmelio.apiposnativo.WebApi
{
    [RoutePrefix("CondicaoPagamento")]
    [Authorize]
    public class CondicaoPagamentoController : ApiController
    {
        private readonly ralmelio.biz.CoreSync<ralmelio.entities.CondicaoPagamento> _bizCoresSync;

        [System.Web.Http.Route("GetTakeAsync")]
        [System.Web.Http.HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ralmelio.entities.ServicoIntegracaoOrigem sync)
        {
            try
            {
                var biz = new ralmelio.biz.CondicaoPagamento { Credentials = User.GetCredentials() };

                // A null RegistrosPacote falls back to 100, so a request without a package size
                // asks for up to 100 pending items.
                var list = await Task.Run(() => _bizCoresSync.GetItensToSync(Classe.Get("PaymentTerm"), sync.RegistrosPacote ?? 100));
                // Entities are loaded one at a time, each awaited before the next, so a batch of
                // 100 makes 100 sequential Get calls.
                foreach (var item in list)
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, list.ToSync());
            }
            catch (System.Exception e)
            {
                // Unlike the write endpoints, a failure here returns HTTP 500 carrying only the
                // exception message.
                return Request.CreateResponse(System.Net.HttpStatusCode.InternalServerError, e.Message);
            }
        }

        [System.Web.Http.Route("SaveAsync")]
        [System.Web.Http.HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ralmelio.entities.ItemChange<ralmelio.entities.CondicaoPagamento> item)
        {
            try
            {
                var biz = new ralmelio.biz.CondicaoPagamento { Credentials = User.GetCredentials() };
                // The stored instalments are captured before they are deleted, because the catch
                // block below needs them for its restore; the result is null when no stored record
                // exists.
                var parcelas = biz.Get(item.Entity.ID)?.Parcelas;
                biz.DeleteParcelaCondicaoPagamento(item.Entity.ID);
                try
                {
                    item.Entity = await Task.Run(() => biz.Save(item.Entity));
                }
                catch
                {
                    // A failed save puts the stored instalments back in place of whatever it left.
                    var data = new ralmelio.data.CondicaoPagamento { Credentials = User.GetCredentials() };
                    // Anything left from the failed save is removed first, so restoring the
                    // captured instalments does not add them beside it.
                    data.DeleteParcelaCondicaoPagamento(item.Entity.ID);
                    parcelas?.ForEach(parcela => data.SaveParcelaPagamento(parcela));
                    // Rethrowing hands the original exception to the outer handlers, which
                    // classify it and return it inside the item.
                    throw;
                }
                // ClassID is set only after a successful save; error responses return the item
                // without it.
                item.ClassID = Classe.Get("PaymentTerm");
                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
            catch (System.BusinessException e)
            {
                item.StatusProcess = StatusProcess.ProcessedBusinessError;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
            catch (System.Exception e)
            {
                // A message containing "FOREIGN KEY" is treated as a business error rather than a
                // processing error, even though it did not arrive as a BusinessException.
                item.StatusProcess = e.Message.Contains("FOREIGN KEY") ? StatusProcess.ProcessedBusinessError : StatusProcess.ProcessedError;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
        }

        [System.Web.Http.Route("SaveStatusAsync")]
        [System.Web.Http.HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ralmelio.entities.ItemChange<ralmelio.entities.CondicaoPagamento> item)
        {
            try
            {
                await Task.Run(() =>
                {
                    // The item's ChangeKind is passed along with its ID, so the sync record is
                    // marked for that specific kind of change.
                    _bizCoresSync.SetSincronize(item.EntityID, Classe.Get("PaymentTerm"), item.ChangeKind);
                });
                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
            catch (System.BusinessException e)
            {
                item.StatusProcess = StatusProcess.ProcessedBusinessError;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
            catch (System.Exception e)
            {
                item.StatusProcess = StatusProcess.ProcessedError;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
        }

        [System.Web.Http.Route("DeleteAsync")]
        [System.Web.Http.HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ralmelio.entities.ItemChange<ralmelio.entities.CondicaoPagamento> item)
        {
            try
            {
                var biz = new ralmelio.biz.CondicaoPagamento { Credentials = User.GetCredentials() };
                await Task.Run(() => biz.Delete(item.EntityID));
                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
            catch (System.BusinessException e)
            {
                item.StatusProcess = StatusProcess.ProcessedBusinessError;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
            catch (System.Exception e)
            {
                // A message containing "REFERENCE" is classed as a business error, while any other
                // failure counts as a processing error.
                item.StatusProcess = e.Message.Contains("REFERENCE") ? StatusProcess.ProcessedBusinessError : StatusProcess.ProcessedError;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
        }

        public CondicaoPagamentoController()
        {
            _bizCoresSync = new ralmelio.biz.CoreSync<ralmelio.entities.CondicaoPagamento>();
        }
    }
}
