/*
 * Lets a client read and record integration services. GetByCodigoAsync and GetByBatchIdAsync look
 * services up by ID or by batch, DeleteAsync removes one, and SaveAsync stores the service's
 * latest event. Each action builds its own business object with the caller's credentials and runs
 * the call through Task.Run. Read and save failures answer HTTP 400 with the exception message,
 * while DeleteAsync returns HTTP 200 with the error written into the ItemChange.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using ralmelio.apiposnativo.Models.Security;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.entities;
using ServicoIntegracao = ralmelio.entities.ServicoIntegracao;

namespace ralmelio.apiposnativo.WebApi
{
    [RoutePrefix("ServicoIntegracao")]
    [Authorize]

    public class ServicoIntegracaoController : ApiController
    {
        [Route("GetByCodigoAsync/{Id}")]
        [HttpGet]
        public async Task<HttpResponseMessage> GetByCodigoAsync(string Id)
        {
            try
            {
                var biz = new ralmelio.biz.ServicoIntegracao();
                biz.Credentials = User.GetCredentials();

                // Guid.Parse throws FormatException for an Id that is not a GUID, and the catch
                // turns that into HTTP 400.
                var filter = new ServicoIntegracao() { ID = Guid.Parse(Id) };

                var servico = await Task.Run(() => biz.Get(filter.ID));

                return Request.CreateResponse(HttpStatusCode.OK, servico);
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest, ex.Message);
            }
        }

        [Route("GetByBatchIdAsync/{Id}")]
        [HttpGet]
        public async Task<HttpResponseMessage> GetByBatchIdAsync(Guid? id)
        {
            try
            {
                // A missing batch ID is rejected with HTTP 400 before any business object is
                // created.
                if (id == null)
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Necessário passar BatchId.");

                var biz = new ralmelio.biz.ServicoIntegracao();
                biz.Credentials = User.GetCredentials();

                // Only active services in the given batch are matched.
                var filter = new ServicoIntegracao() { BatchID = id, Ativo = true };

                var servicos = await Task.Run(() => biz.GetAll(string.Empty, filter));

                return Request.CreateResponse(HttpStatusCode.OK, servicos);
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest, ex.Message);
            }
        }

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<ServicoIntegracao> item)
        {
            try
            {
                var biz = new ralmelio.biz.ServicoIntegracao();
                biz.Credentials = User.GetCredentials();

                await Task.Run(() => biz.Delete(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException business)
            {
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = business.Message;
                item.StackTrace = business.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // "REFERENCE" in the message marks an Error; other non-business failures are
                // reported as Exception.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.Error : StatusProcess.Exception;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ServicoIntegracao entity)
        {
            try
            {
                var biz = new ralmelio.biz.ServicoIntegracao();
                biz.Credentials = User.GetCredentials();

                // The event is linked back to its service before it is saved; if UltimoEvento is
                // null this line throws and the client gets HTTP 400.
                entity.UltimoEvento.ServicoIntegracao = entity;
                var evento = await Task.Run(() => biz.SaveNewEventoIntegracao(entity.UltimoEvento));

                // The response body is the saved event, not the service.
                return Request.CreateResponse(HttpStatusCode.OK, evento);
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest, ex.Message);
            }
        }
    }
}
