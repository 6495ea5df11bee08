/*
 * Serves barcode synchronization with the same batch-read, save, status and delete pattern, keyed
 * to the "BarCode" class, and adds a route that saves a list. Before a barcode is saved, its SKU
 * is resolved through the product business object from the product, variant and position codes,
 * and the first match replaces the posted SKU; if nothing matches, a BusinessException is thrown.
 * The list route handles each item on its own, so one bad item does not stop the rest, and it
 * returns the whole list with a status on each item. Here the status route answers failures with
 * 500 and the message alone, whereas the save and delete routes return 200 with the error written
 * into the item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using ralmelio.apiposnativo.Models.Security;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.entities;
using Biz = ralmelio.biz;
using Classe = ralmelio.data.Classe;
using CodigoBarra = ralmelio.entities.CodigoBarra;
using Produto = ralmelio.biz.Produto;
using SKU = ralmelio.entities.SKU;

namespace ralmelio.apiposnativo.WebApi
{
    [RoutePrefix("CodigoBarra")]
    [Authorize]
    public class CodigoBarraController : ApiController
    {
        /// <summary>
        /// Created with each controller instance and used by the batch read and the status route
        /// for the BarCode pending-change records.
        /// </summary>
        private readonly CoreSync<CodigoBarra> _bizCoresSync;

        public CodigoBarraController()
        {
            _bizCoresSync = new CoreSync<CodigoBarra>();
        }
        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigem sync)
        {
            try
            {
                var biz = new Biz.CodigoBarra { Credentials = User.GetCredentials() };
                // The batch size defaults to 100 when RegistrosPacote is null, and each entity is
                // then loaded by ID, one awaited call at a time.
                var list = await Task.Run(() => _bizCoresSync.GetItensToSync(Classe.Get("BarCode"), sync.RegistrosPacote ?? 100));
                foreach (var item in list)
                {
                    ItemChange<CodigoBarra> item1 = item;
                    item.Entity = await Task.Run(() => biz.Get(item1.EntityID));
                }
                return Request.CreateResponse(HttpStatusCode.OK, list.ToSync());
            }
            catch (Exception ex)
            {
                // Any failure in the batch read returns 500 with only the message.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);

            }
        }

        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<CodigoBarra> item)
        {
            try
            {
                var biz = new Biz.CodigoBarra { Credentials = User.GetCredentials() };
                var Producobiz = new Produto() { Credentials = User.GetCredentials() };
                // All three codes are trimmed before the lookup; a missing SKU, Produto, Variante
                // or Posicao reference throws before the lookup and ends in the general catch
                // below.
                List<SKU> skus = Producobiz.GetAllSKU(item.Entity.SKU.Produto.Codigo.Trim(), item.Entity.SKU.Variante.Codigo.Trim(), item.Entity.SKU.Posicao.Codigo.Trim());
                // An empty result turns into a BusinessException, which the catch below reports as
                // Error inside a 200 response.
                if (!skus.Any())
                {
                    throw new BusinessException(string.Format("Sku de codigo {0} de produto, variante  {1} e posição {2} não foi  encontrado!", item.Entity.SKU.Produto.Codigo, item.Entity.SKU.Variante.Codigo.Trim(), item.Entity.SKU.Posicao.Codigo.Trim()));
                }
                // When several SKUs match, the first one is used and the posted SKU object is
                // replaced.
                item.Entity.SKU = skus.FirstOrDefault();
                var at = await Task.Run(() => biz.Save(item.Entity));
                item.Entity = at;
                // The class ID is resolved by scanning Classe.All for the name BarCode, whereas
                // the other routes call Classe.Get with the same name.
                item.ClassID = Classe.All.FirstOrDefault(a => a.Nome == "BarCode").ID;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.Error : StatusProcess.Failure;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }

        }

        [Route("SaveListAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveListAsync(List<ItemChange<CodigoBarra>> lst)
        {
            // Each item gets its own try block and its own business objects, so errors are written
            // onto that item and the loop moves on; for example, in a list of three where the
            // second has no matching SKU, items one and three are saved and item two comes back as
            // Error.
            foreach (var item in lst)
            {
                try
                {
                    var biz = new Biz.CodigoBarra { Credentials = User.GetCredentials() };
                    var Producobiz = new Produto() { Credentials = User.GetCredentials() };
                    List<SKU> skus = Producobiz.GetAllSKU(item.Entity.SKU.Produto.Codigo.Trim(), item.Entity.SKU.Variante.Codigo.Trim(), item.Entity.SKU.Posicao.Codigo.Trim());
                    if (!skus.Any())
                    {
                        // This message names only the product code, unlike the single-item save,
                        // which also names the variant and position.
                        throw new BusinessException(string.Format("Sku de codigo {0}  não encontrado!", item.Entity.SKU.Produto.Codigo));
                    }
                    item.Entity.SKU = skus.FirstOrDefault();
                    var at = await Task.Run(() => biz.Save(item.Entity));
                    item.Entity = at;
                    item.ClassID = Classe.All.FirstOrDefault(a => a.Nome == "BarCode").ID;
                }
                catch (BusinessException ex)
                {
                    item.StatusProcess = StatusProcess.Error;
                    item.ErrorMessage = ex.Message;
                    item.StackTrace = ex.StackTrace;
                }
                catch (Exception ex)
                {
                    item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.Error : StatusProcess.Failure;
                    item.ErrorMessage = ex.Message;
                    item.StackTrace = ex.StackTrace;
                }
            }
            // The returned list holds the same item objects, updated in place with saved entities
            // or error details.
            return Request.CreateResponse(HttpStatusCode.OK, lst);
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<CodigoBarra> item)
        {
            try
            {
                // Only the sync record for this ID, class and ChangeKind is updated; the entity is
                // left as it is.
                await Task.Run(() => _bizCoresSync.SetSincronize(item.EntityID, Classe.Get("BarCode"), item.ChangeKind));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // The item is marked Failure, but the response carries only the message with 500,
                // so the item itself is not returned, and BusinessException gets no separate
                // handling here.
                item.StatusProcess = StatusProcess.Failure;
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<CodigoBarra> item)
        {
            try
            {
                var biz = new Biz.CodigoBarra { Credentials = User.GetCredentials() };
                // Deletion uses only EntityID.
                await Task.Run(() => biz.Delete(item.EntityID));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A message mentioning REFERENCE is classed as Error, and any other non-business
                // exception as Failure.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.Error : StatusProcess.Failure;

                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
