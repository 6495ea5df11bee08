/*
 * Serves card-brand synchronization over authorized POST routes: one route hands out a batch of
 * pending changes with their entities loaded, and the others save an entity, delete it, or mark a
 * change as synchronized. Each request builds a business object carrying the caller's credentials,
 * while the controller's CoreSync instance tracks pending changes for the "CardBrand" class. The
 * save, status and delete routes return 200 both on success and on caught errors, so clients must
 * read StatusProcess, ErrorMessage and StackTrace in the returned item; only the batch read
 * answers with 500.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using ralmelio.biz;
using ralmelio.apiposnativo.Models.Security;
using ralmelio.data;
using ralmelio.entities;
using BandeiraCartao = ralmelio.entities.BandeiraCartao;
using Classe = ralmelio.data.Classe;

namespace ralmelio.apiposnativo.WebApi
{
    [RoutePrefix("BandeiraCartao")]
    [Authorize]
    public class BandeiraCartaoController : ApiController
    {
        /// <summary>
        /// Created with each controller instance and used by the batch read and the status route to
        /// reach the pending-change records.
        /// </summary>
        private readonly CoreSync<BandeiraCartao> _bizCoresSync;

        public BandeiraCartaoController()
        {
            _bizCoresSync = new CoreSync<BandeiraCartao>();
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigem sync)
        {
            try
            {
                var biz = new ralmelio.biz.BandeiraCartao { Credentials = User.GetCredentials() };
                // The batch size comes from RegistrosPacote and falls back to 100 when it is null,
                // so a request without it asks for up to 100 pending items.
                var list = await Task.Run(() => _bizCoresSync.GetItensToSync(Classe.Get("CardBrand"), sync.RegistrosPacote ?? 100));
                foreach (var item in list)
                {
                    ItemChange<BandeiraCartao> item1 = item;
                    // Each pending change arrives with only its ID, so its entity is fetched here
                    // one item at a time, each awaited before the next.
                    item.Entity = await Task.Run(() => biz.Get(item1.EntityID));
                }
                return Request.CreateResponse(HttpStatusCode.OK, list.ToSync());
            }
            catch (Exception ex)
            {
                // Any error during the batch read returns 500 with only the exception message and
                // no partial list.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);

            }
        }

        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<BandeiraCartao> item)
        {
            try
            {
                var biz = new ralmelio.biz.BandeiraCartao { Credentials = User.GetCredentials() };
                // The entity returned by Save replaces the posted one, so the response carries
                // what the business layer stored, stamped with the CardBrand class ID.
                var at = await Task.Run(() => biz.Save(item.Entity));
                item.Entity = at;
                item.ClassID = Classe.Get("CardBrand");
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                // Business-rule violations are reported as Error inside a 200 response.
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Other exceptions count as Error when the message mentions FOREIGN KEY, and as
                // Failure otherwise.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.Error : StatusProcess.Failure;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }

        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<BandeiraCartao> item)
        {
            try
            {
                // Only the sync record for this ID, class and ChangeKind is touched here; the
                // entity is neither loaded nor changed.
                await Task.Run(() => _bizCoresSync.SetSincronize(item.EntityID, Classe.Get("CardBrand"), item.ChangeKind));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Unlike the save route, no message check is made here, so every non-business
                // exception becomes Failure.
                item.StatusProcess = StatusProcess.Failure;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<BandeiraCartao> item)
        {
            try
            {
                var biz = new ralmelio.biz.BandeiraCartao { Credentials = User.GetCredentials() };
                // Deletion uses only EntityID; the posted entity body is not read.
                await Task.Run(() => biz.Delete(item.EntityID));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A message mentioning REFERENCE is classed as Error instead of Failure.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.Error : StatusProcess.Failure;

                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
