/*
 * Serves the same set of sync endpoints for the class registered as SaleInvoice, and all of them
 * require an authenticated user. The shared CoreSync helper lists pending items for GetTakeAsync
 * and records outcomes for SaveStatusAsync. SaveAsync is the involved path: it resolves each
 * position's SKU from product, variant and position codes, and swaps the codes of the movement
 * type, recipient, issuer company and price table for stored IDs. It then saves the invoice,
 * re-resolves the SKUs of the attached Romaneio by ID and saves the Romaneio on its own. Apart
 * from GetTakeAsync, every outcome returns HTTP 200 with the status fields set on the returned
 * item.
 */
using ralmelio.data;
using ralmelio.data.infra;
using ralmelio.entities;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http;
using System.Net.Http;
using ralmelio.api.Models.Security;
using Saida = ralmelio.entities.Saida;

namespace ralmelio.api.WebApi
{
    [RoutePrefix("Saida")]
    [Authorize]
    public class SaidaController : ApiController
    {
        /// <summary>
        /// This helper is used by GetTakeAsync and SaveStatusAsync, and the constructor builds it
        /// without user credentials.
        /// </summary>
        private readonly biz.CoreSync<Saida> _bizCoresSync;
        public SaidaController()
        {
            _bizCoresSync = new biz.CoreSync<Saida>();
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<System.Net.Http.HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync)
        {
            // Any failure here returns HTTP 500 with the message text, not the item-with-status
            // shape that the other actions return.
            try
            {
                var biz = new biz.Saida { Credentials = User.GetCredentials() };
                var itensToSync =  await Task.Run(() => _bizCoresSync.GetItensToSync(sync, Classe.Get("SaleInvoice")));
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
        public async Task<System.Net.Http.HttpResponseMessage> SaveAsync(ItemChange<Saida> item)
        {
            try
            {
                var biz = new biz.Saida { Credentials = User.GetCredentials() };
                var bizRomaneio = new biz.Romaneio { Credentials = User.GetCredentials() };
                // The Romaneio reference is taken from the incoming entity before saving, so it
                // can be saved on its own afterwards whatever biz.Save returns.
                var romaneio = item.Entity.Romaneio;
                foreach (var itemPedido  in  item.Entity.Itens)
                {
                    foreach (var itemposicao in itemPedido.Posicoes)
                    {
                        var bizProduto = new biz.Produto { Credentials = User.GetCredentials() };
                        // Codes are trimmed before the lookup, so 'P01 ' is searched as 'P01'. A
                        // null product, variant, SKU or position here throws a
                        // NullReferenceException, which the generic catch classes as an internal
                        // error.
                        var sku = bizProduto.GetAllSKU(itemPedido.Produto.Codigo.Trim(), itemPedido.Variante.Codigo.Trim(), itemposicao.SKU.Posicao.Codigo.Trim());
                        // Any position without a matching SKU aborts the request as a business
                        // error before anything is saved.
                        if (!sku.Any())
                            throw new BusinessException(string.Format(
                          "Não foi possível encontrar o SKU para o produto '{0}', variante'{1}' e posição '{2}'.",
                            itemPedido.Produto.Codigo, itemPedido.Variante.Codigo, itemposicao.SKU.Posicao.Codigo));

                        // When several SKUs match, the first one returned is used.
                        itemposicao.SKU = sku.FirstOrDefault();
                    }
                }

                var  bizsku = new biz.Produto();
                // Each reference is reduced to the ID found for its code under the named class;
                // these lookups run only after every SKU check has passed.
                item.Entity.TipoEntradaSaida.ID = Utils.GetIdByCode(item.Entity.TipoEntradaSaida.Codigo, "MovementType");
                item.Entity.Destinatario.ID = Utils.GetIdByCode(item.Entity.Destinatario.Codigo, "BusinessPartner");
                item.Entity.Emitente.Empresa.ID = Utils.GetIdByCode(item.Entity.Emitente.Empresa.Codigo, "BusinessPartner");
                item.Entity.TabelaPreco.ID = Utils.GetIdByCode(item.Entity.TabelaPreco.Codigo, "PriceTable");

                // The invoice is saved before the Romaneio, so if the Romaneio step later throws,
                // the invoice has already been saved but the response still reports an error
                // status.
                var entity = await Task.Run(() => biz.Save(item.Entity));
                // Only the Romaneio's item list is null-checked. Its SKUs are resolved by product,
                // variant and position IDs, and each position takes the first match or null.
                if (romaneio.Itens != null)
                {
                    foreach (var itemromaneio in romaneio.Itens)
                    {
                        foreach (var posicao in itemromaneio.Posicoes)
                        {
                            posicao.SKU =
                                bizsku.GetAllSKU(itemromaneio.Produto.ID, itemromaneio.Variante.ID, posicao.SKU.Posicao.ID)
                                    .FirstOrDefault();
                        }
                    }
                }

                // The Romaneio is saved whether or not it had any items.
                bizRomaneio.Save(romaneio);
                item.Entity = entity;
                item.ClassID = Classe.Get("SaleInvoice");
              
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
                // FOREIGN KEY in the message marks a business error; any other exception,
                // including a null field met during the lookups above, marks an internal error.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.BusinessError : StatusProcess.InternalError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<System.Net.Http.HttpResponseMessage> SaveStatusAsync(ItemChange<Saida> item)
        {
            try
            {
                // Records the sync outcome through the shared helper, and any failure comes back
                // as the item with its status set.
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
        public async Task<System.Net.Http.HttpResponseMessage> DeleteAsync(ItemChange<Saida> item)
        {
            try
            {
                var biz = new biz.Saida { Credentials = User.GetCredentials() };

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
                // As with purchase orders, a message containing REFERENCE is classed as a business
                // error and anything else as an internal error.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.BusinessError : StatusProcess.InternalError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(System.Net.HttpStatusCode.OK, item);
            }
        }
    }
}
