/*
 * Serves retail sale sync endpoints that move sale records between an origin and a destination.
 * GetTakeAsync asks the shared CoreSync for pending change items of the "RetailTicket" class and
 * fills each one with the current sale loaded through the business layer. SaveAsync turns the
 * incoming codes into database IDs before it saves by external key. SaveStatusAsync and
 * DeleteAsync act on a single change item. SaveAsync, SaveStatusAsync and DeleteAsync answer HTTP
 * 200 even when they fail, with the outcome set in StatusProcess, ErrorMessage and StackTrace;
 * GetTakeAsync answers 500 with the exception message.
 */
using System;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.data.infra;
using ralmelio.entities;
using BusinessException = System.BusinessException;
using VendaVarejo = ralmelio.entities.VendaVarejo;
// ReSharper disable PossibleNullReferenceException
// ReSharper disable ArrangeThisQualifier
// ReSharper disable FieldCanBeMadeReadOnly.Local

namespace ralmelio.api.WebApi
{
    [RoutePrefix("VendaVarejo")]
    [Authorize]
    public class LojaVendaController : ApiController
    {
        /// <summary>
        /// Created in the constructor and used by GetTakeAsync to list pending items and by
        /// SaveStatusAsync to mark an item as synchronized.
        /// </summary>
        private readonly CoreSync<VendaVarejo> _bizCoresSync;

        public LojaVendaController()
        {
            _bizCoresSync = new CoreSync<VendaVarejo>();
        }

        /// <summary>
        /// Possibilita a recuperação de itens da venda em loja para um determinado serviço.
        /// </summary>
        /// <param name="sync">Parâmetros de configuração da origem e do destino para consulta dos novos itens.</param> 
        /// <returns name="IHttpActionResult">Retorna um array de vendas.</returns>
        /// <response code="200">Retorno dos dados das vendas incluídas ou alteradas para o destino.</response>
        /// <response code="404">Não encontrado.</response>
        /// <response code="500">Erro inesperado.</response>
        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                var biz = new ralmelio.biz.VendaVarejo { Credentials = User.GetCredentials() };
                var items = await Task.Run(() => this._bizCoresSync.GetItensToSync(sync, Classe.Get("RetailTicket")));

