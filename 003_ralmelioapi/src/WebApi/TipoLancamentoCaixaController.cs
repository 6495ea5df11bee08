/*
 * Serves authorized POST endpoints under the TipoLancamentoCaixa route for synchronizing
 * TipoLancamentoCaixa records with a client. GetTakeAsync gets the pending change items for the
 * class looked up as "CashRegisterEntryType" from the CoreSync field and loads each entity through
 * a business object carrying the caller's credentials. SaveAsync, DeleteAsync and SaveStatusAsync
 * act on a single ItemChange and return it. The CoreSync field is created in the constructor at
 * the end of the class. Except in GetTakeAsync, errors come back as 200 with StatusProcess,
 * ErrorMessage and StackTrace filled in on the item.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using ralmelio.api.Models.Security;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.entities;
using TipoLancamentoCaixa = ralmelio.entities.TipoLancamentoCaixa;

namespace ralmelio.api.WebApi
{
    [RoutePrefix("TipoLancamentoCaixa")]
    [Authorize]
    public class TipoLancamentoCaixaController : ApiController
    {
        private readonly CoreSync<TipoLancamentoCaixa> _bizCoresSync;

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                var biz = new ralmelio.biz.TipoLancamentoCaixa { Credentials = User.GetCredentials() };
                // Task.Run moves the synchronous lookup off the request thread; execution resumes
                // once the pending list is built.
                var items = await Task.Run(() => _bizCoresSync.GetItensToSync(sync, Classe.Get("CashRegisterEntryType")));

                // Each Get is awaited before the next, so items are filled in order with one
                // business call per item.
                foreach (var item in items)
                {
                    var entity = await Task.Run(() => biz.Get(item.EntityID));
                    item.Entity = entity;
                }

                return Request.CreateResponse(HttpStatusCode.OK, items.ToSync());
            }
            catch (Exception ex)
            {
                // A failure at any point, even partway through the loop, discards the list and
                // answers 500 with just the message.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [LogRequestAndResponseHandler]
        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<TipoLancamentoCaixa> item)
        {
            try
            {
                var biz = new ralmelio.biz.TipoLancamentoCaixa { Credentials = User.GetCredentials() };
                // The saved result replaces the incoming entity, so the client receives what the
                // business layer returned; the item is then tagged with the class ID.
                var entity = await Task.Run(() => biz.Save(item.Entity));
                item.Entity = entity;
                item.ClassID = Classe.Get("CashRegisterEntryType");
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.BusinessException;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A message containing FOREIGN KEY turns a general exception into
                // BusinessException; other messages stay Exception, and the HTTP status is OK
                // either way.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.BusinessException : StatusProcess.Exception;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<TipoLancamentoCaixa> item)
        {
            try
            {
                await Task.Run(() => _bizCoresSync.SetSincronize(item));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.BusinessException;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // This action does not inspect the message: every non-business error is marked
                // Exception.
                item.StatusProcess = StatusProcess.Exception;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<TipoLancamentoCaixa> item)
        {
            try
            {
                var biz = new ralmelio.biz.TipoLancamentoCaixa { Credentials = User.GetCredentials() };
                await Task.Run(() => biz.Delete(item.EntityID));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.BusinessException;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A message containing REFERENCE marks the delete failure as a business error
                // instead of a general one.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.BusinessException : StatusProcess.Exception;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        public TipoLancamentoCaixaController()
        {
            _bizCoresSync = new CoreSync<TipoLancamentoCaixa>();
        }
    }
}
