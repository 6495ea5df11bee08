/*
 * Exposes HTTP endpoints that read, delete and save integration service records through the
 * ralmelio.biz.ServicoIntegracao business class. Each action creates a new business object
 * carrying the caller's credentials and runs its synchronous call on a thread-pool task. It then
 * wraps the outcome in an HttpResponseMessage. Reads and saves report failures as 400 with the
 * exception message. Caught delete failures return 200 and record the outcome in the returned
 * ItemChange.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Transactions;
using System.Web;
using System.Web.Http;
using ralmelio.api.Models.Security;
using ralmelio.biz;
using ralmelio.data.infra;
using ralmelio.entities;
using ServicoIntegracao = ralmelio.entities.ServicoIntegracao;

namespace ralmelio.api.WebApi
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
                var biz = new ralmelio.biz.ServicoIntegracao
                {
                    Credentials = User.GetCredentials()
                };

                // Guid.Parse throws on a malformed Id, and the catch below turns that into a 400
                // carrying the parse message.
                var filter = new ServicoIntegracao
                {
                    ID = Guid.Parse(Id)
                };

                var entity = await Task.Run(() => biz.Get(filter.ID));

                return Request.CreateResponse(HttpStatusCode.OK, entity);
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
                // A missing id is rejected before any business object is built or credentials are
                // read.
                if (!id.HasValue) return Request.CreateResponse(HttpStatusCode.BadRequest, "Necessário passar BatchId.");

                var biz = new ralmelio.biz.ServicoIntegracao
                {
                    Credentials = User.GetCredentials()
                };

                // Only records with this BatchID and Ativo set to true are requested, so inactive
                // ones are left out of the result.
                var filter = new ServicoIntegracao
                {
                    BatchID = id,
                    Ativo = true
                };

                var entity = await Task.Run(() => biz.GetAll(string.Empty, filter));

                return Request.CreateResponse(HttpStatusCode.OK, entity);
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
                var biz = new ralmelio.biz.ServicoIntegracao
                {
                    Credentials = User.GetCredentials()
                };

                // On success the request item is echoed back unchanged, so the caller compares its
                // StatusProcess to see the result.
                await Task.Run(() => biz.Delete(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                // Business failures still answer 200, so the caller must check StatusProcess,
                // ErrorMessage and StackTrace on the returned item.
                item.StatusProcess = StatusProcess.BusinessError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Any other exception whose message contains "REFERENCE" is also classed as a
                // business error, and the rest become Error.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.BusinessError : StatusProcess.Error;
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
                var biz = new ralmelio.biz.ServicoIntegracao
                {
                    Credentials = User.GetCredentials()
                };

                // The last event gets a back-reference to its service, because only that event is
                // passed to SaveNewEventoIntegracao. If UltimoEvento is null, the resulting
                // exception becomes a 400.
                entity.UltimoEvento.ServicoIntegracao = entity;
                var result = await Task.Run(() => biz.SaveNewEventoIntegracao(entity.UltimoEvento));

                return Request.CreateResponse(HttpStatusCode.OK, result);
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest, ex.Message);
            }
        }
    }
}
