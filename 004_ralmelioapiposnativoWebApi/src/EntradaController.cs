/*
 * Exposes an authorized HTTP sync API for Entrada records under the "PurchaseInvoice" class.
 * GetTakeAsync reads a batch of pending ItemChange entries from the shared CoreSync field and
 * fills each one with its full entity and Romaneio. SaveAsync and DeleteAsync work through a
 * biz.Entrada built per request with the caller's credentials. SaveStatusAsync passes an item's
 * EntityID and ChangeKind to SetSincronize. The save, status and delete actions report failures
 * inside the returned item with HTTP 200, not through an error status code.
 */
using ralmelio.apiposnativo.Models.Security;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.Controllers;
using Entrada = ralmelio.entities.Entrada;

namespace ralmelio.apiposnativo.WebApi
{
    [RoutePrefix("Entrada")]
    [Authorize]
    public class EntradaController : ApiController
    {
        /// <summary>
        /// Shared by GetTakeAsync and SaveStatusAsync, so reading pending changes and marking them
        /// synchronized go through the same object. It holds no caller credentials.
        /// </summary>
        private readonly CoreSync<Entrada> _bizCoresSync = new CoreSync<Entrada>();

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigem sync)
        {
            try
            {
                ralmelio.biz.Entrada biz = new ralmelio.biz.Entrada() { Credentials = AppExtentions.GetCredentials(User) };
                ralmelio.biz.Romaneio bizRomaneio = new ralmelio.biz.Romaneio() { Credentials = AppExtentions.GetCredentials(User) };

                // The batch size falls back to 100 when the client sends no RegistrosPacote; for
                // example, a null value takes up to 100 pending changes.
                List<ItemChange<Entrada>> list = await Task.Run(() => _bizCoresSync.GetItensToSync(Classe.Get("PurchaseInvoice"), sync.RegistrosPacote ?? 100));

                foreach (ItemChange<Entrada> item in list)
                {
                    // The entity is loaded per item. If no record is found, the entry stays in the
                    // list with a null Entity.
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));
                    if (item.Entity != null)
                        item.Entity.Romaneio = bizRomaneio.Get(item.Entity.Romaneio.ID);
                }

                return Request.CreateResponse(HttpStatusCode.OK, list.ToSync());
            }
            catch (Exception ex)
            {
               
                // Unlike the other actions, a failure here returns 500 with only the exception
                // message and no partial list.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<Entrada> item)
        {
            try
            {

                ralmelio.biz.Entrada biz = new ralmelio.biz.Entrada() { Credentials = AppExtentions.GetCredentials(User) };

                // The entity returned by Save replaces the one the client sent, so the response
                // carries whatever Save returns.
                item.Entity = await Task.Run(() => biz.Save(item.Entity));
                // Sets the class on the item so the client can tell which class the echoed item
                // belongs to.
                item.ClassID = Classe.Get("PurchaseInvoice");

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                // Business rule violations are flagged as Alert and still return 200.
                item.StatusProcess = StatusProcess.Alert;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Messages containing "FOREIGN KEY" are downgraded to Alert; any other failure
                // becomes Error.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.Alert : StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<Entrada> item)
        {
            try
            {

                // Only EntityID and ChangeKind are used here; the item's entity is ignored.
                await Task.Run(() => _bizCoresSync.SetSincronize(item.EntityID, Classe.Get("PurchaseInvoice"),item.ChangeKind));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Alert;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Here every non-business failure is marked Error, with no message-based
                // downgrade.
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
        
        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<Entrada> item)
        {
            try
            {

                ralmelio.biz.Entrada biz = new ralmelio.biz.Entrada() { Credentials = AppExtentions.GetCredentials(User) };

                // Deletion uses only EntityID; the rest of the posted item is echoed back
                // unchanged.
                await Task.Run(() => biz.Delete(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Alert;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {

                // Messages containing "REFERENCE" become Alert; any other failure becomes Error.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.Alert : StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
