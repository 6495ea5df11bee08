/*
 * Serves the SerieNF screens in the same shape as PedidoAtacadoController. It has four model-less
 * partial views and five POST-only actions that call the business-layer SerieNF. Each action wraps
 * the result, a status and a timing message in a JsonResponse. Lists are filtered by search text
 * and a nullable ativo flag rather than entity filter objects. Save runs Prepare on the posted
 * item before saving it. No action sets credentials or keeps state between requests.
 */
using ralmelio.app.Helper;
using ralmelio.biz;
using System;
using System.Web.Mvc;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// Every action, views included, requires an authenticated user. Unqualified SerieNF is the
    /// ralmelio.biz type, while Save's parameter names ralmelio.entities.SerieNF in full.
    /// </summary>
    [Authorize]
    public class SerieNFController : Controller
    {
        #region Views

        public ActionResult Index()
        {
            // Renders the partial view named after the action, with no model or layout; the other
            // three views work the same way.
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

        #endregion Views

        #region CRUD

        /// <summary>
        /// Obtém SerieNF.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            // A missing or unparseable id fails MVC binding of the non-nullable Guid before this
            // body runs, so that error is not wrapped in the JSON envelope.
            var response = new JsonResponse();
            string json;

            try
            {
                var ini = DateTime.Now;

                var biz = new SerieNF();
                response.Data = biz.Get(id);

                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - ini).TotalSeconds);
            }
            catch (Exception e)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = e.Message;
                response.Exception = e;
            }

            // Built after the try on both paths with the default HTTP status, so callers must read
            // Status in the JSON to detect a failure.
            json = response.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Obtém lista de SerieNF.
        /// </summary>
        /// <param name="chaves">Informações da pesquisa</param>
        /// <param name="ativo">Se ativo, informar 1 (default: ambos)</param>
        /// <param name="sortExpression">Ordenação</param>
        /// <param name="skip">Qtd a pular</param>
        /// <param name="take">Qtd a retornar</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult GetAll(string chaves, bool? ativo, string sortExpression, int? skip, int? take)
        {
            var response = new JsonResponse();
            string json;

            try
            {
                var ini = DateTime.Now;

                var biz = new SerieNF();
                // ativo is passed as received, so null reaches the business layer untouched; skip
                // and take fall back to 0 and 20, giving the first 20 rows when omitted.
                var resultado = biz.GetAll(chaves, ativo, sortExpression, skip ?? 0, take ?? 20);
                response.Data = resultado;

                response.Status = JsonResponseStatus.Êxito;
                // Counts only the rows in the returned page; with 20 rows found in 0.046 s the
                // message reads 20 registro(s) 0.05 segundos, with separators following the
                // current culture.
                response.Message = String.Format("{0:N0} registro(s) {1:N2} segundos.", resultado.Count, (DateTime.Now - ini).TotalSeconds);
            }
            catch (Exception e)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = e.Message;
                response.Exception = e;
            }

            json = response.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Conta SerieNF.
        /// </summary>
        /// <param name="chaves">Informações da pesquisa</param>
        /// <param name="ativo">Se ativo, informar 1 (default: ambos)</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Count(string chaves, bool? ativo)
        {
            var response = new JsonResponse();
            string json;

            try
            {
                var ini = DateTime.Now;

                var biz = new SerieNF();
                // Uses the same chaves and ativo as GetAll but no sort or paging, so Data is a
                // count over all matches.
                response.Data = biz.Count(chaves, ativo);

                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - ini).TotalSeconds);
            }
            catch (Exception e)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = e.Message;
                response.Exception = e;
            }

            json = response.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Grava SerieNF.
        /// </summary>
        /// <param name="item">Objeto a ser gravado.</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Save(ralmelio.entities.SerieNF item)
        {
            var response = new JsonResponse();
            string json;

            try
            {
                var ini = DateTime.Now;

                var biz = new SerieNF();
                // Prepare's return value replaces item before Save, so Save sees whatever Prepare
                // changed or produced; an exception from either call ends in a Falha response.
                item = biz.Prepare(item);
                response.Data = biz.Save(item);

                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - ini).TotalSeconds);
            }
            catch (Exception e)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = e.Message;
                response.Exception = e;
            }

            json = response.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Exclui SerieNF.
        /// </summary>
        /// <param name="id">Chave do objeto.</param>
        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            var response = new JsonResponse();
            string json;

            try
            {
                var ini = DateTime.Now;

                var biz = new SerieNF();
                // No Data is set here; Status and Message alone report the outcome.
                biz.Delete(id);

                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - ini).TotalSeconds);
            }
            catch (Exception e)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = e.Message;
                response.Exception = e;
            }

            json = response.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        #endregion CRUD
    }
}
