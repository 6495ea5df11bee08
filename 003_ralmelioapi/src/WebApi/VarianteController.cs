/*
 * Serves product variants to a sync client through the same four authorized POST endpoints, with
 * the Produto business object doing the reads, saves and deletes under the class "ProductVariant".
 * SaveAsync does more than the other controllers. It validates the incoming variant, saves it, and
 * then makes sure an SKU exists for every size position in the product's grid, creating any that
 * are missing with new GUIDs. A failure in the SKU step is rethrown as a BusinessException, so it
 * comes back as an integration error even though the variant save has already run.
 */
using ralmelio.api.Models.Security;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.entities;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using Variante = ralmelio.entities.Variante;

namespace ralmelio.api.WebApi
{
    [RoutePrefix("Variante")]
    [Authorize]
    public class VarianteController : ApiController
    {
        /// <summary>
        /// Used by GetTakeAsync to list the pending variant changes and by SaveStatusAsync to mark
        /// them as synchronized.
        /// </summary>
        readonly CoreSync<Variante> _bizCoresSync = new CoreSync<Variante>();

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                var biz = new ralmelio.biz.Produto() { Credentials = User.GetCredentials() };

                var listItem = await Task.Run(() => _bizCoresSync.GetItensToSync(sync, Classe.Get("ProductVariant")));

                // Variants are fetched one at a time with GetVariant, so one failure aborts the
                // whole batch with a 500.
                foreach (var item in listItem)
                    item.Entity = await Task.Run(() => biz.GetVariant(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, listItem.ToSync());
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [LogRequestAndResponseHandler]
        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<Variante> item)
        {
            try
            {
                var biz = new ralmelio.biz.Produto() { Credentials = User.GetCredentials() };

                // Validation runs synchronously before the save, and its result replaces the
                // incoming entity, so the validated version is the one saved.
                item.Entity = biz.ValidateVarianteIntegracao(item.Entity);

                var entity = await Task.Run(() => biz.SaveVariante(item.Entity));

                // From here on item.Entity is the saved entity, so that entity must carry Produto
                // and Produto.Grade for the SKU step below.
                item.Entity = entity;

                item.ClassID = Classe.Get("ProductVariant");

                try
                {

                    // Size positions are looked up by the product's grid ID, and each one needs
                    // its own SKU for this variant.
                    var biztamanho = new ralmelio.biz.Grade().Posicao;
                    var listamanho = biztamanho.GetAll(new entities.Posicao { Grade = new entities.Grade { ID = item.Entity.Produto.Grade.ID } });

                    foreach (var tamanho in listamanho){
                        // An existing SKU for the same product, variant and position is skipped,
                        // so saving again adds no duplicates. For example, a grid with positions
                        // P, M and G that already has an SKU for M gets two new SKUs.
                        var skuexiste = biz.GetAllSKU( item.Entity.Produto.ID, entity.ID, tamanho.ID);

                        if (skuexiste.Count > 0)
                            continue;

                        var sku = new entities.SKU 
                        { 
                            ID = Guid.NewGuid(),
                            Posicao = tamanho,
                            Produto = item.Entity.Produto,
                            Variante = entity
                        };

                        biz.SaveSKU(sku);
                    }
                }
                catch
                {
                    // The original exception and its message are dropped here, and the client gets
                    // only this fixed text.
                    throw new BusinessException("Problema ao inserir os Sku.");
                }

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.ErrorIntegration;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A message containing "FOREIGN KEY" is treated as an integration error, and any
                // other exception as a processing error.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.ErrorIntegration : StatusProcess.ErrorProcess;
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
                await Task.Run(() => _bizCoresSync.SetSincronize(item));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.ErrorIntegration;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Any non-business failure while saving the status is a processing error, whatever
                // its message.
                item.StatusProcess = StatusProcess.ErrorProcess;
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
                var biz = new ralmelio.biz.Produto() { Credentials = User.GetCredentials() };
                await Task.Run(() => biz.DeleteVariante(item.EntityID));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.ErrorIntegration;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A message containing "REFERENCE" is treated as an integration error, and
                // anything else as a processing error.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.ErrorIntegration : StatusProcess.ErrorProcess;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
