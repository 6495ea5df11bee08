/*
 * Exposes an authorized Web API controller under the Inventario route prefix, with POST endpoints
 * that let a sync client pull inventory changes, save or delete inventories, and record sync
 * status. GetTakeAsync asks CoreSync for pending items of the "Inventory" class and fills in each
 * entity through the biz layer. The save, delete and status endpoints always answer HTTP 200 and
 * echo the ItemChange back, reporting failures in its StatusProcess, ErrorMessage and StackTrace
 * fields. Each call builds its own biz object carrying the caller's credentials.
 */
using ralmelio.api.Models.Security;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.entities;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using Inventario = ralmelio.entities.Inventario;

namespace ralmelio.api.WebApi
{
    [RoutePrefix("Inventario")]
    [Authorize]
    public class InventarioController : ApiController {
        /// <summary>
        /// Sync tracker shared by GetTakeAsync, which reads pending items, and SaveStatusAsync,
        /// which records their sync state.
        /// </summary>
        readonly CoreSync<Inventario> _bizCoresSync;

        public InventarioController()
        {
            _bizCoresSync = new CoreSync<Inventario>();
        }

        [Route("GetTakeAsync"),
        HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync) {
            try {
                // Carries the authenticated user's credentials so the integration lookups below
                // run on the caller's behalf.
                var biz = new ralmelio.biz.Inventario() { Credentials = User.GetCredentials() };
                var retItens =  await Task.Run(() => _bizCoresSync.GetItensToSync(sync, Classe.Get("Inventory")));
                // Entities are loaded one at a time, each awaited before the next, and only then
                // is the whole list converted with ToSync.
                foreach (var item in retItens) {
                    item.Entity = await Task.Run(() => biz.GetIntegracao(item.EntityID));
                }
                return Request.CreateResponse(HttpStatusCode.OK, retItens.ToSync());
            } catch (Exception ex) {
                // Unlike the other endpoints, a failure here returns HTTP 500 with only the
                // exception message.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }


        [LogRequestAndResponseHandler]
        [Route("SaveAsync"),
        HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<Inventario> item)
        {
            try
            {
                var biz = new ralmelio.biz.Inventario() { Credentials = User.GetCredentials() };
                var entity = await Task.Run(() => biz.Save(item.Entity));

                item.Entity = entity;
                // Tags the returned item with the Inventory class after the save succeeds.
                item.ClassID = Classe.Get("Inventory");
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException e)
            {
                // Business rule failures still return HTTP 200, so the caller must inspect
                // StatusProcess to detect them.
                item.StatusProcess =  StatusProcess.Exception;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception e)
            {
                // A message containing "FOREIGN KEY" is treated like a business error (Exception);
                // any other message becomes InternalError.
                item.StatusProcess = e.Message.Contains("FOREIGN KEY") ? StatusProcess.Exception : StatusProcess.InternalError;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }



        [Route("SaveStatusAsync"),
        HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<Inventario> item) {
            try {
                // Stores the sync state carried by the item, which is then echoed back unchanged.
                await Task.Run(()=> _bizCoresSync.SetSincronize(item));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }catch (BusinessException e) {
                item.StatusProcess = StatusProcess.Exception;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            } catch (Exception e) {
                item.StatusProcess = StatusProcess.InternalError;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("DeleteAsync"),
        HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<Inventario> item)
        {
            try
            {
                var biz = new ralmelio.biz.Inventario { Credentials = User.GetCredentials() };
                // Deletion uses only EntityID; any Entity sent in the item is ignored.
                await Task.Run(()=> biz.Delete(item.EntityID));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException e)
            {
                item.StatusProcess =  StatusProcess.Exception;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception e)
            {
                // A message containing "REFERENCE" is classed as Exception, like a business error;
                // any other message becomes InternalError.
                item.StatusProcess = (e.Message.Contains("REFERENCE")) ? StatusProcess.Exception : StatusProcess.InternalError;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
