/*
 * Exposes POST-only, authorized sync endpoints for EspecieSerie records. GetTakeAsync reads a
 * batch of pending changes under the KindSerie class from a CoreSync instance and attaches each
 * current entity, and SaveStatusAsync marks a change as synced through the same instance.
 * SaveAsync and DeleteAsync apply a change through a biz object built with the caller's
 * credentials. Except in GetTakeAsync, failures still answer HTTP 200 and return the item with
 * StatusProcess, ErrorMessage and StackTrace filled, so the caller reads the outcome from the
 * item.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;
using ralmelio.entities;
using ralmelio.biz;
using System.Net;
using System.Net.Http;
using ralmelio.apiposnativo.Models.Security;
using System.Linq;
using BusinessException = System.BusinessException;
using EspecieSerie = ralmelio.entities.EspecieSerie;

namespace ralmelio.apiposnativo.WebApi
{
    /// <summary>
    /// Webapi para devolver os métodos da entidade Série.
    /// </summary>
    [RoutePrefix("EspecieSerie")]
    [Authorize]
    public class EspecieSerieController : ApiController
    {
        /// <summary>
        /// Sync store for EspecieSerie changes, used by GetTakeAsync and SaveStatusAsync; the biz
        /// objects for saving and deleting are created per call instead.
        /// </summary>
        private readonly CoreSync<EspecieSerie> _bizCoresSync;

        public EspecieSerieController()
        {
            _bizCoresSync = new CoreSync<EspecieSerie>();
        }

        /// <summary>
        /// Retorna um lote de registros que serão sincronizados.
        /// </summary>
        /// <param name="sync">Entidade com o id do sistema</param>
        /// <returns>Mensagem HTTP com um lote de registros para sincronizar.</returns>
        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigem sync)
        {
            try
            {
                var biz = new ralmelio.biz.EspecieSerie { Credentials = User.GetCredentials() };
                // Batch size is sync.RegistrosPacote, or 100 when it is null; a null sync throws
                // here and ends in the HTTP 500 response below.
                var items = await Task.Run(() => _bizCoresSync.GetItensToSync(ralmelio.data.Classe.Get("KindSerie"), sync.RegistrosPacote ?? 100));
                foreach (var item in items)
                {
                    // Entities are loaded one after another, each awaited before the next, and
                    // replace whatever Entity the pending change carried.
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));
                }

                return Request.CreateResponse(HttpStatusCode.OK, items.ToSync());
            }
            catch (Exception ex)
            {
                // Only this endpoint reports failure as an HTTP error, with the exception message
                // as the body.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        /// <summary>
        /// Salva um item.
        /// </summary>
        /// <returns>Mensagem HTTP indicando sucesso na operação.</returns>
        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<EspecieSerie> item)
        {
            try
            {
                var entity = item.Entity;
                var biz = new ralmelio.biz.EspecieSerie { Credentials = User.GetCredentials() };
                // The entity returned by biz.Save replaces the one sent, and ClassID is set to
                // KindSerie so the echoed item names its class.
                entity = await Task.Run(() => biz.Save(item.Entity));
                item.Entity = entity;
                item.ClassID = ralmelio.data.Classe.Get("KindSerie");
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Negativo;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Messages containing "FOREIGN KEY" are classed Negativo like business errors; any
                // other failure becomes ErroTemporario.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.Negativo : StatusProcess.ErroTemporario;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        /// <summary>
        /// Atualiza o item salvo para indicar sucesso.
        /// </summary>
        /// <returns>Mensagem HTTP indicando sucesso na operação.</returns>
        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<EspecieSerie> item)
        {
            try
            {
                // Marks synced twice, first by entity id, KindSerie class and change kind, then
                // through the overload taking the whole item; if the first call throws, the second
                // does not run.
                await Task.Run(() => _bizCoresSync.SetSincronize(item.EntityID, ralmelio.data.Classe.Get("KindSerie"), item.ChangeKind));
                await Task.Run(() => _bizCoresSync.SetSincronize(item));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Negativo;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Every non-business exception becomes ErroTemporario here, with no check of the
                // message.
                item.StatusProcess = StatusProcess.ErroTemporario;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        /// <summary>
        /// Exclui um item.
        /// </summary>
        /// <returns>Mensagem HTTP indicando sucesso na operação.</returns>
        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<EspecieSerie> item)
        {
            try
            { 
                var biz = new ralmelio.biz.EspecieSerie { Credentials = User.GetCredentials() };
                // Deletion uses only item.EntityID; item.Entity is not read.
                await Task.Run(() => biz.Delete(item.EntityID));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Negativo;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // The text checked here is "REFERENCE": a matching message gives Negativo, any
                // other gives ErroTemporario.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.Negativo : StatusProcess.ErroTemporario;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
