/*
 * Exposes purchase orders to a sync client over HTTP POST. GetTakeAsync pulls a batch of pending
 * changes from the sync queue and loads each order. SaveAsync swaps client SKU codes for local SKU
 * entities and persists the order, SaveStatusAsync marks a queue entry as synchronized, and
 * DeleteAsync removes an order. Every action runs its blocking business call through Task.Run with
 * the caller's credentials. Apart from GetTakeAsync, failures come back as HTTP 200 with
 * StatusProcess, ErrorMessage and StackTrace written into the ItemChange, so the client reads the
 * outcome from the body.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using ralmelio.apiposnativo.Models.Security;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.entities;
using PedidoCompra = ralmelio.entities.PedidoCompra;

namespace ralmelio.apiposnativo.WebApi
{
    [RoutePrefix("PedidoCompra")]
    [Authorize]
    public class PedidoCompraController : ApiController
    {
        /// <summary>
        /// Sync-queue access for the "PurchaseOrder" class, shared by GetTakeAsync and
        /// SaveStatusAsync; saving and deleting go through the business object instead.
        /// </summary>
        private readonly CoreSync<PedidoCompra> _bizCoresSync;
        
        public PedidoCompraController()
        {
            _bizCoresSync = new CoreSync<PedidoCompra>();
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigem sync)
        {
            try
            {
                var biz = new ralmelio.biz.PedidoCompra();
                biz.Credentials = User.GetCredentials();

                // When the client sends no RegistrosPacote, the batch size defaults to 100 queued
                // entries.
                var list = await Task.Run(() => _bizCoresSync.GetItensToSync(Classe.Get("PurchaseOrder"), sync.RegistrosPacote ?? 100));

                foreach (var item in list)
                {
                    // Entities are loaded one at a time, each awaited before the next, so a batch
                    // of 100 makes 100 sequential Get calls.
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));
                }

                return Request.CreateResponse(HttpStatusCode.OK, list.ToSync());
            }
            catch (Exception ex)
            {
                // Unlike the other actions, a failure here returns HTTP 500 with only the message,
                // because there is no single ItemChange to annotate.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<PedidoCompra> item)
        {
            try
            {
                var biz = new ralmelio.biz.PedidoCompra();
                biz.Credentials = User.GetCredentials();

                // Positions arrive from the client carrying only codes; each one's SKU is replaced
                // by the local SKU entity before the save, so every position must resolve or the
                // whole order is rejected.
                foreach (var pedido in item.Entity.Itens)
                {
                    foreach (var pedidoposicao in pedido.Posicoes)
                    {
                        var bizProduto = new ralmelio.biz.Produto();
                        bizProduto.Credentials = User.GetCredentials();

                        // Codes are trimmed so padded values such as "ABC  " still match the
                        // stored ones.
                        var skus = bizProduto.GetAllSKU(pedido.Produto.Codigo.Trim(), pedido.Variante.Codigo.Trim(), pedidoposicao.SKU.Posicao.Codigo.Trim());

                        if (!skus.Any())
                            throw new BusinessException("Sku nao encontrado!");

                        // When several SKUs match the three codes, the first one returned is kept.
                        pedidoposicao.SKU = skus.FirstOrDefault();
                    }
                }

                var pedidocompra = await Task.Run(() => biz.Save(item.Entity));

                item.Entity = pedidocompra;

                // ClassID is set after the save so the returned item identifies its queue class.
                item.ClassID = Classe.Get("PurchaseOrder");

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException business)
            {
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = business.Message;
                item.StackTrace = business.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A message containing "FOREIGN KEY" is reported as Error rather than Exception,
                // letting the client tell related-record problems from other failures; the HTTP
                // status stays 200 either way.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.Error : StatusProcess.Exception;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<PedidoCompra> item)
        {
            try
            {
                // Marks the queue entry for this entity and change kind as synchronized, so it is
                // not handed out again by GetTakeAsync.
                await Task.Run(() => _bizCoresSync.SetSincronize(item.EntityID, Classe.Get("PurchaseOrder"), item.ChangeKind));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException business)
            {
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = business.Message;
                item.StackTrace = business.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                item.StatusProcess = StatusProcess.Exception;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<PedidoCompra> item)
        {
            try
            {
                var biz = new ralmelio.biz.PedidoCompra();
                biz.Credentials = User.GetCredentials();

                await Task.Run(() => biz.Delete(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException business)
            {
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = business.Message;
                item.StackTrace = business.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Messages containing "REFERENCE" are reported as Error; every other non-business
                // failure is reported as Exception.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.Error : StatusProcess.Exception;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
