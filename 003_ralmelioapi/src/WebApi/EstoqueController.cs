/*
 * Exposes stock records to a sync client over four authorized POST actions. GetTakeAsync reads the
 * pending change records for the "Stock" class from a CoreSync helper and fills each one with its
 * full entity. SaveAsync turns the codes the client sends into IDs, swaps each position's SKU for
 * the stored one and saves. SaveStatusAsync writes a sync outcome back through the same helper,
 * and DeleteAsync removes a record. The save, status and delete actions return HTTP 200 even on
 * failure and report the outcome in the item's StatusProcess, ErrorMessage and StackTrace.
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
using Estoque = ralmelio.entities.Estoque;

namespace ralmelio.api.WebApi
{
    [RoutePrefix("Estoque")]
    [Authorize]
    public class EstoqueController : ApiController
    {
        /// <summary>
        /// Sync helper typed to the stock entity and shared by the actions of one controller
        /// instance; GetTakeAsync reads pending changes from it and SaveStatusAsync writes results
        /// back through it.
        /// </summary>
        private readonly CoreSync<Estoque> _bizCoresSync;

        public EstoqueController()
        {
            _bizCoresSync = new CoreSync<Estoque>();
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                var biz = new ralmelio.biz.Estoque { Credentials = User.GetCredentials() };
                // Pending change records for the "Stock" class come first; then each record's
                // Entity is loaded by its EntityID, one awaited call at a time, so the response
                // carries full entities rather than bare IDs.
                var list = await Task.Run(() => _bizCoresSync.GetItensToSync(sync, Classe.Get("Stock")));

                foreach (var item in list)
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, list.ToSync());
            }
            catch (Exception ex)
            {
                // A failure here returns HTTP 500 with only the exception message, because no item
                // exists yet to carry an error status.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [LogRequestAndResponseHandler]
        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<Estoque> item)
        {
            try
            {
                var biz = new ralmelio.biz.Estoque { Credentials = User.GetCredentials() };
                var bizProduto = new ralmelio.biz.Produto();
                // A zero Guid means the sender gave no ID, so a new one is made before saving; any
                // nonzero ID is kept.
                item.Entity.ID = item.Entity.ID == Guid.Empty ? Guid.NewGuid() : item.Entity.ID;
                item.Entity.Filial.Empresa.ID = item.Entity.Filial.Empresa.Codigo.GetIdByCode("BusinessPartner");
                item.Entity.Produto.ID = item.Entity.Produto.Codigo.GetIdByCode("Product");
                // The variant is found by its code together with the product ID, so the product
                // lookup on the line above must run first.
                item.Entity.Variante.ID = item.Entity.Variante.Codigo.GetIdByCodeAndProduct("ProductVariant", item.Entity.Produto.ID);

                foreach (var itemEstoque in item.Entity.Posicoes)
                {
                    // Codes are trimmed before the lookup. When several SKUs match, the first one
                    // is used. When none match, the whole save stops with a BusinessException and
                    // the item is reported as Erro.
                    var sku = bizProduto.GetAllSKU(itemEstoque.SKU.Produto.Codigo.Trim(), itemEstoque.SKU.Variante.Codigo.Trim(), itemEstoque.SKU.Posicao.Codigo.Trim());
                    if (!sku.Any()) throw new BusinessException("Sku nao encontrado!");
                    itemEstoque.SKU = sku.FirstOrDefault();
                }

                var entity = await Task.Run(() => biz.Save(item.Entity));
                item.Entity = entity;
                // EntityID and ClassID are taken from the saved entity, so the returned item
                // describes the stored record and not only what was sent.
                item.EntityID = entity.ID;
                item.ClassID = Classe.Get("Stock");

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                // Business failures come back as HTTP 200 with status Erro, so the caller must
                // read the outcome from the item, not from the HTTP status.
                item.StatusProcess = StatusProcess.Erro;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A message containing "FOREIGN KEY" is treated like a business error (Erro). Any
                // other exception becomes Falha.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.Erro : StatusProcess.Falha;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<Estoque> item)
        {
            try
            {
                // Errors are classed as in SaveAsync, but without the message check, so every
                // non-business exception here is Falha.
                await Task.Run(() => _bizCoresSync.SetSincronize(item));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Erro;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                item.StatusProcess = StatusProcess.Falha;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<Estoque> item)
        {
            try
            {
                var biz = new ralmelio.biz.Estoque { Credentials = User.GetCredentials() };

                // Only EntityID is used to delete. On success the item is returned exactly as it
                // was received.
                await Task.Run(() => biz.Delete(item.EntityID));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Erro;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Here the text "REFERENCE" decides between Erro and Falha, where SaveAsync checks
                // for "FOREIGN KEY" instead.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.Erro : StatusProcess.Falha;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
