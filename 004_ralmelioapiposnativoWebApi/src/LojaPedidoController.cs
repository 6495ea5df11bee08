/*
 * Exposes four authorized POST endpoints that sync retail orders with a client. GetTakeAsync
 * returns a batch of pending changes, each with its order loaded. SaveAsync turns the codes in an
 * incoming order into local IDs, then saves it by external key. SaveStatusAsync marks a change as
 * synchronized, and DeleteAsync removes an order. The save, status and delete endpoints always
 * answer HTTP 200 and report failures in the returned item's StatusProcess, while GetTakeAsync
 * answers 500 on failure.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using ralmelio.apiposnativo.Models.Security;
using ralmelio.biz;
using ralmelio.entities;
using System.Threading.Tasks;
using Classe = ralmelio.data.Classe;

namespace ralmelio.apiposnativo.WebApi
{
    /// <summary>
    /// Authorize rejects anonymous callers, so this.User, used for the business-layer credentials,
    /// is always an authenticated principal here.
    /// </summary>
    [RoutePrefix("PedidoVarejo")]
    [Authorize]
    public class LojaPedidoController : ApiController
    {
        /// <summary>
        /// Built in the constructor; GetTakeAsync reads pending changes through it and
        /// SaveStatusAsync marks them, both under the "RetailOrder" class key.
        /// </summary>
        readonly CoreSync<ralmelio.entities.PedidoVarejo> _bizCoresSync;

        public LojaPedidoController()
        {
            _bizCoresSync = new CoreSync<ralmelio.entities.PedidoVarejo>();
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigem sync)
        {
            // The batch size is the client's RegistrosPacote, or 100 when the client sends none.
            try
            {
                // Task Create new Biz object
                var biz = new ralmelio.biz.PedidoVarejo { Credentials = AppExtentions.GetCredentials(this.User) };

                // Task Get pending ItemChanges
                var changes = await Task.Run(() => { return _bizCoresSync.GetItensToSync(Classe.Get("RetailOrder"), sync.RegistrosPacote ?? 100); });

                // Each change carries only EntityID, so the full order is loaded one at a time
                // before the batch goes back; a batch of 100 means 100 separate Get calls.
                foreach (var item in changes)
                {
                    item.Entity = await Task.Run(() => { return biz.Get(item.EntityID); });
                }

                return Request.CreateResponse(HttpStatusCode.OK, changes.ToSync());
            }
            catch (Exception ex)
            {
                // Any failure, including one while loading a single entity, drops the whole batch
                // and returns only the exception message.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<ralmelio.entities.PedidoVarejo> item)
        {
            try
            {
                // A client-side order without an ID gets a fresh one; an existing ID is kept.
                item.Entity.ID = item.Entity.ID == Guid.Empty ? Guid.NewGuid() : item.Entity.ID;

                var enderecoDA = new ralmelio.data.Endereco();
                var biz = new ralmelio.biz.PedidoVarejo { Credentials = AppExtentions.GetCredentials(this.User) };

                // The client sends related records by code only, so each code is replaced with the
                // local ID before saving.
                item.Entity.OperacaoVenda.ID = ralmelio.data.infra.Utils.GetIdByCode(item.Entity.OperacaoVenda.Codigo, "SalePreset", Classe.Get("SalePreset"));
                item.Entity.CondicaoPagamento.ID = ralmelio.data.infra.Utils.GetIdByCode(item.Entity.CondicaoPagamento.Codigo, "PaymentTerm", Classe.Get("PaymentTerm"));
                item.Entity.Cliente.Contato.ID = ralmelio.data.infra.Utils.GetIdByCode(item.Entity.Cliente.Contato.Codigo, "Contact", Classe.Get("Contact"));
                item.Entity.Filial.Empresa.ID = ralmelio.data.infra.Utils.GetIdByCode(item.Entity.Filial.Empresa.Codigo, "BusinessPartner", Classe.Get("BusinessPartner"));

                // The terminal is looked up within the company, so this must run after the company
                // ID is set above. If no terminal is found, the ID sent by the client is left
                // unchanged.
                Guid? terminalId = ralmelio.data.infra.Utils.GetIdByCodeAndBusinessPartner(item.Entity.Terminal.Codigo, "CashRegister", item.Entity.Filial.Empresa.ID);
                if (terminalId.HasValue) 
                {
                    item.Entity.Terminal.ID = terminalId.Value;
                }
                
                // The operator contact is optional; a blank code skips the lookup and keeps the
                // sent ID.
                if(!string.IsNullOrWhiteSpace(item.Entity.OperadorCaixa.Contato.Codigo))
                {
                    item.Entity.OperadorCaixa.Contato.ID = ralmelio.data.infra.Utils.GetIdByCode(item.Entity.OperadorCaixa.Contato.Codigo, "Contact", Classe.Get("Contact"));
                }

                item.Entity.TabelaPreco.ID = ralmelio.data.infra.Utils.GetIdByCode(item.Entity.TabelaPreco.Codigo, "PriceTable", Classe.Get("PriceTable"));

                // The billing address is the first address of the company resolved above. When
                // none exists, the AggregateException is handled by the general catch, not the
                // business one.
                item.Entity.EnderecoCobranca = enderecoDA.GetAll(string.Empty, null, null, item.Entity.Filial.Empresa.ID).FirstOrDefault();

                if (item.Entity.EnderecoCobranca == null)
                    throw new AggregateException("Necessário endereço de cobrança.");

                foreach (var pagamento in item.Entity.Pagamentos)
                {
                    // Card brand is resolved only for payments that carry a brand code.
                    if (!string.IsNullOrWhiteSpace(pagamento.Cartao.BandeiraCartao.Codigo))
                    {
                        pagamento.Cartao.BandeiraCartao.ID = ralmelio.data.infra.Utils.GetIdByCode(pagamento.Cartao.BandeiraCartao.Codigo, "CardBrand", Classe.Get("CardBrand"));
                    }
                }

                foreach (var itemPedido in item.Entity.Itens)
                {
                    var bizProduto = new ralmelio.biz.Produto { Credentials = AppExtentions.GetCredentials(this.User) };
                    // Codes are trimmed before the lookup, and the first matching SKU replaces the
                    // client's SKU object entirely.
                    var skus = bizProduto.GetAllSKU(itemPedido.SKU.Produto.Codigo.Trim(), itemPedido.SKU.Variante.Codigo.Trim(), itemPedido.SKU.Posicao.Codigo.Trim());

                    if (!skus.Any())
                        throw new BusinessException("Sku nao encontrado!");

                    itemPedido.SKU = skus.FirstOrDefault();

                    itemPedido.Vendedor.Contato.ID = ralmelio.data.infra.Utils.GetIdByCode(itemPedido.Vendedor.Contato.Codigo, "Contact", Classe.Get("Contact"));
                }

                // The manager slot is created if absent and always takes the cash operator's
                // contact, so a missing operator contact fails the save.
                if (item.Entity.Gerente == null)
                    item.Entity.Gerente = new ralmelio.entities.Vendedor();

                item.Entity.Gerente.Contato = item.Entity.OperadorCaixa.Contato;

                if (item.Entity.Gerente.Contato == null)
                    throw new Exception("Obrigatório contato gerente!");

                // Save entity
                var entity = await Task.Run(() => { return biz.SaveByExternalKey(item.Entity); });

                // The saved entity replaces the incoming one, so the client gets back the server
                // ID and state.
                item.Entity = entity;
                item.EntityID = entity.ID;
                item.ClassID = Classe.Get("RetailOrder");
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException de)
            {
                // Business rule failures come back as Warning with HTTP 200, so the client reads
                // the outcome from the item, not the status code.
                item.StatusProcess = StatusProcess.Warning;
                item.ErrorMessage = de.Message;
                item.StackTrace = de.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A message mentioning "FOREIGN KEY" counts as a Warning. For example, an order
                // whose related record is missing is reported as Warning, and any other failure as
                // Error.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ?
                        StatusProcess.Warning : StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<ralmelio.entities.PedidoVarejo> item)
        {
            try
            {
                // Marks EntityID under "RetailOrder" as synchronized for the change kind the
                // client sent back.
                await Task.Run(() => { _bizCoresSync.SetSincronize(item.EntityID, Classe.Get("RetailOrder"), item.ChangeKind); });
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException de)
            {
                item.StatusProcess = StatusProcess.Warning;
                item.ErrorMessage = de.Message;
                item.StackTrace = de.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Unlike the save and delete endpoints, every non-business failure here is an
                // Error.
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
        
        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<ralmelio.entities.PedidoVarejo> item)
        {
            try
            {
                // Task Create new Biz object and Delete
                var biz = new ralmelio.biz.PedidoVarejo { Credentials = AppExtentions.GetCredentials(this.User) };
                // Deletes by EntityID only; the entity body in the item is not used.
                await Task.Run(() => { biz.Delete(item.EntityID); });

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException de)
            {
                item.StatusProcess = StatusProcess.Warning;
                item.ErrorMessage = de.Message;
                item.StackTrace = de.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A message mentioning "REFERENCE", such as an order still referenced elsewhere,
                // is reported as Warning; anything else is Error.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ?
                        StatusProcess.Warning : StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
