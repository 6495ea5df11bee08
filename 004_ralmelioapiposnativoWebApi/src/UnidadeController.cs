/*
 * Serves POST endpoints through which an authorized client syncs units: it pulls pending change
 * records, then sends saves, deletions and acknowledgements. GetTakeAsync asks the CoreSync field
 * for a batch of pending records and attaches the current entity to each through the business
 * layer. SaveStatusAsync uses that same field to report an item back. Save and delete calls go
 * through a business object built per request with the caller's credentials. Apart from
 * GetTakeAsync, errors are sent back as 200 responses with status, message and stack trace written
 * into the item itself.
 */
using ralmelio.apiposnativo.Models.Security;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.entities;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;

namespace ralmelio.apiposnativo.WebApi
{
    [RoutePrefix("Unidade")]
    [Authorize]
    public class UnidadeController : ApiController
    {
        private readonly CoreSync<ralmelio.entities.Unidade> _bizCoresSync;

        public UnidadeController()
        {
            _bizCoresSync = new CoreSync<ralmelio.entities.Unidade>();
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigem sync)
        {
            try
            {
                var biz = new ralmelio.biz.Unidade { Credentials = User.GetCredentials() };

                // With RegistrosPacote null the batch holds at most 100 records; a client sending
                // 50 gets at most 50.
                var itenstosync = await Task.Run(() => _bizCoresSync.GetItensToSync(Classe.Get("Unit"), sync.RegistrosPacote ?? 100));

                // Entities are loaded one at a time, each awaited in turn, so fetch time grows
                // with the batch size.
                foreach (var item in itenstosync) item.Entity = await Task.Run(() => biz.Get(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, itenstosync.ToSync());
            }
            catch (Exception ex)
            {
                // Any failure while reading or loading the batch yields 500 with just the message;
                // no partial batch is returned.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }

        }

        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<ralmelio.entities.Unidade> item)
        {
            try
            {
                var biz = new ralmelio.biz.Unidade { Credentials = User.GetCredentials() };

                var result = await Task.Run(() => biz.Save(item.Entity));

                // The client receives the entity as Save returned it, not as it was sent, along
                // with the class ID of "Unit".
                item.Entity = result;
                item.ClassID = Classe.Get("Unit");

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException bex)
            {
                // A BusinessException is marked Error and answered with 200, keeping the item as
                // the carrier of the result.
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = bex.Message;
                item.StackTrace = bex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A message containing "FOREIGN KEY" marks the item Error; every other unexpected
                // exception marks it Failed.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.Error : StatusProcess.Failed;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<ralmelio.entities.Unidade> item)
        {
            try
            {
                // SetSincronize is given the entity ID, the class ID and the client's ChangeKind;
                // nothing in the item is altered on success.
                await Task.Run(() => _bizCoresSync.SetSincronize(item.EntityID, Classe.Get("Unit"), item.ChangeKind));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException bex)
            {
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = bex.Message;
                item.StackTrace = bex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Unlike SaveAsync and DeleteAsync, no message text is inspected: all non-business
                // exceptions become Failed.
                item.StatusProcess = StatusProcess.Failed;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }


        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<ralmelio.entities.Unidade> item)
        {

            try
            {
                var biz = new ralmelio.biz.Unidade { Credentials = User.GetCredentials() };

                // Deletion relies on EntityID alone; the entity body in the item plays no part.
                await Task.Run(() => biz.Delete(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException bex)
            {
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = bex.Message;
                item.StackTrace = bex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A message containing "REFERENCE" marks the item Error, and any other message
                // marks it Failed.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.Error : StatusProcess.Failed;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }


        }
    }
}
