/*
 * Serves barcode records to a sync client through authorized POST routes under CodigoBarra,
 * following the same pull, save, status and delete pattern as the other sync controllers. Saving
 * differs: the incoming barcode names its SKU by product, variant and position codes. Those codes
 * are resolved to a stored SKU before the barcode is saved, and an unknown combination is reported
 * to the caller as a business error. Failures while saving or deleting come back as HTTP 200 with
 * the error written on the item, but GetTakeAsync and SaveStatusAsync answer failures with HTTP
 * 500 and the bare message.
 */
using ralmelio.api.Models.Security;
using ralmelio.biz;
using ralmelio.data;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using Biz = ralmelio.biz;

namespace ralmelio.api.WebApi
{
    [RoutePrefix("CodigoBarra"), Authorize]
    public class CodigoBarraController : ApiController
    {
        /// <summary>
        /// Created in the constructor and used by GetTakeAsync and SaveStatusAsync to read and
        /// record sync state for barcode items.
        /// </summary>
        private CoreSync<entities.CodigoBarra> _bizCoresSync;

        [Route("GetTakeAsync"), HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(entities.ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                var biz = new Biz.CodigoBarra() { Credentials = User.GetCredentials() };
                // Pending items for the origin/destination pair, restricted to the class ID that
                // "BarCode" resolves to.
                var list = await Task.Run(() => _bizCoresSync.GetItensToSync(sync, Classe.Get("BarCode")));

                // Entities are fetched one at a time, each awaited before the next.
                foreach (var item in list)
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));

                // Items whose EntityID is null are dropped from the response; the list is returned
                // as is rather than passed through ToSync.
                return Request.CreateResponse(HttpStatusCode.OK, list.Where(obj => obj.EntityID != null));
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [LogRequestAndResponseHandler()]
        [Route("SaveAsync"), HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(entities.ItemChange<entities.CodigoBarra> item)
        {
            try
            {
                var biz = new Biz.CodigoBarra() { Credentials = User.GetCredentials() };
                var bizProduto = new Biz.Produto() { Credentials = User.GetCredentials() };

                // All three codes are trimmed before lookup, so padded values such as "P01  "
                // match the stored "P01"; a null SKU, Produto, Variante or Posicao throws here and
                // ends in the general catch as an unknown error.
                var sku = bizProduto.GetAllSKU(item.Entity.SKU.Produto.Codigo.Trim(),
                                                         item.Entity.SKU.Variante.Codigo.Trim(),
                                                         item.Entity.SKU.Posicao.Codigo.Trim());

                // Thrown inside this method's own try, so it lands in the BusinessException catch
                // below and returns as ERRO_DE_NEGOCIO with this message.
                if (!sku.Any()) throw new BusinessException($@"Sku com  código de produto {item.Entity.SKU.Produto.Codigo.Trim()},  
                           variante {item.Entity.SKU.Variante.Codigo.Trim()} , posição {item.Entity.SKU.Posicao.Codigo.Trim()}   do item de  codigo de barra com o  ID {item.Entity.ID},  não pode ser  encontrado! ");

                // When several SKUs match, only the first is kept; the incoming SKU object is
                // replaced by the stored one so the save links to an existing record.
                item.Entity.SKU = sku.FirstOrDefault();

                var entity = await Task.Run(() => biz.Save(item.Entity));

                item.Entity = entity;

                // The class is found by scanning Classe.All for the name "BarCode"; if no class
                // has that name, FirstOrDefault yields null and the .ID access throws into the
                // general catch.
                item.ClassID = Classe.All.FirstOrDefault(a => a.Nome == "BarCode").ID;

                return Request.CreateResponse(HttpStatusCode.OK, item);

            }
            catch (BusinessException ex)
            {
                item.StatusProcess = entities.StatusProcess.ERRO_DE_NEGOCIO;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A "FOREIGN KEY" database message is treated as a business error, and anything
                // else as ERRO_DESCONHECIDO.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? entities.StatusProcess.ERRO_DE_NEGOCIO : entities.StatusProcess.ERRO_DESCONHECIDO;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync"), HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(entities.ItemChange<entities.CodigoBarra> item)
        {
            try
            {
                // On success the item is returned unchanged.
                await Task.Run(() => _bizCoresSync.SetSincronize(item));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                item.StatusProcess = entities.StatusProcess.ERRO_DESCONHECIDO;
                // The response body holds only the message text, not the item.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [Route("DeleteAsync"), HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(entities.ItemChange<entities.CodigoBarra> item)
        {
            try
            {
                var biz = new Biz.CodigoBarra() { Credentials = User.GetCredentials() };

                await Task.Run(() => biz.Delete(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = entities.StatusProcess.ERRO_DE_NEGOCIO;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A delete blocked by a "REFERENCE" constraint is reported as a business error.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? entities.StatusProcess.ERRO_DE_NEGOCIO : entities.StatusProcess.ERRO_DESCONHECIDO;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        public CodigoBarraController()
        {
            // Each controller instance builds its own CoreSync.
            _bizCoresSync = new CoreSync<entities.CodigoBarra>();
        }
    }
}
