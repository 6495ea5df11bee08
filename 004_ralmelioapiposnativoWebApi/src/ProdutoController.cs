/*
 * Synchronizes products with a client through authorized POST routes. Pending product changes are
 * read in batches from the CoreSync queue and filled with the full product. Incoming items are
 * saved through the integration save, sync state is written back to the queue, and deletes go by
 * ID. The queue helper is built in the constructor at the end of the class and shared by
 * GetTakeAsync and SaveStatusAsync. Save, status and delete return HTTP 200 with error details on
 * the item, while GetTakeAsync answers 500 with the message.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using ralmelio.apiposnativo.Models.Security;
using Biz = ralmelio.biz;
using ralmelio.data;
using ralmelio.entities;
using Produto = ralmelio.entities.Produto;

namespace ralmelio.apiposnativo.WebApi
{
    /// <summary>
    ///     Sincrinização de Produtos
    /// </summary>
    [RoutePrefix("Produto")]
    [Authorize]
    public class ProdutoController : ApiController
    {
        /// <summary>
        /// Queue helper for the "Product" class; it is assigned in the constructor at the end of
        /// the class.
        /// </summary>
        private readonly Biz.CoreSync<Produto> _bizCoresSync;

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigem sync)
        {
            try
            {
                var biz = new Biz.Produto { Credentials = User.GetCredentials() };
                // When the client sends no RegistrosPacote, up to 100 pending items are taken.
                var resultLocal = await Task.Run(() => _bizCoresSync.GetItensToSync(Classe.Get("Product"), sync.RegistrosPacote ?? 100));

                // Each queued entry is loaded by ID through biz.Get, with one call per item.
                foreach (var item in resultLocal)
                    item.Entity = await Task.Run(() => { return biz.Get(item.EntityID); });

                return Request.CreateResponse(HttpStatusCode.OK, resultLocal.ToSync());
            }
            catch (Exception e)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, e.Message);
            }


        }

        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<Produto> item)
        {
            try
            {

                // A null item or entity is treated as an oversized payload the API could not
                // process. It is raised as a BusinessException so that the business catch below
                // handles it.
                if (item == null || item.Entity == null)
                    throw new BusinessException("Atenção, ocorreu  um erro  ao tentar salvar o produto, " +
                        "uma das entidades que compõem o produto está com um número muito grande" +
                        " de itens e api não conseguiu processar esse volume de dados. ");

                var biz = new Biz.Produto { Credentials = User.GetCredentials() };
                // The object returned by SaveIntegracao replaces the sent entity, so the client
                // receives the saved state.
                var obj = await Task.Run(() => biz.SaveIntegracao(item.Entity));
                item.Entity = obj;
                item.ClassID = Classe.Get("Product");
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException e)
            {
                // A null item leaves nothing to annotate, so a 400 with the message is returned
                // instead.
                if (item == null)
                    return Request.CreateResponse(HttpStatusCode.BadRequest, e.Message);
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception e)
            {
                // The item is non-null here, because a null item always ends in the
                // BusinessException branch. "FOREIGN KEY" messages are classed as Error; all
                // others are InternalError.
                item.StatusProcess = e.Message.Contains("FOREIGN KEY") ? StatusProcess.Error : StatusProcess.InternalError;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }




        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<Produto> item)
        {
            try
            {
                // Records the sync state of this entity and change kind in the queue that
                // GetTakeAsync reads.
                await Task.Run(() => { _bizCoresSync.SetSincronize(item.EntityID, Classe.Get("Product"), item.ChangeKind); });
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException e)
            {
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception e)
            {
                // Any non-business failure while recording status is classed as InternalError,
                // with no check on the message.
                item.StatusProcess = StatusProcess.InternalError;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<Produto> item)
        {
            try
            {
                var biz = new Biz.Produto { Credentials = User.GetCredentials() };
                await Task.Run(() => biz.Delete(item.EntityID));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException e)
            {
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception e)
            {
                // Messages containing "REFERENCE" are classed as Error; everything else is
                // InternalError.
                item.StatusProcess = e.Message.Contains("REFERENCE") ? StatusProcess.Error : StatusProcess.InternalError;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        /// <summary>
        /// Creates the queue helper held in the shared field for the "Product" routes.
        /// </summary>
        public ProdutoController()
        {
            _bizCoresSync = new Biz.CoreSync<Produto>();
        }
    }
}
