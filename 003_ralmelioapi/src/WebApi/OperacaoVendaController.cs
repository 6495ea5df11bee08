/*
 * Exposes POST endpoints that let a sync client pull pending sale operations, save or delete them,
 * and confirm processed items. The shared CoreSync field lists pending change records. A business
 * object built per call with the caller's credentials loads, saves or deletes each entity. Save
 * and delete failures come back as HTTP 200 with the error inside the item, while GetTakeAsync and
 * SaveStatusAsync answer 500 with only the message.
 */
using System.Web.Http;
using ralmelio.biz;
using ralmelio.entities;
using System.Net;
using System.Net.Http;
using System;
using System.Linq;
using ralmelio.data.infra;
using ralmelio.data;
using ralmelio.api.Models.Security;
using System.Web;
using System.Threading.Tasks;
using OperacaoVenda = ralmelio.entities.OperacaoVenda;
using Classe = ralmelio.data.Classe;

namespace ralmelio.api.WebApi
{
    [RoutePrefix("OperacaoVenda")]
    [Authorize]
    public class OperacaoVendaController : ApiController
    {
        /// <summary>
        /// Sync bookkeeping helper for the sale-operation entity. It is built in the constructor,
        /// so it lives as long as the controller instance, which Web API by default creates per
        /// request.
        /// </summary>
        private CoreSync<OperacaoVenda> _bizCoresSync;

        public OperacaoVendaController()
        {
            _bizCoresSync = new CoreSync<OperacaoVenda>();
        }
        #region syncronism

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                var biz = new ralmelio.biz.OperacaoVenda
                {
                    Credentials = User.GetCredentials()
                };

                // Pending records are selected by the class resolved from "SalePreset". The loop
                // then loads each Entity by EntityID one at a time, so five pending items mean
                // five sequential Get calls. A throw in any of them turns the whole response into
                // a 500.
                var items = await Task.Run(() => _bizCoresSync.GetItensToSync(sync, Classe.Get("SalePreset")));
                foreach (var item in items)
                {
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));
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
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<OperacaoVenda> item)
        {
            try
            {
                // TabelaPreco is dereferenced without a null check. A request with no price table
                // therefore throws NullReferenceException before Save, and the general catch
                // reports it as Error.
                item.Entity.TabelaPreco.ID = Utils.GetIdByCode(item.Entity.TabelaPreco.Codigo, "PriceTable");

                var biz = new  ralmelio.biz.OperacaoVenda
                {
                    Credentials = User.GetCredentials()
                };

                var entity = await Task.Run(() => biz.Save(item.Entity));

                item.Entity = entity;
                // If no Classe is named "SalePreset", FirstOrDefault yields null and reading ID
                // throws. The general catch then marks the item Error, after Save has already run.
                item.ClassID = Classe.All.FirstOrDefault(a => a.Nome == "SalePreset").ID;
               
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.BusinessError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                // Business failures still answer HTTP 200, so the client must read StatusProcess
                // and ErrorMessage in the body to tell success from failure.
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Classification rests on the message text. A message mentioning a FOREIGN KEY
                // constraint becomes BusinessError, and any other message, such as a timeout,
                // becomes Error.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.BusinessError : StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<OperacaoVenda> item)
        {
            try
            {
                // On failure the client gets a 500 carrying only the message, not the item.
                await Task.Run(() => _bizCoresSync.SetSincronize(item));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                item.StatusProcess = StatusProcess.Error;

                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        #endregion

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<OperacaoVenda> item)
        {
            try
            {
                var biz = new ralmelio.biz.OperacaoVenda
                {
                    Credentials = User.GetCredentials()
                };

                await Task.Run(() => biz.Delete(item.EntityID));
                
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.BusinessError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // The split here is keyed on "REFERENCE" instead of "FOREIGN KEY". A message
                // naming a REFERENCE constraint becomes BusinessError, and anything else becomes
                // Error.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.BusinessError : StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
