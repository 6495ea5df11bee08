/*
 * Serves the Romaneio sync endpoints, tracked under the class key "StockIO". GetTakeAsync lists
 * items to sync from a CoreSync tracker and fills each one's entity. SaveAsync stores an incoming
 * entity through SaveIntegracao, SaveStatusAsync records a sync status, and DeleteAsync removes a
 * record by EntityID. Except for GetTakeAsync, every endpoint replies 200 with the item and
 * reports failures through its StatusProcess, ErrorMessage and StackTrace fields.
 */
using ralmelio.api.Models.Security;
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
    [RoutePrefix("Romaneio")]
    [Authorize]
    public class RomaneioController : ApiController
    {
        /// <summary>
        /// The tracker is created per controller instance and is used by GetTakeAsync and
        /// SaveStatusAsync.
        /// </summary>
        private readonly CoreSync<entities.Romaneio> _bizCoresSync;

        public RomaneioController()
        {
            _bizCoresSync = new CoreSync<entities.Romaneio>();
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<System.Net.Http.HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                biz.Romaneio biz = new biz.Romaneio();
                biz.Credentials = AppExtentions.GetCredentials(User);

                // The lookup uses the class key "StockIO", not the controller's name, together
                // with the caller's sync origin/destination.
                var itens = await Task.Run(() => this._bizCoresSync.GetItensToSync(sync, Classe.Get("StockIO")));
                foreach (var item in itens)
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, itens.ToSync());
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(System.Net.HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        /// <summary>
        /// Only SaveAsync carries this request/response logging attribute.
        /// </summary>
        [LogRequestAndResponseHandler]
        [Route("SaveAsync")]
        [HttpPost]
        public async Task<System.Net.Http.HttpResponseMessage> SaveAsync(ItemChange<entities.Romaneio> item)
        {
            try
            {
                var biz = new biz.Romaneio();
                biz.Credentials = AppExtentions.GetCredentials(User);
                // The saved entity returned by SaveIntegracao replaces the incoming one, so the
                // client receives it as stored.
                item.Entity = await Task.Run(() => biz.SaveIntegracao(item.Entity));
                // ClassID is assigned only after a successful save; the error branches leave it as
                // received.
                item.ClassID = Classe.Get("StockIO");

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
                // An exception whose message contains "FOREIGN KEY" is treated as a data problem
                // (BadRequest) rather than an Error. For example, a save that references a missing
                // related row is reported as BadRequest.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.BadRequest : StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<System.Net.Http.HttpResponseMessage> SaveStatusAsync(ItemChange<entities.Romaneio> item)
        {
            try
            {
                // Status changes go straight to the tracker without setting credentials on a
                // business object.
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
        public async Task<System.Net.Http.HttpResponseMessage> DeleteAsync(ItemChange<entities.Romaneio> item)
        {
            try
            {
                var biz = new biz.Romaneio();
                biz.Credentials = AppExtentions.GetCredentials(User);
                // Only EntityID is used; the Entity carried by the item is ignored.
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
                // A message containing "REFERENCE" is classed as BadRequest, while any other
                // failure is classed as Error.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.BadRequest : StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
        }
    }
}
