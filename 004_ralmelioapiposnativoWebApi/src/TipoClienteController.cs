/*
 * Serves customer-type records to an authorized sync client with the same endpoints as the
 * price-table controller. GetTakeAsync reads a batch of pending changes for the "CustomerType"
 * class and loads each entity. SaveAsync and DeleteAsync apply client changes through
 * biz.TipoCliente, and SaveStatusAsync marks a change as synchronized. Each action creates its own
 * business object with the caller's credentials, while the CoreSync helper is held per controller
 * instance. The three write endpoints return HTTP 200 even on failure, carrying StatusProcess,
 * ErrorMessage and StackTrace in the echoed ItemChange.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using ralmelio.entities;

namespace ralmelio.apiposnativo.WebApi
{
    [RoutePrefix("TipoCliente")]
    [Authorize]
    public class TipoClienteController : ApiController
    {
        /// <summary>
        /// Assigned in the constructor at the end of the class and shared by GetTakeAsync and
        /// SaveStatusAsync.
        /// </summary>
        private readonly biz.CoreSync<TipoCliente> _bizCoresSync;
        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigem sync)
        {

            try
            {
                var biz = new biz.TipoCliente();
                biz.Credentials = Models.Security.AppExtentions.GetCredentials(User);
                // The store's own change log, by class; the batch size falls back to 100 when
                // RegistrosPacote is null.
                var itens = await Task.Run(() => _bizCoresSync.GetItensToSync(data.Classe.Get("CustomerType"), sync.RegistrosPacote ?? 100));
                // Entities are fetched one change at a time with sequential awaits; a batch of 100
                // means 100 biz.Get calls.
                foreach (var item in itens)
                {
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));
                }

                return Request.CreateResponse(HttpStatusCode.OK, itens.ToSync());
            }
            catch (Exception er)
            {
                // Unlike the price-table GetTakeAsync, a failure here is reported as 500.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, er.Message);
            }
        }

        /// <summary>
        /// SaveAsync alone in this controller carries the LogRequestAndResponseHandler attribute.
        /// </summary>
        [Models.LogRequestAndResponseHandler]
        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<TipoCliente> item)
        {
            try
            {
                var biz = new biz.TipoCliente();
                biz.Credentials = Models.Security.AppExtentions.GetCredentials(User);
                // Save's result replaces the sent entity, and ClassID is set to CustomerType
                // before the item is echoed back.
                var insertItem = await Task.Run(() => biz.Save(item.Entity));
                item.Entity = insertItem;
                item.ClassID = data.Classe.Get("CustomerType");
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException exBusiness)
            {
                // This clause must come before the general catch; business-rule failures are
                // flagged for the user but still return HTTP 200.
                item.StatusProcess = StatusProcess.MessageToUser;
                item.ErrorMessage = exBusiness.Message;
                item.StackTrace = exBusiness.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception er)
            {
                // Only messages containing "FOREIGN KEY" are shown to the user; every other
                // exception counts as an internal server error.
                item.StatusProcess = er.Message.Contains("FOREIGN KEY") ? StatusProcess.MessageToUser : StatusProcess.ErroInternalServer;
                item.ErrorMessage = er.Message;
                item.StackTrace = er.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }

        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<TipoCliente> item)
        {
            try
            {
                // Marks the customer type as synced for the item's ChangeKind under the
                // CustomerType class.
                await Task.Run(() => _bizCoresSync.SetSincronize(item.EntityID, data.Classe.Get("CustomerType"), item.ChangeKind));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException exBusiness)
            {
                item.StatusProcess = StatusProcess.MessageToUser;
                item.ErrorMessage = exBusiness.Message;
                item.StackTrace = exBusiness.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception er)
            {
                // No message text is inspected here, so any non-business failure is an internal
                // error.
                item.StatusProcess = StatusProcess.ErroInternalServer;
                item.ErrorMessage = er.Message;
                item.StackTrace = er.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }

        }


        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<TipoCliente> item)
        {
            try
            {
                var biz = new biz.TipoCliente();
                biz.Credentials = Models.Security.AppExtentions.GetCredentials(User);
                // Deletes by EntityID alone, using credentials set just above.
                await Task.Run(() => biz.Delete(item.EntityID));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException exBusiness)
            {
                item.StatusProcess = StatusProcess.MessageToUser;
                item.ErrorMessage = exBusiness.Message;
                item.StackTrace = exBusiness.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception er)
            {
                // "REFERENCE" in the message marks a delete blocked by dependent rows as a user
                // message; other failures are internal.
                item.StatusProcess = er.Message.Contains("REFERENCE") ? StatusProcess.MessageToUser : StatusProcess.ErroInternalServer;
                item.ErrorMessage = er.Message;
                item.StackTrace = er.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
        /// <summary>
        /// Creates the shared change helper; though declared last, it runs before any action can
        /// use the field.
        /// </summary>
        public TipoClienteController()
        {
            _bizCoresSync = new biz.CoreSync<TipoCliente>();
        }
    }
}
