/*
 * Exposes sync endpoints for retail sales (VendaVarejo) under the VendaVarejo prefix to authorized
 * callers, keyed by the RetailTicket class. GetTakeAsync takes a batch of change records from the
 * shared CoreSync instance and fills each with its sale. SaveAsync turns the incoming external
 * codes into internal IDs before saving by external key. SaveStatusAsync forwards a record's ID
 * and change kind to CoreSync, and DeleteAsync deletes by ID. Save, status and delete return HTTP
 * 200 with any error inside the item, while GetTakeAsync answers 500 with the message.
 */
using ralmelio.apiposnativo.Models.Security;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.data.infra;
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using VendaVarejo = ralmelio.entities.VendaVarejo;

namespace ralmelio.apiposnativo.WebApi
{
    [AuthorizeAttribute]
    [RoutePrefixAttribute("VendaVarejo")]
    public class LojaVendaController : ApiController
    {
        /// <summary>
        /// Created once per controller instance in the constructor and shared by GetTakeAsync and
        /// SaveStatusAsync; unlike the biz objects it is given no caller credentials.
        /// </summary>
        private readonly CoreSync<VendaVarejo> _bizCoresSync;

        public LojaVendaController()
        {
            _bizCoresSync = new CoreSync<VendaVarejo>();
        }
        [HttpPost, RouteAttribute("GetTakeAsync")]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigem sync)
        {
            try
            {
                // Built per request so the business object carries the credentials of the
                // authenticated User.
                var biz = new ralmelio.biz.VendaVarejo { Credentials = AppExtentions.GetCredentials(this.User) };

                // Batch size falls back to 100 when RegistrosPacote is null; a caller sending 20
                // has 20 passed as the limit.
                List<ItemChange<VendaVarejo>> list = await Task.Run(() => _bizCoresSync.GetItensToSync(Classe.Get("RetailTicket"), sync.RegistrosPacote ?? 100));

                foreach (ItemChange<VendaVarejo> item in list)
                    item.Entity = await Task.Run(() => biz.GetIntegacao(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, list.ToSync());
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [HttpPost, RouteAttribute("SaveAsync")]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<VendaVarejo> item)
        {
            try
            {
                var biz = new ralmelio.biz.VendaVarejo { Credentials = AppExtentions.GetCredentials(this.User) };

                var c = new ralmelio.biz.NotaFiscal { Credentials = AppExtentions.GetCredentials(this.User) };


                // A sale sent with Guid.Empty gets a fresh Guid; a non-empty ID is kept.
                item.Entity.ID = item.Entity.ID == Guid.Empty ? Guid.NewGuid() : item.Entity.ID;
                // Each nested reference arrives with its external Codigo; these lookups set the
                // internal ID for the matching class key.
                item.Entity.OperacaoVenda.ID = Utils.GetIdByCode(item.Entity.OperacaoVenda.Codigo, "SalePreset", Classe.Get("SalePreset"));
                item.Entity.CondicaoPagamento.ID = Utils.GetIdByCode(item.Entity.CondicaoPagamento.Codigo, "PaymentTerm", Classe.Get("PaymentTerm"));
                item.Entity.Cliente.Contato.ID = Utils.GetIdByCode(item.Entity.Cliente.Contato.Codigo, "Contact", Classe.Get("Contact"));
                // The company ID must be resolved before the terminal lookup below, which is
                // scoped by it.
                item.Entity.Filial.Empresa.ID = Utils.GetIdByCode(item.Entity.Filial.Empresa.Codigo, "BusinessPartner", Classe.Get("BusinessPartner"));
                if (!string.IsNullOrWhiteSpace(item.Entity.OperadorCaixa.Contato.Codigo)) // Nao é obrigatorio na integracao devido campo esta oculta na versao 12 do Winthor
                {
                    item.Entity.OperadorCaixa.Contato.ID = Utils.GetIdByCode(item.Entity.OperadorCaixa.Contato.Codigo, "Contact", Classe.Get("Contact"));
                }

                item.Entity.TabelaPreco.ID = Utils.GetIdByCode(item.Entity.TabelaPreco.Codigo, "PriceTable", Classe.Get("PriceTable"));
                // Terminal codes are looked up within the branch's company; .Value throws when no
                // ID comes back, and the general handler below catches that.
                item.Entity.Terminal.ID = Utils.GetIdByCodeAndBusinessPartner(item.Entity.Terminal.Codigo, "CashRegister", item.Entity.Filial.Empresa.ID).Value;
                if (!string.IsNullOrWhiteSpace(item.Entity.NotaFiscal.Codigo)) // nao obrigatorio na integracao
                {
                    // The whole invoice object is replaced by the one loaded from its number,
                    // series code and the branch store code.
                    item.Entity.NotaFiscal = c.Get(item.Entity.NotaFiscal.Codigo, item.Entity.NotaFiscal.Serie.Codigo, item.Entity.Filial.CodigoLoja);
                }

                foreach (var pagamentoVenda in item.Entity.Pagamentos)
                {
                    if (!string.IsNullOrWhiteSpace(pagamentoVenda.Cartao.BandeiraCartao.Codigo))
                    {
                        pagamentoVenda.Cartao.BandeiraCartao.ID = Utils.GetIdByCode(pagamentoVenda.Cartao.BandeiraCartao.Codigo, "CardBrand", Classe.Get("CardBrand"));
                    }
                }

                foreach (var item1 in item.Entity.Itens)
                {
                    var tt = new ralmelio.biz.Produto { Credentials = AppExtentions.GetCredentials(this.User) };
                    // Codes are trimmed first, so a padded value such as "P01 " still matches.
                    var sku = tt.GetAllSKU(item1.SKU.Produto.Codigo.Trim(), item1.SKU.Variante.Codigo.Trim(), item1.SKU.Posicao.Codigo.Trim());
                    if (!sku.Any())
                    {
                        // Thrown as BusinessException so the caller receives
                        // StatusProcess.BusinessError.
                        throw new BusinessException("Sku nao encontrado!");
                    }
                    // When several SKUs match, the first one returned is used.
                    item1.SKU = sku.FirstOrDefault();
                    // An empty seller code inherits the cashier operator's code; a null code is
                    // not replaced by this check.
                    if (item1.Vendedor.Contato.Codigo == string.Empty)
                    {
                        item1.Vendedor.Contato.Codigo = item.Entity.OperadorCaixa.Contato.Codigo; // nao obrigatorio na integracao devido campo esta oculta na versao 12 do Winthor
                    }

                    item1.Vendedor.Contato.ID = Utils.GetIdByCode(item1.Vendedor.Contato.Codigo, "Contact", Classe.Get("Contact"));
                }

                // The saved entity replaces the incoming one, and its ID and the RetailTicket
                // class key are copied onto the record returned.
                VendaVarejo entity = await Task.Run(() => biz.SaveByExternalKey(item.Entity));
                item.Entity = entity;
                item.EntityID = entity.ID;
                item.ClassID = Classe.Get("RetailTicket");
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.BusinessError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                // Callers must read StatusProcess, since failures still come back as HTTP 200.
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A message mentioning FOREIGN KEY is a business error; any other failure is an
                // integration error.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.BusinessError : StatusProcess.ErroIntegration;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [HttpPost, RouteAttribute("SaveStatusAsync")]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<VendaVarejo> item)
        {
            try
            {
                // Passes the item's ID, the RetailTicket class key and its ChangeKind to CoreSync;
                // the item is echoed back on success.
                await Task.Run(() => _bizCoresSync.SetSincronize(item.EntityID, Classe.Get("RetailTicket"), item.ChangeKind));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.BusinessError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // There is no message test here, so every non-business failure is an integration
                // error.
                item.StatusProcess = StatusProcess.ErroIntegration;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
        [HttpPost, RouteAttribute("DeleteAsync")]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<VendaVarejo> item)
        {
            try
            {
                var biz = new ralmelio.biz.VendaVarejo { Credentials = AppExtentions.GetCredentials(this.User) };

                await Task.Run(() => biz.Delete(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.BusinessError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A message containing REFERENCE counts as a business error, otherwise an
                // integration error.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.BusinessError : StatusProcess.ErroIntegration;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
