/*
 * Synchronizes product prices with a client through authorized POST routes. GetTakeAsync reads a
 * batch of pending price changes from the CoreSync queue and fills each one with the current
 * price. SaveAsync turns client codes into local IDs, reuses the ID of any existing price with the
 * same table, product and variant, and then saves. SaveStatusAsync writes the item's sync state
 * back to the same queue. Save and delete report failures inside the returned item with HTTP 200,
 * while GetTakeAsync and SaveStatusAsync answer 500 with only the message.
 */
using ralmelio.apiposnativo.Models.Security;
using Biz = ralmelio.biz;
using ralmelio.data;
using ralmelio.data.infra;
using ralmelio.entities;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using PrecoProduto = ralmelio.entities.PrecoProduto;
using Produto = ralmelio.entities.Produto;
using TabelaPreco = ralmelio.entities.TabelaPreco;
using Variante = ralmelio.entities.Variante;

namespace ralmelio.apiposnativo.WebApi
{
    [RoutePrefix("PrecoProduto")]
    [Authorize]
    public class PrecoProdutoController : ApiController
    {
        /// <summary>
        /// Queue helper for the "ProductPrice" class; it is read by GetTakeAsync and updated by
        /// SaveStatusAsync.
        /// </summary>
        private readonly Biz.CoreSync<PrecoProduto> _bizCoresSync;
        public PrecoProdutoController()
        {
            _bizCoresSync = new Biz.CoreSync<PrecoProduto>();
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigem sync)
        {
            try
            {

                var biz = new Biz.TabelaPreco { Credentials = User.GetCredentials() };
                // The client chooses the batch size; when RegistrosPacote is null, up to 100
                // pending items are taken.
                var resultLocal = await Task.Run(() => _bizCoresSync.GetItensToSync(Classe.Get("ProductPrice"), sync.RegistrosPacote ?? 100));


                // Queued items carry only EntityID, so each price is loaded separately through the
                // price-table business object: N items mean N lookups.
                foreach (var item in resultLocal)
                    item.Entity = await Task.Run(() => { return biz.GetPrecoProduto(item.EntityID); });

                return Request.CreateResponse(HttpStatusCode.OK, resultLocal.ToSync());
            }
            catch (Exception e)
            {
                // Unlike SaveAsync, a failure here returns status 500 with just the message, not
                // per-item error data.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, e.Message);
            }
        }

        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<PrecoProduto> item)
        {
            try
            {
                var biz = new Biz.PrecoProduto { Credentials = User.GetCredentials() };
                using (var bizTabelaPreco = new Biz.TabelaPreco { Credentials = User.GetCredentials() })
                {

                    // Produto.Codigo is read directly, so Entity and Produto must be present.
                    // Codes overwrite the incoming IDs only when they are non-empty.
                    if (!string.IsNullOrEmpty(item.Entity.Produto.Codigo))
                        item.Entity.Produto.ID = Utils.GetIdByCode(item.Entity.Produto.Codigo, "Product", Classe.Get("Product"));
                    if (!string.IsNullOrEmpty(item.Entity?.TabelaPreco?.Codigo))
                        item.Entity.TabelaPreco.ID = Utils.GetIdByCode(item.Entity.TabelaPreco.Codigo, "PriceTable", Classe.Get("PriceTable"));
                    // The variant lookup passes no class argument, unlike the product and
                    // price-table lookups.
                    if (!string.IsNullOrWhiteSpace(item.Entity?.Variante?.Codigo))
                        item.Entity.Variante.ID = Utils.GetIdByCode(item.Entity.Variante.Codigo, "ProductVariant");

                    // The filter matches on price table, product and variant, with a missing
                    // variant kept as null. For example, table 3 and product 10 with an existing
                    // price 55 gives item.Entity.ID = 55, so Save works on that record and does
                    // not add a second one.
                    var filtro = new PrecoProduto
                    {
                        TabelaPreco = new TabelaPreco { ID = item.Entity.TabelaPreco.ID },
                        Produto = new Produto { ID = item.Entity.Produto.ID },
                        Variante = item.Entity.Variante == null ? null : new Variante { ID = item.Entity.Variante.ID }
                    };
                    // Only the first match is used; when nothing matches, the entity keeps the ID
                    // it arrived with.
                    var precoLocal = bizTabelaPreco.GetAllPrecoProduto(filtro)?.FirstOrDefault();
                    if (precoLocal != null)
                        item.Entity.ID = precoLocal.ID;

                    var obj = await Task.Run(() => biz.Save(item.Entity));
                    item.Entity = obj;
                    // Tags the returned item with the ProductPrice class.
                    item.ClassID = Classe.Get("ProductPrice");
                    return Request.CreateResponse(HttpStatusCode.OK, item);
                }
            }
            catch (BusinessException e)
            {
                // Business errors come back with HTTP 200 and the item marked Error, so the client
                // can record the failure per item.
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception e)
            {
                // Messages containing "FOREIGN KEY" are classed as Error; all other failures are
                // InternalError.
                item.StatusProcess = e.Message.Contains("FOREIGN KEY") ? StatusProcess.Error : StatusProcess.InternalError;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<PrecoProduto> item)
        {
            try
            {
                // Records the sync state of this entity and change kind in the queue that
                // GetTakeAsync reads.
                await Task.Run(() => { _bizCoresSync.SetSincronize(item.EntityID, Classe.Get("ProductPrice"), item.ChangeKind); });
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception e)
            {
                // The status is set on the item, but the response carries only the message with
                // 500.
                item.StatusProcess = StatusProcess.Error;
                return Request.CreateResponse(HttpStatusCode.InternalServerError, e.Message);
            }
        }

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<PrecoProduto> item)
        {
            try
            {
                var biz = new Biz.PrecoProduto { Credentials = User.GetCredentials() };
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
                // Messages containing "REFERENCE" are classed as Error; anything else is
                // InternalError.
                item.StatusProcess = e.Message.Contains("REFERENCE") ? StatusProcess.Error : StatusProcess.InternalError;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
