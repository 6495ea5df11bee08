/*
 * Serves the sync endpoints for purchase orders, and the [Authorize] attribute requires an
 * authenticated user for all of them. GetTakeAsync asks the shared CoreSync helper which
 * purchase-order records are pending for an origin and destination, then loads each full entity.
 * SaveAsync checks each order line's product and variant codes and resolves the product before
 * saving. SaveStatusAsync records a sync outcome through the same helper, and DeleteAsync removes
 * an order by ID. Every action except GetTakeAsync answers HTTP 200 even on failure and reports
 * the outcome in the returned item's StatusProcess, ErrorMessage and StackTrace, so callers must
 * read those fields rather than the status code.
 */
using ralmelio.data;
using ralmelio.entities;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http;
using System.Net.Http;
using ralmelio.api.Models.Security;
using PedidoCompra = ralmelio.entities.PedidoCompra;
using Produto = ralmelio.entities.Produto;

namespace ralmelio.api.WebApi
{
    [RoutePrefix("PedidoCompra")]
    [Authorize]
    public class PedidoCompraController : ApiController
    {
        /// <summary>
        /// This helper is used by GetTakeAsync and SaveStatusAsync, and the constructor builds it
        /// without user credentials, unlike the per-call business objects.
        /// </summary>
        private readonly biz.CoreSync<PedidoCompra> _bizCoresSync;
        public PedidoCompraController()
        {
            _bizCoresSync = new biz.CoreSync<PedidoCompra>();
        }
        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<System.Net.Http.HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync)
        {
            // Unlike the other actions, any failure here returns HTTP 500 with only the exception
            // message as the body.
            try
            {
                var biz = new biz.PedidoCompra { Credentials = User.GetCredentials() };
                // The pending list is read first, and then each entity is loaded one at a time by
                // its EntityID, so n pending items cost 1 + n lookups.
                var itensToSync = await Task.Run(() => _bizCoresSync.GetItensToSync(sync, Classe.Get("PurchaseOrder")));
                foreach (var item in itensToSync)
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));

                return Request.CreateResponse(System.Net.HttpStatusCode.OK,
                    itensToSync.ToSync());
            }
            catch (Exception ex) { return Request.CreateResponse(System.Net.HttpStatusCode.InternalServerError, ex.Message); }
        }

        [LogRequestAndResponseHandler]
        [Route("SaveAsync")]
        [HttpPost]
        public async Task<System.Net.Http.HttpResponseMessage> SaveAsync(ItemChange<PedidoCompra> item)
        {
            try
            {
                var biz = new biz.PedidoCompra { Credentials = User.GetCredentials() };
                var bizProduto = new biz.Produto { Credentials = User.GetCredentials() };
                // The first line that fails any check throws and aborts the whole request before
                // biz.Save runs, so a partly invalid order stores nothing.
                foreach (var itemPedido in item.Entity.Itens)
                {
                    if (string.IsNullOrEmpty(itemPedido.Produto?.Codigo))
                        throw new BusinessException(string.Format(
                            "O item de codigo {0}, esta sem o codigo do  produto .", itemPedido.ID));

                    if (string.IsNullOrEmpty(itemPedido.Variante?.Codigo))
                        throw new BusinessException(string.Format(
                           "O item de codigo {0}, esta sem o codigo da variante .", itemPedido.ID));

                    var codigoProduto = itemPedido.Produto.Codigo;
                    // The sent product is replaced by the first stored product found for its code,
                    // so the saved line points at that record; for example, if code ABC has no
                    // match, Produto becomes null.
                    itemPedido.Produto = bizProduto.GetAll(null, new Produto
                    {
                        Codigo = codigoProduto
                    }).FirstOrDefault();

                    // A product that is not found is reported as a business error saying the order
                    // is waiting for that product, which tells the caller to retry once the
                    // product has been synced.
                    if (itemPedido.Produto == null)
                        throw new BusinessException(string.Format(
                            "Aguardando o produto de codigo {0} para continuar processo de sincronização ",
                            codigoProduto));

                    if (itemPedido.Variante == null)
                        throw new BusinessException(string.Format(
                            "Aguardando variante do produto e codigo {0} para continuar processo de sincronização",
                            itemPedido.Produto.Codigo));

                  }

                // This is reached only when every line has resolved, and the saved entity and the
                // PurchaseOrder class ID are then written back into the item returned to the
                // caller.
                var entity = await Task.Run(() => biz.Save(item.Entity));
                item.Entity = entity;
                item.ClassID = Classe.Get("PurchaseOrder");


                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.BusinessError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);

            }
            catch (Exception ex)
            {
                // An exception whose message contains FOREIGN KEY is classed as a business error
                // and any other as an internal error; either way the response stays HTTP 200.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.BusinessError : StatusProcess.InternalError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<System.Net.Http.HttpResponseMessage> SaveStatusAsync(ItemChange<PedidoCompra> item)
        {
            try
            {
                // Records the item's sync state through the shared helper and returns the item on
                // success.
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
            catch (Exception ex)
            {
                item.StatusProcess = StatusProcess.InternalError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
        }

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<System.Net.Http.HttpResponseMessage> DeleteAsync(ItemChange<PedidoCompra> item)
        {
            try
            {
                var biz = new biz.PedidoCompra { Credentials = User.GetCredentials() };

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
            catch (Exception ex)
            {
                // Delete failures test the message for REFERENCE rather than FOREIGN KEY, so such
                // messages count as business errors and all others as internal errors.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.BusinessError : StatusProcess.InternalError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
        }
    }
}
