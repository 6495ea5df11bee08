/*
 * Exposes the same four POST sync endpoints for Estoque records, using the Stock class for pending
 * changes. SaveAsync does the most work: before saving it assigns a new id when none is given,
 * resolves company, product and variant ids from their codes, and replaces each position's SKU
 * with one found by product, variant and position code. GetTakeAsync reads pending changes from
 * the CoreSync field and SaveStatusAsync marks one synced, while SaveAsync and DeleteAsync go
 * through biz objects built with the caller's credentials. Except in GetTakeAsync, failures come
 * back as HTTP 200 with the item's StatusProcess, ErrorMessage and StackTrace set.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;
using ralmelio.entities;
using ralmelio.biz;
using System.Net;
using System.Net.Http;
using ralmelio.apiposnativo.Models.Security;
using System.Linq;
using BusinessException = System.BusinessException;
using Estoque = ralmelio.entities.Estoque;

namespace ralmelio.apiposnativo.WebApi
{
    /// <summary>
    /// Webapi para devolver os métodos da entidade Estoque.
    /// </summary>
    [RoutePrefix("Estoque")]
    [Authorize]
    public class EstoqueController : ApiController
    {
        /// <summary>
        /// Sync store for Estoque changes, built in the constructor and shared by GetTakeAsync and
        /// SaveStatusAsync.
        /// </summary>
        private readonly CoreSync<Estoque> _bizCoresSync;

        public EstoqueController()
        {
            _bizCoresSync = new CoreSync<Estoque>();
        }

        /// <summary>
        /// Retorna um lote de registros que serão sincronizados.
        /// </summary>
        /// <param name="sync">Entidade com o id do sistema</param>
        /// <returns>Mensagem HTTP com um lote de registros para sincronizar.</returns>
        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigem sync)
        {
            try
            {
                var biz = new ralmelio.biz.Estoque { Credentials = User.GetCredentials() };
                // The batch size defaults to 100 when the terminal sends none. Pending changes are
                // read under the Stock class.
                var items = await Task.Run(() => _bizCoresSync.GetItensToSync(ralmelio.data.Classe.Get("Stock"), sync.RegistrosPacote ?? 100));
                foreach (var item in items)
                {
                    // Each pending change gets its current Estoque loaded in turn, one awaited
                    // call per item, so a batch of 100 means 100 sequential biz.Get calls.
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));
                }

                return Request.CreateResponse(HttpStatusCode.OK, items.ToSync());
            }
            catch (Exception ex)
            {
                // A null sync or any failure while reading ends here as HTTP 500 with the
                // exception message.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        /// <summary>
        /// Salva um item.
        /// </summary>
        /// <returns>Mensagem HTTP indicando sucesso na operação.</returns>
        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<Estoque> item)
        {
            try
            {
                var biz = new ralmelio.biz.Estoque { Credentials = User.GetCredentials() };

                // An empty Guid is replaced by a fresh one, so a new record has its id before the
                // save; a non-empty id is kept.
                item.Entity.ID = item.Entity.ID == Guid.Empty ? Guid.NewGuid() : item.Entity.ID;
                // Ids sent by the caller for company, product and variant are overwritten by
                // lookups from their codes; a null Filial, Empresa, Produto or Variante throws
                // here and ends in the general catch as ErroTemporario.
                item.Entity.Filial.Empresa.ID = ralmelio.data.infra.Utils.GetIdByCode(item.Entity.Filial.Empresa.Codigo, "BusinessPartner", ralmelio.data.Classe.Get("BusinessPartner"));
                item.Entity.Produto.ID = ralmelio.data.infra.Utils.GetIdByCode(item.Entity.Produto.Codigo, "Product", ralmelio.data.Classe.Get("Product"));
                item.Entity.Variante.ID = ralmelio.data.infra.Utils.GetIdByCode(item.Entity.Variante.Codigo, "ProductVariant");

                // Each position's SKU is resolved from its trimmed product, variant and position
                // codes, with a new Produto biz object per position.
                foreach (var posicao in item.Entity.Posicoes)
                {
                    var bizProduct = new ralmelio.biz.Produto { Credentials = User.GetCredentials() };
                    var listSKUs = bizProduct.GetAllSKU(posicao.SKU.Produto.Codigo.Trim(), posicao.SKU.Variante.Codigo.Trim(), posicao.SKU.Posicao.Codigo.Trim());
                    // No match throws BusinessException inside the try, so the item comes back
                    // with StatusProcess Negativo and the message "Sku nao encontrado!" before
                    // biz.Save has run.
                    if (!listSKUs.Any())
                    {
                        throw new BusinessException("Sku nao encontrado!");
                    }

                    // When several SKUs match, the first one returned is used.
                    posicao.SKU = listSKUs.FirstOrDefault();
                }

                var entity = await Task.Run(() => biz.Save(item.Entity));
                item.Entity = entity;
                // EntityID is taken from the saved entity, so the echoed item carries the id
                // assigned above or by biz.Save.
                item.EntityID = item.Entity.ID;
                item.ClassID = ralmelio.data.Classe.Get("Stock");
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Negativo;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Failure messages containing "FOREIGN KEY" count as Negativo; all others count as
                // ErroTemporario.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.Negativo : StatusProcess.ErroTemporario;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        /// <summary>
        /// Atualiza o item salvo para indicar sucesso.
        /// </summary>
        /// <returns>Mensagem HTTP indicando sucesso na operação.</returns>
        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<Estoque> item)
        {
            try
            {
                // The change is marked synced by entity id, the Stock class and change
                // kind.
                await Task.Run(() => _bizCoresSync.SetSincronize(item.EntityID, ralmelio.data.Classe.Get("Stock"), item.ChangeKind));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Negativo;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Any non-business failure here is ErroTemporario, without a check of the message.
                item.StatusProcess = StatusProcess.ErroTemporario;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        /// <summary>
        /// Exclui um item.
        /// </summary>
        /// <returns>Mensagem HTTP indicando sucesso na operação.</returns>
        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<Estoque> item)
        {
            try
            { 
                var biz = new ralmelio.biz.Estoque { Credentials = User.GetCredentials() };
                // Only EntityID is used to delete; the entity body is ignored.
                await Task.Run(() => biz.Delete(item.EntityID));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Negativo;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A message containing "REFERENCE" gives Negativo; a message without that text,
                // such as a connection failure, gives ErroTemporario.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.Negativo : StatusProcess.ErroTemporario;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
