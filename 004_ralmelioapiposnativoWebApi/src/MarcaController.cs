/*
 * Runs the same sync pattern for brands (Marca) under the Marca prefix, keyed by the Brand class.
 * GetTakeAsync takes change records from the shared CoreSync instance and loads each brand through
 * Get. SaveAsync saves the entity as received, with no code-to-ID resolution. SaveStatusAsync
 * forwards the record's change kind to CoreSync, and DeleteAsync deletes by ID. Save, status and
 * delete return HTTP 200 with errors inside the item; GetTakeAsync answers 500 with the message.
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
using System.Web.Http;
using Marca = ralmelio.entities.Marca;

namespace ralmelio.apiposnativo.WebApi
{
    [AuthorizeAttribute]
    [RoutePrefixAttribute("Marca")]
    public class MarcaController : ApiController
    {
        /// <summary>
        /// One instance per controller, used only by GetTakeAsync and SaveStatusAsync.
        /// </summary>
        private readonly CoreSync<Marca> _bizCoresSync;

        public MarcaController()
        {
            _bizCoresSync = new CoreSync<Marca>();
        }
        [HttpPost, RouteAttribute("GetTakeAsync")]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigem sync)
        {
            try
            {
                var biz = new ralmelio.biz.Marca { Credentials = AppExtentions.GetCredentials(this.User) };

                // A null RegistrosPacote means a limit of 100 records.
                List<ItemChange<Marca>> list = await Task.Run(() => _bizCoresSync.GetItensToSync(Classe.Get("Brand"), sync.RegistrosPacote ?? 100));

                foreach (ItemChange<Marca> item in list)
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, list.ToSync());
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [HttpPost, RouteAttribute("SaveAsync")]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<Marca> item)
        {
            try
            {
                var biz = new ralmelio.biz.Marca { Credentials = AppExtentions.GetCredentials(this.User) };

                // Uses plain Save rather than SaveByExternalKey, and neither assigns a new ID nor
                // copies the saved ID into EntityID.
                Marca entity = await Task.Run(() => biz.Save(item.Entity));
                item.Entity = entity;
                item.ClassID = Classe.Get("Brand");
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.BusinessError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Messages containing FOREIGN KEY become business errors; anything else is an
                // integration error.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.BusinessError : StatusProcess.ErroIntegration;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [HttpPost, RouteAttribute("SaveStatusAsync")]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<Marca> item)
        {
            try
            {
                // Passes the item's ID, the Brand class key and its ChangeKind to CoreSync.
                await Task.Run(() => _bizCoresSync.SetSincronize(item.EntityID, Classe.Get("Brand"), item.ChangeKind));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.BusinessError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Every non-business failure here is an integration error, with no message test.
                item.StatusProcess = StatusProcess.ErroIntegration;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
        [HttpPost, RouteAttribute("DeleteAsync")]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<Marca> item)
        {
            try
            {
                var biz = new ralmelio.biz.Marca { Credentials = AppExtentions.GetCredentials(this.User) };

                // Deletes by EntityID alone; the item is echoed back on success.
                await Task.Run(() => biz.Delete(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.BusinessError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A message containing REFERENCE counts as a business error, otherwise an
                // integration error.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.BusinessError : StatusProcess.ErroIntegration;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
