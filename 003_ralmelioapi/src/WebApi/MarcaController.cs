/*
 * Serves brand entities to a sync client through authenticated POST routes under "Marca", with the
 * class ID from Classe.Get("Brand"). GetTakeAsync takes the pending changes from the CoreSync
 * field and loads each entity through a biz.Marca bound to the caller's credentials. SaveAsync
 * stores one posted entity, SaveStatusAsync passes the item to CoreSync.SetSincronize, and
 * DeleteAsync removes the entity by EntityID. Except in GetTakeAsync, errors are not HTTP errors:
 * the item comes back with 200 and StatusProcess marks BusinessError or SystemError.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http;
using System.Net.Http;
using ralmelio.api.Models.Security;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.entities;

namespace ralmelio.api.WebApi
{
    [RoutePrefix("Marca")]
    [Authorize]
    public class MarcaController : ApiController
    {
        /// <summary>
        /// Created with the controller and used by GetTakeAsync and SaveStatusAsync without any
        /// user credentials.
        /// </summary>
        private readonly CoreSync<entities.Marca> _bizCoresSync;

        public MarcaController()
        {
            _bizCoresSync = new CoreSync<entities.Marca>();
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<System.Net.Http.HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                // Only the entity loads below use these credentials; the change query does not.
                var biz = new biz.Marca { Credentials = User.GetCredentials() };                

                var itensToSync = await Task.Run(() => _bizCoresSync.GetItensToSync(sync, Classe.Get("Brand")));

                // Loads run sequentially, each awaited in turn; with three pending brands that is
                // three Get calls one after another.
                foreach (var item in itensToSync)
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, itensToSync.ToSync());
            }
            catch (System.Exception ex)
            {
                // Any failure, including one partway through the loop, drops the whole list and
                // returns 500 with just the message.
                return Request.CreateResponse(System.Net.HttpStatusCode.InternalServerError, ex.Message);
            }
        }        

        /// <summary>
        /// Of the four routes, only SaveAsync carries this attribute.
        /// </summary>
        [LogRequestAndResponseHandler]
        [Route("SaveAsync")]
        [HttpPost]
        public async Task<System.Net.Http.HttpResponseMessage> SaveAsync(entities.ItemChange<entities.Marca> item)
        {
            try
            {

                var biz = new biz.Marca { Credentials = User.GetCredentials() };

                item.Entity = await Task.Run(() => biz.Save(item.Entity));

                // Reached only if Save returned; a failed save leaves ClassID as posted.
                item.ClassID = Classe.Get("Brand");

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.BusinessError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
            catch (System.Exception ex)
            {
                // "FOREIGN KEY" in the message, matched case-sensitively, turns a database
                // constraint failure into BusinessError; everything else is SystemError.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.BusinessError : StatusProcess.SystemError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<System.Net.Http.HttpResponseMessage> SaveStatusAsync(ItemChange<entities.Marca> item)
        {
            try
            {                
                await Task.Run(() => _bizCoresSync.SetSincronize(item));

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.BusinessError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
            catch (System.Exception ex)
            {
                // Every exception other than BusinessException lands here as SystemError, with no
                // text check.
                item.StatusProcess = StatusProcess.SystemError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
        }

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<System.Net.Http.HttpResponseMessage> DeleteAsync(entities.ItemChange<entities.Marca> item)
        {
            try
            {
                var biz = new biz.Marca { Credentials = User.GetCredentials() };

                // Only EntityID is used; the posted item is echoed back unchanged by this method.
                await Task.Run(() => biz.Delete(item.EntityID));

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.BusinessError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
            catch (System.Exception ex)
            {
                // Here the text sought is "REFERENCE", so a brand still referenced elsewhere is
                // reported as BusinessError, not SystemError.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.BusinessError : StatusProcess.SystemError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
        }
    }
}