                // Each entity is loaded and awaited one after another, replacing item.Entity with
                // the stored sale found by EntityID.
                foreach (var item in items)
                {
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));
                }
                return Request.CreateResponse(HttpStatusCode.OK, items.ToSync());
            }
            catch (Exception ex)
            {
                // If any single load fails, the whole batch is dropped and only the exception
                // message is returned.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        /// <summary>
        /// Possibilita a atualização de um item do tipo venda em loja.
        /// </summary>
        /// <param name="item">Entidade venda em loja.</param> 
        /// <returns name="IHttpActionResult">Retorna venda alterada.</returns>
        /// <response code="200">Retorno dos dados gravados na venda.</response>
        /// <response code="404">Não encontrado.</response>
        /// <response code="500">Erro inesperado.</response>
        [ralmelio.api.Models.Security.LogRequestAndResponseHandler]
        [Route("SaveAsync")]
        [HttpPost]

        public async Task<HttpResponseMessage> SaveAsync(ItemChange<VendaVarejo> item)
        {
            try
            {
                var biz = new ralmelio.biz.VendaVarejo {Credentials = User.GetCredentials()};

                // A missing ID (Guid.Empty) gets a new Guid, so the sale has an identity before it
                // is saved; any given ID is kept.
                item.Entity.ID = (item.Entity.ID == Guid.Empty) ? Guid.NewGuid() : item.Entity.ID;

                #region Carrega a chave primária por Código 
                // Each reference arrives with its Codigo and gets its ID from a lookup by code and
                // lookup key. OperacaoVenda, CondicaoPagamento, Filial.Empresa, TabelaPreco and
                // Terminal are read without null checks, so the payload must include them.
                item.Entity.OperacaoVenda.ID = Utils.GetIdByCode(item.Entity.OperacaoVenda.Codigo, "SalePreset");
                item.Entity.CondicaoPagamento.ID = Utils.GetIdByCode(item.Entity.CondicaoPagamento.Codigo, "PaymentTerm");
                // The client contact is optional: the null-conditional chain plus ToHasValue skips
                // the lookup when there is no client, contact or code.
                if ((item.Entity.Cliente?.Contato?.Codigo).ToHasValue()) item.Entity.Cliente.Contato.ID = Utils.GetIdByCode(item.Entity.Cliente.Contato.Codigo, "Contact");
                item.Entity.Filial.Empresa.ID = Utils.GetIdByCode(item.Entity.Filial.Empresa.Codigo, "BusinessPartner");
                // A blank cashier contact code skips the lookup, but OperadorCaixa.Contato itself
                // must be present.
                if (!string.IsNullOrWhiteSpace(item.Entity.OperadorCaixa.Contato.Codigo)) item.Entity.OperadorCaixa.Contato.ID = Utils.GetIdByCode(item.Entity.OperadorCaixa.Contato.Codigo, "Contact");
                item.Entity.TabelaPreco.ID = Utils.GetIdByCode(item.Entity.TabelaPreco.Codigo, "PriceTable");
                // The terminal is looked up within the company, so the company ID from the line
                // above must be resolved first.
                item.Entity.Terminal.ID = Utils.GetIdByCodeAndBusinessUnit(item.Entity.Terminal.Codigo, "CashRegister", item.Entity.Filial.Empresa.ID);

                // The card brand is resolved per payment only when its code is not blank; every
                // payment must carry a Cartao.
                foreach (var payment in item.Entity.Pagamentos)
                {
                    if (!String.IsNullOrWhiteSpace(payment.Cartao.BandeiraCartao.Codigo)) payment.Cartao.BandeiraCartao.ID = Utils.GetIdByCode(payment.Cartao.BandeiraCartao.Codigo, "CardBrand");
                }

                // When no seller is sent but the cashier converts to a Guid, the cashier is used
                // as the sale's seller.
                if (item.Entity.Vendedor == null && item.Entity.OperadorCaixa.ToGuidNullable().HasValue)
                {
                    item.Entity.Vendedor = item.Entity.OperadorCaixa;
                }

                // Unlike the cashier, the seller's contact is looked up with no blank-code check,
                // and Vendedor must be non-null by now.
                item.Entity.Vendedor.Contato.ID = Utils.GetIdByCode(item.Entity.Vendedor.Contato.Codigo, "Contact");
                foreach (var itemVendaVarejo in item.Entity.Itens)
                {
                    var produto = new ralmelio.biz.Produto {Credentials = User.GetCredentials() };

                    // Product, variant and position codes are trimmed before the SKU search. No
                    // match aborts the whole save with a BusinessException, which is reported as
                    // Failure. If several match, the first is used.
                    var skus = produto.GetAllSKU(itemVendaVarejo.SKU.Produto.Codigo.Trim(), itemVendaVarejo.SKU.Variante.Codigo.Trim(), itemVendaVarejo.SKU.Posicao.Codigo.Trim());
                    if (!skus.Any()) throw new BusinessException("Sku nao encontrado!");
                    itemVendaVarejo.SKU = skus.FirstOrDefault();

                    // An item seller whose code is exactly string.Empty takes the cashier's
                    // contact code before its lookup. A code of spaces is not replaced.
                    if (itemVendaVarejo.Vendedor.Contato.Codigo == string.Empty) itemVendaVarejo.Vendedor.Contato.Codigo = item.Entity.OperadorCaixa.Contato.Codigo;
                    itemVendaVarejo.Vendedor.Contato.ID = Utils.GetIdByCode(itemVendaVarejo.Vendedor.Contato.Codigo, "Contact");
                }

                #endregion 

                // The returned sale replaces the payload, and its ID and class are copied onto the
                // change item so the caller gets the stored record back.
                var venda = await Task.Run(() => biz.SaveByExternalKey(item.Entity));

                item.Entity = venda;
                item.EntityID = venda.ID;
                item.ClassID = Classe.Get("RetailTicket");
               
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException bex)
            {
                // A BusinessException is a rule failure: it is marked Failure and still returned
                // with 200.
                item.StatusProcess = StatusProcess.Failure;
                item.ErrorMessage = bex.Message;
                item.StackTrace = bex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Other exceptions are sorted by their message text: text with "FOREIGN KEY"
                // counts as Failure and anything else as Error.
                item.StatusProcess = (ex.Message.Contains("FOREIGN KEY")) ? StatusProcess.Failure : StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }


        /// <summary>
        /// Possibilita a atualização de item do tipo venda em loja.
        /// </summary>
        /// <response code="200">Retorno dos dados gravados na venda.</response>
        /// <response code="404">Não encontrado.</response>
        /// <response code="500">Erro inesperado.</response>
        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<VendaVarejo> item)
        {
            try
            {
                // SetSincronize records the sync state of this change item; on success the item is
                // echoed unchanged.
                await Task.Run(() => _bizCoresSync.SetSincronize(item));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException bex)
            {
                item.StatusProcess = StatusProcess.Failure;
                item.ErrorMessage = bex.Message;
                item.StackTrace = bex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Here every non-business exception is marked Error without looking at its
                // message, unlike in save and delete.
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        /// <summary>
        /// Remove um registro por ID.
        /// </summary>
        /// <param name="item">Entidade venda em loja.</param>
        /// <response code="200">Retorno dos dados gravados na venda.</response>
        /// <response code="404">Não encontrado.</response>
        /// <response code="500">Erro inesperado.</response>
        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<VendaVarejo> item)
        {
            try
            {
                var biz = new ralmelio.biz.VendaVarejo { Credentials = User.GetCredentials() };
                // Only EntityID is used for the delete; the rest of the item is just returned to
                // the caller.
                await Task.Run(() => biz.Delete(item.EntityID));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException bex)
            {
                item.StatusProcess = StatusProcess.Failure;
                item.ErrorMessage = bex.Message;
                item.StackTrace = bex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Exception messages containing "REFERENCE" are marked Failure, and all others
                // Error.
                item.StatusProcess = (ex.Message.Contains("REFERENCE")) ? StatusProcess.Failure : StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
