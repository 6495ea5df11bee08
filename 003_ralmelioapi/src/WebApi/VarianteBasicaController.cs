/*
 * Serves POST endpoints for syncing basic variants. GetTakeAsync lists pending change records for
 * the class resolved from "Variant" and loads each entity through a per-request business object
 * holding the caller's credentials. SaveAsync rewrites the incoming entity's type and text fields
 * before saving it. SaveStatusAsync records the sync outcome through the shared CoreSync field,
 * and DeleteAsync removes by EntityID. Apart from GetTakeAsync, every endpoint answers HTTP 200
 * even on failure and carries StatusProcess, ErrorMessage and StackTrace in the returned item.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using ralmelio.api.Models.Security;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.data.infra;
using ralmelio.entities;
using VarianteBasica = ralmelio.entities.VarianteBasica;
using Classe = ralmelio.data.Classe;
using TipoVariante = ralmelio.entities.TipoVariante;

namespace ralmelio.api.WebApi
{
    [RoutePrefix("VarianteBasica")]
    [Authorize]
    public class VarianteBasicaController : ApiController
    {
        /// <summary>
        /// Readonly and assigned only in the constructor, so each controller instance keeps one
        /// CoreSync for all its actions.
        /// </summary>
        private readonly CoreSync<VarianteBasica> _bizCoresSync;

        public VarianteBasicaController()
        {
            _bizCoresSync = new CoreSync<VarianteBasica>();
        }
        #region syncronism

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                var biz = new ralmelio.biz.VarianteBasica
                {
                    Credentials = User.GetCredentials()
                };

                var items = await Task.Run(() => _bizCoresSync.GetItensToSync(sync, Classe.Get("Variant")));
                foreach (var item in items)
                {
                    // Entities are fetched sequentially, one awaited Get per pending item. Any
                    // exception aborts the loop and yields a 500 with only the message.
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));
                }

                return Request.CreateResponse(HttpStatusCode.OK, items.ToSync());
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [LogRequestAndResponseHandler]
        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<VarianteBasica> item)
        {
            try
            {
                // Tipo is replaced by a new object holding just the ID that GetIdByName returns
                // for Tipo's Codigo under "Variant". Other Tipo fields sent by the client are
                // dropped, and a null Tipo passes a null code to the lookup.
                item.Entity.Tipo = new TipoVariante()
                {
                    ID = Utils.GetIdByName(item.Entity.Tipo?.Codigo, "Variant")
                };
                // Each single quote is doubled, so "Rei's" becomes "Rei''s". A null Nome or
                // Descricao stays null because of the null-conditional call.
                item.Entity.Nome = item.Entity.Nome?.Replace("'", "''");
                item.Entity.Descricao = item.Entity.Descricao?.Replace("'", "''");

                var biz = new ralmelio.biz.VarianteBasica
                {
                    Credentials = User.GetCredentials()
                };

                var entity = await Task.Run(() => biz.Save(item.Entity));

                item.Entity = entity;
                // ClassID comes from the same Classe.Get("Variant") call that GetTakeAsync uses to
                // select pending items.
                item.ClassID = Classe.Get("Variant");
               
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.BusinessError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                // A BusinessException from Save is reported as BusinessError with HTTP 200, so the
                // caller learns of it only from the item body.
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Message text decides the status: one containing "FOREIGN KEY" counts as
                // BusinessError, and any other counts as Error.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.BusinessError : StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<VarianteBasica> item)
        {
            try
            {
                // On success the item is echoed back as it stands after SetSincronize returns.
                await Task.Run(() => _bizCoresSync.SetSincronize(item));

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
                // Non-business failures here are always Error; no message text is inspected.
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
        #endregion

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<VarianteBasica> item)
        {
            try
            {
                var biz = new ralmelio.biz.VarianteBasica
                {
                    Credentials = User.GetCredentials()
                };

                // Only EntityID is used to delete, and the Entity sent in the body is ignored.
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
                // A message containing "REFERENCE" becomes BusinessError and any other becomes
                // Error. Both still return HTTP 200 with the item.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.BusinessError : StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
