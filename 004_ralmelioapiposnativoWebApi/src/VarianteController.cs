/*
 * Exposes the "ProductVariant" sync class over authenticated POST endpoints, following the same
 * pull, save, acknowledge and delete flow as the basic variant endpoints but working through the
 * product business layer. GetTakeAsync returns pending change records filled with variants.
 * SaveAsync validates and saves the variant, then makes sure a SKU exists for every position of
 * the product's grade. Write endpoints always answer HTTP 200 and put the outcome (Negado or Erro,
 * message and stack trace) on the echoed item.
 */
using ralmelio.apiposnativo.Models.Security;
using ralmelio.biz;
using ralmelio.data.infra;
using ralmelio.entities;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;

namespace ralmelio.apiposnativo.WebApi
{
    [RoutePrefix("Variante")]
    [Authorize]
    public class VarianteController : ApiController
    {
        /// <summary>
        /// Shared change tracker for this request's controller, queried and updated with the
        /// "ProductVariant" class id.
        /// </summary>
        private readonly CoreSync<Variante> _bizCoresSync;

        public VarianteController()
        {
            _bizCoresSync = new CoreSync<Variante>();
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigem sync)
        {
            try
            {
                ralmelio.biz.Produto biz = new ralmelio.biz.Produto() { Credentials = User.GetCredentials() };
                
                // A null RegistrosPacote means a batch of 100 change records.
                var list = await Task.Run(() => _bizCoresSync.GetItensToSync(ralmelio.data.Classe.Get("ProductVariant"), sync.RegistrosPacote ?? 100));

                // Each variant is fetched by EntityID and awaited in turn before the next item.
                foreach (ItemChange<Variante> item in list)
                    item.Entity = await Task.Run(() => { return biz.GetVariant(item.EntityID); });

                return Request.CreateResponse(HttpStatusCode.OK, list.ToSync());
            }
            catch (Exception ex)
            {
                // Any failure while reading returns 500 with only the exception message.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }
        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<Variante> item)
        {
            try
            {
                ralmelio.biz.Produto biz = new ralmelio.biz.Produto() { Credentials = User.GetCredentials() };

                // Validation runs synchronously before the save, and anything it throws goes
                // through the same catch blocks as the save.
                item.Entity = biz.ValidateVarianteIntegracao(item.Entity);

                var entity = await Task.Run(() => { return biz.SaveVariante(item.Entity); });

                item.Entity = entity;
                // ClassID is set so the echoed item identifies the sync class it belongs to.
                item.ClassID = ralmelio.data.Classe.Get("ProductVariant");

                // SKU creation starts only after SaveVariante has returned, and it reads the saved
                // variant's Produto.Grade, so a variant without a product or grade fails in this
                // block.
                try
                {
                    ralmelio.biz.Grade gridBiz = new ralmelio.biz.Grade();
                    ralmelio.biz.Posicao pos = gridBiz.Posicao;

                    // The filter carries only the grade ID, so the lookup lists the positions of
                    // the product's grade.
                    ralmelio.entities.Posicao posFilter = new ralmelio.entities.Posicao() { Grade = new ralmelio.entities.Grade() { ID = item.Entity.Produto.Grade.ID } };
                    List<ralmelio.entities.Posicao> posList = pos.GetAll(posFilter);
                    foreach (var posItem in posList)
                    {
                        // Existing SKUs are looked up for this product, variant and position; for
                        // a grade with 3 positions where one already has a SKU, 2 new SKUs are
                        // created.
                        List<SKU> skus = biz.GetAllSKU(item.Entity.Produto.ID, entity.ID, posItem.ID);
                        if (skus.Count <= 0)
                        {
                            // A new SKU gets a fresh Guid and links the position, the product and
                            // the saved variant.
                            SKU sku = new SKU()
                            {
                                ID = Guid.NewGuid(),
                                Posicao = posItem,
                                Produto = item.Entity.Produto,
                                Variante = entity
                            };
                            biz.SaveSKU(sku);
                        }
                    }
                }
                catch 
                { 
                    // Any error while listing positions or saving SKUs, including null references,
                    // is rethrown as a BusinessException with a fixed message, so the item is
                    // reported as Negado.
                    throw new BusinessException("Problema ao inserir os Sku.");
                }

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Negado;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Outside the SKU block, a message containing "FOREIGN KEY" maps to Negado and
                // anything else to Erro.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.Negado : StatusProcess.Erro;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }

        }
        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<Variante> item)
        {
            try
            {
                // Acknowledges the change by entity, class id and change kind, so that it should
                // leave the pending set.
                await Task.Run(() => _bizCoresSync.SetSincronize(item.EntityID, ralmelio.data.Classe.Get("ProductVariant"), item.ChangeKind));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Negado;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                item.StatusProcess = StatusProcess.Erro;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<Variante> item)
        {
            try
            {
                ralmelio.biz.Produto biz = new ralmelio.biz.Produto() { Credentials = User.GetCredentials() };

                // Deletion goes through the product business layer, which runs under the caller's
                // credentials.
                await Task.Run(() => biz.DeleteVariante(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Negado;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A message containing "REFERENCE" means the delete was refused and becomes
                // Negado, and all other failures are Erro.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.Negado : StatusProcess.Erro;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
