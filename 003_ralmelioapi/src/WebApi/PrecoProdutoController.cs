/*
 * Serves the sync endpoints for product prices. GetTakeAsync reads pending "ProductPrice" changes
 * from CoreSync and loads each price through the price-table business object. SaveAsync turns
 * incoming codes into IDs and looks up an existing price for the same table, product and variant
 * so that its ID is reused, then saves. SaveStatusAsync records sync status through the same
 * CoreSync field, and DeleteAsync deletes by EntityID. SaveAsync and DeleteAsync report failures
 * as 200 with the status on the item, while GetTakeAsync and SaveStatusAsync answer 500 with only
 * the message.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using ralmelio.api.Models.Security;
using ralmelio.data;
using ralmelio.data.infra;
using ralmelio.entities;
using Biz = ralmelio.biz;
using Classe = ralmelio.data.Classe;
using PrecoProduto = ralmelio.entities.PrecoProduto;
using Produto = ralmelio.entities.Produto;
using TabelaPreco = ralmelio.entities.TabelaPreco;
using Variante = ralmelio.entities.Variante;

namespace ralmelio.api.WebApi
{
    [RoutePrefix("PrecoProduto")]
    [Authorize]
    public class PrecoProdutoController : ApiController
    {
        /// <summary>
        /// Shared by GetTakeAsync and SaveStatusAsync, and built once per controller instance.
        /// </summary>
        private readonly Biz.CoreSync<PrecoProduto> _bizCoresSync;

        public PrecoProdutoController()
        {
            _bizCoresSync = new Biz.CoreSync<PrecoProduto>();
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                var biz = new Biz.TabelaPreco { Credentials = User.GetCredentials() };

                // Task.Run moves the synchronous call onto the thread pool so the request thread
                // is free while it runs.
                var list = await Task.Run(() => _bizCoresSync.GetItensToSync(sync, Classe.Get("ProductPrice")));

                foreach (var item in list)
                {
                    // Prices are loaded one call per item, so 20 pending changes mean 20 calls.
                    // Each entity is written back into the same list that is returned below.
                    item.Entity = await Task.Run(() => biz.GetPrecoProduto(item.EntityID));
                }

                return Request.CreateResponse(HttpStatusCode.OK, list.ToSync());
            }
            catch (Exception ex)
            {
                // A failure on any single item fails the whole batch, and only the message reaches
                // the caller.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [Route("SaveAsync")]
        [LogRequestAndResponseHandler]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<PrecoProduto> item)
        {
            try
            {
                var biz = new Biz.PrecoProduto { Credentials = User.GetCredentials() };
                // Used only for the existence lookup below. Saving goes through biz.
                var tabelaPrecoBiz = new Biz.TabelaPreco { Credentials = User.GetCredentials() };
				///atualizar os id's  de cada objeto
				item.Entity.Produto.ID = Utils.GetIdByCode(item.Entity.Produto.Codigo, "Product");

				// The price table and variant IDs are replaced only when a code is sent. Otherwise
				// the ID in the request is kept as it is.
				if (!string.IsNullOrEmpty(item.Entity?.TabelaPreco?.Codigo))
					item.Entity.TabelaPreco.ID = Utils.GetIdByCode(item.Entity.TabelaPreco.Codigo, "PriceTable");

				// The variant is looked up by code together with the product ID, so the product
				// code has to be resolved first, as it is just above.
				if (!string.IsNullOrWhiteSpace(item.Entity?.Variante?.Codigo))
					item.Entity.Variante.ID = Utils.GetIdByCodeAndProduct(item.Entity.Variante.Codigo, "ProductVariant", item.Entity.Produto.ID);


				// The lookup filter carries only the key IDs. The variant stays null when the
				// request has none.
				var priceProdutcSave = new PrecoProduto
				{
					TabelaPreco = new TabelaPreco { ID = item.Entity.TabelaPreco.ID },
					Produto = new Produto { ID = item.Entity.Produto.ID },
					Variante = item.Entity.Variante == null ? null : new Variante { ID = item.Entity.Variante.ID }
				};

                var priceProductExiste = tabelaPrecoBiz.GetAllPrecoProduto(priceProdutcSave,"",0,1);

				// Only the first match is used, and a null result from the lookup is treated as no
				// match.
				var priceProduct = priceProductExiste?.FirstOrDefault();

                // The entity takes the ID of the stored price for this key, so the save is keyed
                // to that record and not to the ID the caller sent.
                if (priceProduct != null)
                    item.Entity.ID = priceProduct.ID;

				var price = await Task.Run(() =>
					biz.Save(item.Entity));

				// The item returns the saved entity instead of the one that was posted.
				item.Entity = price;

				// The class is found by name. If none is named ProductPrice, FirstOrDefault gives
				// null, .ID throws, and the general handler marks the item FatalError.
				item.ClassID = Classe.All.FirstOrDefault(a => a.Nome == "ProductPrice").ID;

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
                // An exception whose message mentions "FOREIGN KEY" is marked IncorrectExec, any
                // other FatalError.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.IncorrectExec : StatusProcess.FatalError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<PrecoProduto> item)
        {
            try
            {
                await Task.Run(() => _bizCoresSync.SetSincronize(item));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                item.StatusProcess = StatusProcess.FatalError;
                // Unlike SaveAsync, this answers 500 and the body holds only the message, not the
                // item.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<PrecoProduto> item)
        {
            try
            {
                var biz = new Biz.PrecoProduto { Credentials = User.GetCredentials() };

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
