/*
 * Serves the TabelaPreco screens to signed-in users through four partial views and a set of
 * POST-only JSON actions. Each JSON action builds its own biz.TabelaPreco, times the call and
 * fills a JsonResponse: Data holds the result, and Status is Êxito, or Falha with the exception's
 * message and object. Besides the usual get, list, count, save and delete, it offers PrepareNew
 * for a starting record. It also has two listings of product and service prices, filtered by
 * optional table, product or service IDs. Saving always runs Prepare before Save, and no state
 * lives between requests.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ralmelio.entities;
using ralmelio.app.Helper;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// The Authorize filter turns away unauthenticated requests before any action here runs.
    /// </summary>
    [Authorize]
    public class TabelaPrecoController : Controller
    {
        #region Actions

        #region Razor

        /// <summary>
        /// The Razor actions render their same-named view with no layout and no model.
        /// </summary>
        public ActionResult Index()
        {
            return PartialView();
        }

        public ActionResult Detail()
        {
            return PartialView();
        }

        public ActionResult Add()
        {
            return PartialView();
        }

        public ActionResult Edit()
        {
            return PartialView();
        }
        #endregion

        #region Json

        /// <summary>
        /// Only POST reaches this action. A missing or malformed id fails binding before the try,
        /// so it gets no JSON Falha reply.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            var jsonResponse = new JsonResponse();

            try
            {
                // Elapsed time is measured from here, so business-object construction counts
                // toward it.
                var now = DateTime.Now;

                var biz = new biz.TabelaPreco();
                jsonResponse.Data = biz.Get(id);

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            // The response keeps HTTP status 200 whether Status is Êxito or Falha.
            var json = jsonResponse.JsonSerialize();

            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult GetAll(string chaves, bool? ativo, string sortExpression, int? skip, int? take)
        {
            var jsonResponse = new JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new biz.TabelaPreco();
                // Unlike the Servico controller, ativo is passed directly rather than inside a
                // filter entity. Absent paging values become skip 0 and take 20.
                var services = biz.GetAll(chaves, ativo, sortExpression, skip ?? 0, take ?? 20);

                jsonResponse.Data = services;

                jsonResponse.Status = JsonResponseStatus.Êxito;
                // For example, 20 records in 1.234 seconds read "20 registro(s) 1.23 segundos."
                // under en-US. A null list would throw here and come back as Falha.
                jsonResponse.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", services.Count, (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var json = jsonResponse.JsonSerialize();

            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Count(string chaves, bool? ativo)
        {
            var jsonResponse = new JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new biz.TabelaPreco();
                // Takes the same chaves and ativo as GetAll but no sorting or paging.
                jsonResponse.Data = biz.Count(chaves, ativo);

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var json = jsonResponse.JsonSerialize();

            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Takes no input and returns whatever PrepareNew builds, timed like the other actions.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNew()
        {
            var jsonResponse = new JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new biz.TabelaPreco();
                jsonResponse.Data = biz.PrepareNew();

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var json = jsonResponse.JsonSerialize();

            return new ContentResult { Content = json, ContentType = "application/json" };
        }


        [HttpPost]
        public ActionResult Save(TabelaPreco item)
        {
            var jsonResponse = new JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new biz.TabelaPreco();
                // Prepare runs first and its return value replaces the bound item, so Save
                // receives the prepared object rather than the raw form data.
                item = biz.Prepare(item);
                jsonResponse.Data = biz.Save(item);

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var json = jsonResponse.JsonSerialize();

            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            var jsonResponse = new JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new biz.TabelaPreco();
                // Delete returns nothing, so Data is left unassigned on success.
                biz.Delete(id);

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var json = jsonResponse.JsonSerialize();

            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult GetAllPrecoProduto(Guid? tabelaPrecoID, Guid? produtoID, string sortExpression, int? skip, int? take)
        {
            var jsonResponse = new JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new biz.TabelaPreco();

                // The filter starts empty. Each ID that is present is wrapped in a stub entity
                // carrying only that ID, and an absent ID leaves its property unset.
                var parameters = new PrecoProduto { };
                // For example, tabelaPrecoID given and produtoID null produces a filter with
                // TabelaPreco set and Produto unset.
                if (tabelaPrecoID.HasValue) parameters.TabelaPreco = new TabelaPreco { ID = tabelaPrecoID.Value };
                if (produtoID.HasValue) parameters.Produto = new Produto { ID = produtoID.Value };

                // If the request omits paging values, the call uses skip 0 and take 20.
                var services = biz.GetAllPrecoProduto(parameters, sortExpression, skip ?? 0, take ?? 20);

                jsonResponse.Data = services;

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", services.Count, (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var json = jsonResponse.JsonSerialize();

            return new ContentResult { Content = json, ContentType = "application/json" };
        }


        [HttpPost]
        public ActionResult GetAllPrecoServico(Guid? tabelaPrecoID, Guid? servicoID, string sortExpression, int? skip, int? take)
        {
            var jsonResponse = new JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new biz.TabelaPreco();

                // Mirrors GetAllPrecoProduto with Servico in place of Produto: only the IDs
                // supplied become stub entities on the filter.
                var parameters = new PrecoServico { };
                if (tabelaPrecoID.HasValue) parameters.TabelaPreco = new TabelaPreco { ID = tabelaPrecoID.Value };
                if (servicoID.HasValue) parameters.Servico = new Servico { ID = servicoID.Value };

                // Any exception from building the filter or from this call is reported as Falha
                // below.
                var services = biz.GetAllPrecoServico(parameters, sortExpression, skip ?? 0, take ?? 20);

                jsonResponse.Data = services;

                jsonResponse.Status = JsonResponseStatus.Êxito;
                // The record count comes from the returned collection's Count, so it reflects this
                // page, not a total.
                jsonResponse.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", services.Count, (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var json = jsonResponse.JsonSerialize();

            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        #endregion

        #endregion
    }
}
