/*
 * Serves the Transito sync endpoints, tracked under the class key "TransitStore", with the same
 * four routes as the other sync controllers. GetTakeAsync pulls a batch of items from a CoreSync
 * tracker and loads each entity under the caller's credentials. SaveAsync and DeleteAsync go
 * through the Transito business object, and SaveStatusAsync goes through the tracker. The write
 * endpoints always answer 200 and put any failure into the returned item.
 */
using ralmelio.biz;
using ralmelio.data;
using ralmelio.entities;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;

namespace ralmelio.api.WebApi
{
    [RoutePrefix("Transito")]
    [Authorize]
    public class TransitoController : ApiController
    {
        /// <summary>
        /// The tracker belongs to this controller instance and is used by GetTakeAsync and
        /// SaveStatusAsync.
        /// </summary>
        private readonly CoreSync<entities.Transito> _bizCoresSync;

        public TransitoController()
        {
            _bizCoresSync = new CoreSync<entities.Transito>();
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<System.Net.Http.HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                biz.Transito biz = new biz.Transito();
                biz.Credentials = AppExtentions.GetCredentials(User);

                // This call uses a different overload: only the class key and a batch size are
                // passed, not the sync object. RegistrosPacote sets the batch size, so a null
                // value gives 100 and a value of 20 gives 20.
                var itens = await Task.Run(() => this._bizCoresSync.GetItensToSync(Classe.Get("TransitStore"), sync.RegistrosPacote ?? 100));
                // Entities are fetched sequentially, and one failed Get makes the whole request
                // return 500.
                foreach (var item in itens)
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, itens.ToSync());
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(System.Net.HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [Route("SaveAsync")]
        [HttpPost]
        public async Task<System.Net.Http.HttpResponseMessage> SaveAsync(ItemChange<entities.Transito> item)
        {
            try
            {
                var biz = new biz.Transito();
                biz.Credentials = AppExtentions.GetCredentials(User);
                // Unlike the Romaneio endpoint, this one calls Save, not SaveIntegracao. The
                // returned entity replaces the one that was sent.
                item.Entity = await Task.Run(() => biz.Save(item.Entity));
                // ClassID is set only when the save succeeds.
                item.ClassID = Classe.Get("TransitStore");

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.BadRequest;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // An exception text containing "FOREIGN KEY" becomes BadRequest, and every other
                // unexpected failure becomes Error.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.BadRequest : StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<System.Net.Http.HttpResponseMessage> SaveStatusAsync(ItemChange<entities.Transito> item)
        {
            try
            {
                // No credentials are set here; the item is handed to the tracker exactly as
                // received.
                await Task.Run(() => this._bizCoresSync.SetSincronize(item));

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.BadRequest;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
        }

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<System.Net.Http.HttpResponseMessage> DeleteAsync(ItemChange<entities.Transito> item)
        {
            try
            {
                var biz = new biz.Transito();
                biz.Credentials = AppExtentions.GetCredentials(User);
                // Deletion is by EntityID only, using the caller's credentials.
                await Task.Run(() => biz.Delete(item.EntityID));
                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.BadRequest;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Messages containing "REFERENCE" are reported as BadRequest, while all other
                // failures are reported as Error, each with status 200.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.BadRequest : StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
        }
    }
}
