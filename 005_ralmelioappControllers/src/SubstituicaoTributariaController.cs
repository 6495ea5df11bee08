/*
 * Handles the tax-substitution screens in the same shape as its sibling controller: Index and
 * Detail return partial views, while Get, GetAll and Count run a query through a new
 * biz.SubstituicaoTributaria per request. Each query result, or the caught exception, is wrapped
 * in a JsonResponse with status and timing text and returned as application/json content.
 * Filtering here uses only the active flag and free search keys.
 */
namespace ralmelio.app.Controllers
{
    using static ralmelio.biz.Security;
    using ralmelio.app.Helper;
    using System;
    using System.Web.Mvc;

    /// <summary>
    /// Applies authentication to the whole controller, so anonymous requests reach none of its
    /// actions.
    /// </summary>
    [Authorize]
    public class SubstituicaoTributariaController : Controller
    {

        public ActionResult Index()
        {
            return PartialView();
        }

        public ActionResult Detail()
        {
            return PartialView();
        }

        /// <summary>
        /// Accepts only POST; the id is bound from the request and handed to the biz layer
        /// unchanged.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            var json = new JsonResponse();
            try
            {
                // The timer starts before the biz object is built, so its construction counts
                // toward the reported seconds.
                var inicio = DateTime.Now;
                var biz = new biz.SubstituicaoTributaria();

                json.Data = biz.Get(id);
                json.Status = JsonResponseStatus.Êxito;
                json.Message = string.Format("{0:N2} segundos.", DateTime.Now.Subtract(inicio).TotalSeconds);
            }
            catch (Exception exc)
            {
                // Errors are turned into a Falha envelope, keeping the response a JSON document
                // even when the query throws.
                json.Status = JsonResponseStatus.Falha;
                json.Message = exc.Message;
                json.Exception = exc;
            }
            var jsonResult = json.JsonSerialize();
            return new ContentResult() { Content = jsonResult, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult GetAll(string chaves, bool? ativo, string sortExpression, int? skip, int? take)
        {
            var json = new JsonResponse();
            try
            {
                var inicio = DateTime.Now;
                var biz = new biz.SubstituicaoTributaria();
                // Only Ativo is set on the filter entity; every other property keeps its default.
                var filtro = new entities.SubstituicaoTributaria() { Ativo = ativo, };
                // Without skip and take the query returns records 0 to 19, i.e. skip 0 and take
                // 20.
                var list = biz.GetAll(chaves, filtro, sortExpression, skip ?? 0, take ?? 20);

                json.Data = list;
                json.Status = JsonResponseStatus.Êxito;
                // list.Count is formatted with N0 and the elapsed time with N2, both in the
                // current culture.
                json.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", list.Count, DateTime.Now.Subtract(inicio).TotalSeconds);
            }
            catch (Exception exc)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = exc.Message;
                json.Exception = exc;
            }
            var jsonResult = json.JsonSerialize();
            return new ContentResult() { Content = jsonResult, ContentType = "application/json" };

        }

        [HttpPost]
        public ActionResult Count(string chaves, bool? ativo)
        {
            var json = new JsonResponse();
            try
            {
                var inicio = DateTime.Now;
                var biz = new biz.SubstituicaoTributaria();
                // Builds the same filter as GetAll, so Count and GetAll agree on which records
                // match.
                var filtro = new entities.SubstituicaoTributaria() { Ativo = ativo, };
                json.Data = biz.Count(chaves, filtro);
                json.Status = JsonResponseStatus.Êxito;
                json.Message = string.Format("{0:N2} segundos.", DateTime.Now.Subtract(inicio).TotalSeconds);
            }
            catch (Exception exc)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = exc.Message;
                json.Exception = exc;
            }
            // JsonSerialize produces the text written verbatim as the response body with the JSON
            // content type.
            var jsonResult = json.JsonSerialize();
            return new ContentResult() { Content = jsonResult, ContentType = "application/json" };

        }
    }
}
