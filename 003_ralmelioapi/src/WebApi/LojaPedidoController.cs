/*
 * Exposes authorized POST endpoints under the PedidoVarejo route that let a sync client pull,
 * save, mark and delete retail orders. GetTakeAsync asks the controller's CoreSync instance for
 * pending RetailOrder changes and attaches each loaded order to them. SaveAsync turns client codes
 * into core IDs, fills derived fields and saves by external key. SaveStatusAsync hands a change
 * back to CoreSync, and DeleteAsync removes an order by EntityID. Save, status and delete answer
 * 200 even on failure and report the outcome inside the returned ItemChange, while GetTakeAsync
 * answers 500 with the exception message.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using ralmelio.api.Models.Security;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.data.infra;
using ralmelio.entities;
using PedidoVarejo = ralmelio.entities.PedidoVarejo;

namespace ralmelio.api.WebApi
{
    /// <summary>
    /// LojaPedidoController class 
    /// </summary>
    [RoutePrefix("PedidoVarejo")]
    [Authorize]
    public class LojaPedidoController : ApiController
    {
        /// <summary>
        /// Created in the constructor and shared by GetTakeAsync, which lists pending changes, and
        /// SaveStatusAsync, which records their sync state.
        /// </summary>
        private readonly CoreSync<PedidoVarejo> _bizCoresSync;

        /// <summary>
        /// Get by route GetTakeAsync [action]
        /// </summary>
        /// <returns></returns>
        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync)
        {
            // A failure anywhere, including while loading a single order, drops the whole batch
            // and returns 500 with only the message.
            try
            {
                
                var biz = new ralmelio.biz.PedidoVarejo
                {
                    Credentials = User.GetCredentials()
                };

                // Task.Run moves the blocking call onto a thread-pool thread. The work itself is
                // still done synchronously there.
                var result =  await Task.Run(()=> _bizCoresSync.GetItensToSync(sync, Classe.Get("RetailOrder")));
                foreach (var item in result)
                {
                    var itemChange = item;
                    // Orders are loaded one at a time and awaited in sequence, so N pending
                    // changes cost N sequential Get calls.
                    PedidoVarejo entity = await Task.Run(() => biz.Get(item.EntityID));
                    itemChange.Entity = entity;

                }
                
                return Request.CreateResponse(HttpStatusCode.OK, result.ToSync());
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }

        }

        /// <summary>
        /// Get by route SaveAsync [action]
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        [LogRequestAndResponseHandler]
        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<PedidoVarejo> item)
        {
            try
            {
                // A new Guid replaces an empty ID before any error message quotes item.Entity.ID
                // and before the save. A client-supplied ID is kept.
                item.Entity.ID = item.Entity.ID == Guid.Empty? Guid.NewGuid() : item.Entity.ID; 

                var bizEndereco = new ralmelio.data.Endereco();

                var biz = new ralmelio.biz.PedidoVarejo
                {
                    Credentials = User.GetCredentials()
                };

                // Client codes are looked up by class name. The sale preset and price table are
                // looked up unconditionally, while the payment term and operator contact are
                // looked up only when their code is present.
                item.Entity.OperacaoVenda.ID = Utils.GetIdByCode(item.Entity.OperacaoVenda.Codigo, "SalePreset");

                if (!string.IsNullOrEmpty(item.Entity.CondicaoPagamento.Codigo))
                    item.Entity.CondicaoPagamento.ID = Utils.GetIdByCode(item.Entity.CondicaoPagamento.Codigo, "PaymentTerm");

                // The company ID must be resolved first, because the CashRegister lookup is scoped
                // to that business unit. The terminal ID is overwritten only when the lookup
                // yields a value.
                item.Entity.Filial.Empresa.ID = Utils.GetIdByCode(item.Entity.Filial.Empresa.Codigo, "BusinessPartner");
                var terimnalid = Utils.GetIdByCodeAndBusinessUnit(item.Entity.Terminal.Codigo, "CashRegister", item.Entity.Filial.Empresa.ID);
                if (terimnalid.ToHasValue())
                    item.Entity.Terminal.ID = terimnalid;
                
                if (!string.IsNullOrWhiteSpace(item.Entity.OperadorCaixa.Contato.Codigo))
                    item.Entity.OperadorCaixa.Contato.ID = Utils.GetIdByCode(item.Entity.OperadorCaixa.Contato.Codigo,"Contact");

                item.Entity.TabelaPreco.ID = Utils.GetIdByCode(item.Entity.TabelaPreco.Codigo, "PriceTable");

                // When the company resolves, its first address becomes the billing address. If it
                // has no address, the order fails as a BusinessException.
                if (item.Entity.Filial.Empresa.ID.ToNullIfEmpty().HasValue)
                {
                    item.Entity.EnderecoCobranca = bizEndereco.GetAll("", null, null, item.Entity.Filial.Empresa.ID).FirstOrDefault();

                    if (item.Entity.EnderecoCobranca == null)
                        throw new BusinessException(
                            string.Format("O pedido de compra consta com  endereço de cobrança de id {0}, e o endereço  não se encontra no  banco do core.", item.Entity.Filial.Empresa.ID));
                }
                
                // If no seller is sent and the cash operator converts to a Guid value, the
                // operator becomes the seller. With neither available, the save stops with a
                // BusinessException. A seller that is sent is kept as is.
                if (item.Entity.Vendedor == null && item.Entity.OperadorCaixa.ToGuidNullable().HasValue)
                {
                    item.Entity.Vendedor = item.Entity.OperadorCaixa;
                }
                else if (item.Entity.Vendedor == null)
                {
                    throw new BusinessException(string.Format("O pedido de compra de id {0} está sem vendedor!",item.Entity.ID));
                }

                // The seller's contact ID is always re-resolved from its code. An unresolved code
                // aborts the save, and the message names both the code and the order ID.
                item.Entity.Vendedor.Contato.ID = Utils.GetIdByCode(item.Entity.Vendedor.Contato.Codigo, "Contact");
                if (!item.Entity.Vendedor.Contato.ID.ToGuidNullable().HasValue)
                        throw new BusinessException(string.Format("O vendedor de codigo {0} não foi encontrado no banco para poder continuar a sincronização e pedido de compra de id {1} !",
                        item.Entity.Vendedor.Contato.Codigo, item.Entity.ID));
                
                // A card brand is resolved only for payments whose brand code is not blank.
                foreach (var itemPagamento in item.Entity.Pagamentos)
                    if (!string.IsNullOrWhiteSpace(itemPagamento.Cartao.BandeiraCartao.Codigo))
                        itemPagamento.Cartao.BandeiraCartao.ID = Utils.GetIdByCode(itemPagamento.Cartao.BandeiraCartao.Codigo,"CardBrand");


                // Each item's SKU is looked up by trimmed product, variant and position codes, and
                // the first match replaces the client's SKU object. One unmatched item aborts the
                // whole order.
                foreach (var itemPedido in item.Entity.Itens)
                {
                    var bizProduto = new ralmelio.biz.Produto
                    {
                        Credentials = User.GetCredentials()
                    };

                    var sku = bizProduto.GetAllSKU(itemPedido.SKU.Produto.Codigo.Trim(), itemPedido.SKU.Variante.Codigo.Trim(), itemPedido.SKU.Posicao.Codigo.Trim());

                    if (!sku.Any())
                        throw new BusinessException("Sku nao encontrado!");

                    itemPedido.SKU = sku.FirstOrDefault();
                    itemPedido.Vendedor.Contato.ID = Utils.GetIdByCode(itemPedido.Vendedor.Contato.Codigo, "Contact");
                }

                // A manager is created if missing and always takes the cash operator's contact. If
                // that contact is null, a plain Exception is thrown, so the catch below marks it
                // Error rather than Failure.
                if (item.Entity.Gerente == null) item.Entity.Gerente = new ralmelio.entities.Vendedor();
                item.Entity.Gerente.Contato = item.Entity.OperadorCaixa.Contato;

                if (item.Entity.Gerente.Contato == null)
                    throw new Exception("Obrigatório contato gerente!");

                // The saved entity's ID becomes EntityID and ClassID is set to RetailOrder, so the
                // echoed change points at the stored record.
                PedidoVarejo entity = await Task.Run(() => biz.SaveByExternalKey(item.Entity));
                item.Entity = entity;
                item.EntityID = entity.ID;
                item.ClassID = Classe.Get("RetailOrder");
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                // Business rule violations are reported as Failure in a 200 response, so the
                // client reads the outcome from the body.
                item.StatusProcess = StatusProcess.Failure;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Any other exception whose message contains "FOREIGN KEY" is classed as Failure,
                // and everything else as Error. For example, a foreign key violation from the
                // database comes back as Failure.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.Failure : StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace; 
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        /// <summary>
        /// Get by route SaveStatusAsync [action]
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<PedidoVarejo> item)
        {
            try
            {

                // On success the item is echoed back as received, after CoreSync has recorded it.
                await Task.Run(() => _bizCoresSync.SetSincronize(item));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Failure;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Unlike the save and delete actions, this one does not inspect the message, so
                // every non-business exception is Error.
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }

        }
        
        /// <summary>
        /// Get by route DeleteAsync [action]
        /// </summary>
        /// <returns></returns>
        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<PedidoVarejo> item)
        {
            try
            {
                var biz = new ralmelio.biz.PedidoVarejo
                              {
                                  Credentials = User.GetCredentials()
                              };

                // Only EntityID is used, and the Entity payload is ignored.
                await Task.Run(()=> biz.Delete(item.EntityID));
                
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Failure;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {

                // A message containing "REFERENCE" marks the change as Failure, and any other
                // message marks it as Error.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.Failure : StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        /// <summary>
        /// Each controller instance builds its own CoreSync, which both sync actions then use.
        /// </summary>
        public LojaPedidoController()
        {
            _bizCoresSync    = new CoreSync<PedidoVarejo>();
        }
    }
}
