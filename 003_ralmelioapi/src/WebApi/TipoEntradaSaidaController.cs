/*
 * Exposes authorized POST endpoints under the TipoEntradaSaida route for synchronizing
 * TipoEntradaSaida records with a client. GetTakeAsync asks the CoreSync field for the pending
 * change items of the class looked up as "MovementType", then fills each item's Entity through a
 * business object built with the caller's credentials. SaveAsync, DeleteAsync and SaveStatusAsync
 * each take one ItemChange, run the business or sync call through Task.Run, and echo the same item
 * back. In those three actions, failures are reported inside the item under an OK status, so the
 * client must read StatusProcess to tell success from failure.
 */
using ralmelio.api.Models.Security;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.entities;
using ralmelio.data.infra;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using TipoEntradaSaida = ralmelio.entities.TipoEntradaSaida;

namespace ralmelio.api.WebApi
{
    [RoutePrefix("TipoEntradaSaida")]
    [Authorize]
    public class TipoEntradaSaidaController : ApiController
    {
        /// <summary>
        /// Used only by GetTakeAsync and SaveStatusAsync; Web API builds a new controller per
        /// request, so this instance lives for one request.
        /// </summary>
        private readonly CoreSync<TipoEntradaSaida> _bizCoresSync;

        public TipoEntradaSaidaController()
        {
            _bizCoresSync = new CoreSync<TipoEntradaSaida>();
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync)
        {
            // Unlike the other actions, any failure here answers 500 with only the exception
            // message and no item list.
            try
            {
                var biz = new ralmelio.biz.TipoEntradaSaida { Credentials = User.GetCredentials() };
                var items =
                    await Task.Run(() => _bizCoresSync.GetItensToSync(sync, Classe.Get("MovementType")));

                // Entities load one at a time, each Get awaited before the next, so n pending
                // items cost n sequential calls; an empty list skips the loop and goes straight to
                // the response.
                foreach (var item in items)
                {
                    var entity = await Task.Run(() => biz.Get(item.EntityID));
                    item.Entity = entity;
                }
                return Request.CreateResponse(HttpStatusCode.OK, items.ToSync());
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [LogRequestAndResponseHandler]
        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<TipoEntradaSaida> item)
        {
            try
            {
                var biz = new ralmelio.biz.TipoEntradaSaida { Credentials = User.GetCredentials() };
                // Codes sent by the client are turned into IDs before saving; a null, empty or
                // whitespace code leaves the ID the client sent untouched.
                if (!string.IsNullOrWhiteSpace(item.Entity.NaturezaOperacaoEstadual.Codigo))
                    item.Entity.NaturezaOperacaoEstadual.ID = Utils.GetIdByCode(item.Entity.NaturezaOperacaoEstadual.Codigo, "TaxOperation");
                if (!string.IsNullOrWhiteSpace(item.Entity.NaturezaOperacaoInterEstadual.Codigo))
                    item.Entity.NaturezaOperacaoInterEstadual.ID = Utils.GetIdByCode(item.Entity.NaturezaOperacaoInterEstadual.Codigo, "TaxOperation");
                var entity = await Task.Run(() => biz.Save(item.Entity));
                item.Entity = entity;
                item.ClassID = Classe.Get("MovementType");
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
                item.StatusProcess = StatusProcess.Exception;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<TipoEntradaSaida> item)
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
                // A message containing FOREIGN KEY is reported as a business error rather than a
                // general one; any other message stays Exception.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.BusinessException : StatusProcess.Exception;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<TipoEntradaSaida> item)
        {
            try
            {
                var biz = new ralmelio.biz.TipoEntradaSaida { Credentials = User.GetCredentials() };
                // Only EntityID is passed to Delete; the rest of the item is simply echoed back.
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
                // Traced: a message mentioning a REFERENCE constraint becomes BusinessException,
                // while a message without that word, such as a timeout, stays Exception.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.BusinessException : StatusProcess.Exception;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
