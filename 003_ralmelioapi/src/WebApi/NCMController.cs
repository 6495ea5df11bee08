/*
 * Gives an authorized integration client read access to pending NCM records and a way to report
 * their sync outcome; it has no save or delete route. GetTakeAsync asks the shared CoreSync for
 * items under the "NCM" class and loads each entity through the biz layer under the caller's
 * credentials. SaveStatusAsync hands an item back to the same CoreSync to record the result.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using ralmelio.biz;
using ralmelio.entities;
using NCM = ralmelio.entities.NCM;
using Classe = ralmelio.data.Classe;

namespace ralmelio.api.WebApi
{
    [RoutePrefix("NCM")]
    [Authorize]
    public class NCMController : ApiController
    {
        /// <summary>
        /// A single CoreSync&lt;NCM&gt; per controller instance serves both the pending-item query
        /// and the status update.
        /// </summary>
        private readonly CoreSync<NCM> _bizCoresSync;

        public NCMController()
        {
            _bizCoresSync = new CoreSync<NCM>();
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                var biz = new ralmelio.biz.NCM { Credentials = User.GetCredentials() };
                var itens = await Task.Run(() => _bizCoresSync.GetItensToSync(sync, Classe.Get("NCM")));
                foreach (var item in itens)
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));
                return Request.CreateResponse(HttpStatusCode.OK, itens.ToSync());
            }
            catch (Exception ex)
            {
                // Read errors return 500 with just the message, whereas SaveStatusAsync reports
                // its errors as 200 with the item's StatusProcess set.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<NCM> item)
        {
            try
            {
                await Task.Run(() => _bizCoresSync.SetSincronize(item));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Business;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Every exception other than a BusinessException is marked API, with no check of
                // the message text.
                item.StatusProcess = StatusProcess.API;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
