/*
 * Serves the IBPT sync endpoints. GetTakeAsync asks a CoreSync tracker for the items to sync that
 * match the caller's origin/destination, loads each entity through the IBPT business object, and
 * returns the list converted by ToSync. SaveStatusAsync passes a client-reported item back to the
 * tracker. SaveStatusAsync answers HTTP 200 even on failure and writes the outcome into the item
 * itself, while GetTakeAsync answers 500 with the message.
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
    [RoutePrefix("IBPT")]
    [Authorize]
    public class IBPTController : ApiController
    {
        /// <summary>
        /// Each controller instance builds its own tracker in the constructor, and both endpoints
        /// share it.
        /// </summary>
        private readonly CoreSync<entities.IBPT> _bizCoresSync;

        public IBPTController()
        {
            _bizCoresSync = new CoreSync<entities.IBPT>();
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<System.Net.Http.HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                biz.IBPT biz = new biz.IBPT();
                // Credentials come from the request's authenticated User and are set before any
                // Get call below uses them.
                biz.Credentials = AppExtentions.GetCredentials(User);

                var itens = await Task.Run(() => this._bizCoresSync.GetItensToSync(sync, Classe.Get("IBPT")));
                // Each entity is awaited in turn, so the lookups run one after another. A single
                // failing Get sends the whole request to the 500 branch.
                foreach (var item in itens)
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, itens.ToSync());
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(System.Net.HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<System.Net.Http.HttpResponseMessage> SaveStatusAsync(ItemChange<entities.IBPT> item)
        {
            try
            {
                await Task.Run(() => this._bizCoresSync.SetSincronize(item));
                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                // A business-rule failure is returned with status 200 and StatusProcess
                // BadRequest, so the client must read the item, not the HTTP code.
                item.StatusProcess = StatusProcess.BadRequest;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Any other failure is marked Error instead, again with status 200.
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
        }
    }
}
