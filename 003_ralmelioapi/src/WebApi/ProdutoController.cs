/*
 * Serves the sync endpoints for products. GetTakeAsync reads pending "Product" changes, fetches
 * all of their products in one call, and attaches each product to its change item. Along the way
 * it reloads the product's grade, sets IndicaIntegracao and clears barcode lists that are too
 * large. SaveAsync saves through SaveIntegracao, SaveStatusAsync records status through the shared
 * CoreSync field, and DeleteAsync deletes by EntityID. Every endpoint except GetTakeAsync reports
 * failures as 200 with StatusProcess, ErrorMessage and StackTrace set on the item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Web.Http;
using ralmelio.api.Models.Security;
using ralmelio.data;
using ralmelio.entities;
using Biz = ralmelio.biz;
using Classe = ralmelio.data.Classe;
using Produto = ralmelio.entities.Produto;

namespace ralmelio.api.WebApi
{
    [RoutePrefix("Produto")]
    [Authorize]
    public class ProdutoController : ApiController
    {
        /// <summary>
        /// Shared by GetTakeAsync and SaveStatusAsync, and built once per controller instance.
        /// </summary>
        private readonly Biz.CoreSync<Produto> _bizCoresSync;

        public ProdutoController()
        {
            _bizCoresSync = new Biz.CoreSync<Produto>();
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                var biz = new Biz.Produto { Credentials = User.GetCredentials() };

                // Each product's grade is reloaded through this object before it is sent.
                var biztamanho = new Biz.Grade { Credentials = User.GetCredentials() };

                var bizVarianteBasica = new Biz.VarianteBasica { Credentials = User.GetCredentials() };

                var list = await Task.Run(() => _bizCoresSync.GetItensToSync(sync, Classe.Get("Product")));

                // With no pending changes the lookups are skipped and the empty list goes straight
                // to ToSync.
                if (list.Any()) // método extra para a integração
                {
                    var listItensChange = new List<ItemChange<Produto>>();
                    // All products are fetched in a single call using every EntityID. They are
                    // then paired with their change items by ID, so the order of the result does
                    // not matter.
                    var lstitens = await Task.Run(() => biz.GetAll(list.Select(a => a.EntityID).ToList()));
                    foreach (var item in lstitens)
                    {

                        // This is one grade lookup per product, and it needs item.Grade to be
                        // non-null.
                        var grade =  biztamanho.Get(item.Grade.ID);
                        // The ID is read by reflection and converted with ToGuid so it can be
                        // compared with EntityID.
                        var id = item.GetType().GetProperty("ID").GetValue(item).ToGuid();

                        // If two changes share an EntityID, only the first receives the product.
                        // If none matches, the null result makes the assignment below throw, and
                        // the whole batch fails with 500.
                        var itemModificado = list.FirstOrDefault(a => a.EntityID == id);
                        ///ponto  de verificação  evita Foreignkey
                        item.CodigosBarra = item.CodigosBarra.Count() > 250 ? null : item.CodigosBarra;
                        // The line above clears a barcode list that is over the limit: 251 codes
                        // become null, while 250 are kept.
                        item.IndicaIntegracao = true;

                        itemModificado.Entity = item;
                        // Entity and item are the same object, so this also replaces item.Grade
                        // with the fully loaded grade.
                        itemModificado.Entity.Grade = grade;
                    }
                }

                return Request.CreateResponse(HttpStatusCode.OK, list.ToSync());
            }
            catch (Exception ex)
            {
                // Any failure, including one in a single product's lookup, fails the whole batch.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [Route("SaveAsync")]
        [LogRequestAndResponseHandler]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<Produto> item)
        {
            try
            {
                // A null item ends up in the BusinessException handler below, which sets fields on
                // an empty item created in its place.
                if (item == null)
                {
                    item = new ItemChange<Produto>();
                    throw new BusinessException(@"Atenção ocorreu  um erro  ao tentar salvar o produto, uma das entidades que compõem o produto está com um número muito grande de itens . ");
                }

                var biz = new Biz.Produto { Credentials = User.GetCredentials() };

                // Products are saved through SaveIntegracao, and the returned product replaces the
                // posted one.
                var produto = await Task.Run(() => biz.SaveIntegracao(item.Entity));

                item.Entity = produto;

                // The class ID comes from Classe.Get("Product"). The price controller instead
                // searches Classe.All by name.
                item.ClassID = Classe.Get("Product");

                return Request.CreateResponse(HttpStatusCode.OK, item);

            }
            catch (BusinessException ex)
            {
                // Business errors still answer 200 so the caller reads the outcome from
                // StatusProcess on the item.
                item.StatusProcess = StatusProcess.IncorrectExec;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // An exception whose message mentions "FOREIGN KEY" is marked IncorrectExec, and
                // any other is marked FatalError.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.IncorrectExec : StatusProcess.FatalError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<Produto> item)
        {
            try
            {
                // Sync status is recorded through the same CoreSync field that GetTakeAsync reads
                // from.
                await Task.Run(() => _bizCoresSync.SetSincronize(item));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.IncorrectExec;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Unlike the price controller, this returns the item with FatalError and answers
                // 200, not 500.
                item.StatusProcess = StatusProcess.FatalError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<Produto> item)
        {
            try
            {
                var biz = new Biz.Produto { Credentials = User.GetCredentials() };

                // Only EntityID is needed, so the posted Entity is ignored.
                await Task.Run(() => biz.Delete(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.IncorrectExec;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // An exception whose message mentions "REFERENCE" is marked IncorrectExec, and any
                // other is marked FatalError.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.IncorrectExec : StatusProcess.FatalError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
