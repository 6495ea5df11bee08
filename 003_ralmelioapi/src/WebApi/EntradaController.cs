/*
 * Exposes authorized HTTP POST endpoints through which an integration client pulls pending Entrada
 * records, pushes saved ones, records their sync status and deletes them. GetTakeAsync asks the
 * shared CoreSync instance for pending change items under the "PurchaseInvoice" class and fills
 * each one with its entity from the biz layer. SaveAsync resolves SKU references on the incoming
 * entity and on its Romaneio, then saves both. SaveStatusAsync records the outcome through the
 * same CoreSync. All routes but GetTakeAsync report failures as HTTP 200, with the item carrying
 * StatusProcess, ErrorMessage and StackTrace, so the client reads the outcome from the body.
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
using ralmelio.entities;
using Entrada = ralmelio.entities.Entrada;
using Classe = ralmelio.data.Classe;

namespace ralmelio.api.WebApi
{
    [RoutePrefix("Entrada")]
    [Authorize]
    public class EntradaController : ApiController
    {
        /// <summary>
        /// Shared by GetTakeAsync and SaveStatusAsync, so reading pending items and marking them
        /// synchronized both go through this one CoreSync&lt;Entrada&gt;.
        /// </summary>
        private readonly CoreSync<Entrada> _bizCoresSync;

        public EntradaController()
        {
            _bizCoresSync = new CoreSync<Entrada>();
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                // The biz object carries the credentials taken from the authenticated user, so
                // every Get in the loop below runs under them.
                var biz = new ralmelio.biz.Entrada { Credentials = User.GetCredentials() };
                // The loop below loads each item's Entity from its EntityID one at a time,
                // awaiting each Get before starting the next, so 50 pending items cost 50
                // sequential biz calls after this single query.
                var itens = await Task.Run(() => _bizCoresSync.GetItensToSync(sync, Classe.Get("PurchaseInvoice")));
                foreach (var item in itens)
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));
                return Request.CreateResponse(HttpStatusCode.OK, itens.ToSync());
            }
            catch (Exception ex)
            {
                // With no single item to carry the error, a failure here returns 500 with only the
                // exception message.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [LogRequestAndResponseHandler]
        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<Entrada> item)
        {
            try
            {
                var biz = new ralmelio.biz.Entrada { Credentials = User.GetCredentials() };
                var bizRomaneio = new ralmelio.biz.Romaneio { Credentials = User.GetCredentials() };
                // Kept in a local because it is saved through its own biz object after the Entrada
                // save.
                var romaneio = item.Entity.Romaneio;
                // Used only for the Romaneio lookup below, which searches by IDs rather than by
                // codes.
                var bizsku = new ralmelio.biz.Produto();
                if (item.Entity.Itens != null)
                {
                    foreach (var itemPedido in item.Entity.Itens)
                    {
                        if (itemPedido.Posicoes != null)
                            foreach (var itemposicao in itemPedido.Posicoes)
                            {
                                var bizProduto = new ralmelio.biz.Produto {Credentials = User.GetCredentials()};

                                // The product, variant and position codes are trimmed first, so a
                                // padded code such as " P01 " still matches. The first match
                                // replaces the SKU object the client sent.
                                var sku = bizProduto.GetAllSKU(itemPedido.Produto.Codigo.Trim(),
                                    itemPedido.Variante.Codigo.Trim(), itemposicao.SKU.Posicao.Codigo.Trim());
                                // An unmatched combination aborts the whole save before anything
                                // is written, and the BusinessException catch turns it into
                                // StatusProcess.Business.
                                if (!sku.Any())
                                    throw new BusinessException("Sku nao encontrado!");

                                itemposicao.SKU = sku.FirstOrDefault();
                            }
                    }
                }

                // Romaneio positions are matched by IDs. When nothing matches, FirstOrDefault
                // leaves SKU null and no error is raised here.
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

                // The Entrada is saved before the Romaneio. If the Romaneio save throws, the
                // Entrada has already been saved, yet the item is still returned with an error
                // status.
                var entity = await Task.Run(() => biz.Save(item.Entity));
                bizRomaneio.Save(romaneio);
                item.Entity = entity;
                // The returned item carries the saved entity and the same "PurchaseInvoice" class
                // id that GetTakeAsync queries with.
                item.ClassID = Classe.Get("PurchaseInvoice");
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Business;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // An exception whose message contains "FOREIGN KEY" is classed as Business,
                // meaning a data problem. Any other exception is classed as API.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.Business : StatusProcess.API;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<Entrada> item)
        {
            try
            {
                // Any BusinessException becomes Business and everything else becomes API, with no
                // check of the message text.
                await Task.Run(() => _bizCoresSync.SetSincronize(item));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Business;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                item.StatusProcess = StatusProcess.API;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<Entrada> item)
        {
            try
            {
                var biz = new ralmelio.biz.Entrada { Credentials = User.GetCredentials() };
                // Only EntityID is used. On success the rest of the item is echoed back unchanged.
                await Task.Run(() => biz.Delete(item.EntityID));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Business;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Here the message text "REFERENCE" decides Business over API, in the same way
                // that "FOREIGN KEY" does on save.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.Business : StatusProcess.API;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
