/*
 * An MVC controller for the TipoLancamentoCaixa screens, with four actions that return partial
 * views without a model and five POST endpoints that call the biz TipoLancamentoCaixa class. Each
 * endpoint makes a new biz object for the request and times the call with DateTime.Now. It then
 * fills a JsonResponse and writes its serialized text into a ContentResult typed application/json.
 * An exception raised inside the try comes back as a Falha response carrying the exception
 * message, so callers must read Status instead of relying on the HTTP status.
 */
using System;
using ralmelio.app.Helper;
using System.Web.Mvc;
using ralmelio.biz;
using ralmelio.entities;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// Requires an authenticated user for every action in this controller, the views included.
    /// </summary>
    [Authorize]
    public class TipoLancamentocaixaController : Controller
    {
        // GET: TipoLancamentoCaixa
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

        [HttpPost]
        public ActionResult Get(Guid id)
        {
            var json = new JsonResponse();
            try
            {
                var timeStart = DateTime.Now;
                var bizTipoLancamentoCaixa = new ralmelio.biz.TipoLancamentoCaixa();
                json.Data = bizTipoLancamentoCaixa.Get(id);
                json.Status = JsonResponseStatus.Êxito;
                // Elapsed wall time with two decimals in the current culture's number format, for
                // example 1.5 seconds becomes "1.50 segundos." under an invariant-style culture.
                json.Message = string.Format("{0:N2} segundos.", (DateTime.Now - timeStart).TotalSeconds);
            }
            catch (Exception ex)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = ex.Message;
                // The exception object itself is placed in the response, so whatever JsonSerialize
                // emits for it goes out to the client.
                json.Exception = ex;
            }
            // Serialization runs outside the try, so an error while serializing is not turned into
            // a Falha response.
            var jsonResult = json.JsonSerialize();
            return new ContentResult { Content = jsonResult, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult GetAll(string chaves, bool? ativo, string sortExpression, int? skip, int? take)
        {
            var json = new JsonResponse();
            try
            {
                var timeStart = DateTime.Now;
                var bizTipoLancamentoCaixa = new ralmelio.biz.TipoLancamentoCaixa();
                // Only Ativo is set on the filter entity, and the free-text search travels
                // separately as chaves.
                ralmelio.entities.TipoLancamentoCaixa filtro = new ralmelio.entities.TipoLancamentoCaixa { Ativo = ativo };
                // Omitted paging values default to skip 0 and take 20, so a request without them
                // asks for the first 20 records.
                var list = bizTipoLancamentoCaixa.GetAll(chaves, filtro, sortExpression, skip ?? 0, take ?? 20);
                json.Data = list;
                json.Status = JsonResponseStatus.Êxito;
                // list.Count is the number of records in this page, not the total; the Count
                // action gives the total for the same chaves and ativo.
                json.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", list.Count, (DateTime.Now - timeStart).TotalSeconds);
            }
            catch (Exception ex)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = ex.Message;
                json.Exception = ex;
            }
            var jsonResult = json.JsonSerialize();
            return new ContentResult { Content = jsonResult, ContentType = "application/json" };

        }

        [HttpPost]
        public ActionResult Count(string chaves, bool? ativo)
        {
            var json = new JsonResponse();
            try
            {
                var timeStart = DateTime.Now;
                var bizTipoLancamentoCaixa = new ralmelio.biz.TipoLancamentoCaixa();
                // Takes ativo directly rather than a filter entity. Pass the same arguments as
                // GetAll so that page totals agree.
                json.Data = bizTipoLancamentoCaixa.Count(chaves, ativo);
                json.Status = JsonResponseStatus.Êxito;
                json.Message = string.Format("{0:N2} segundos.", (DateTime.Now - timeStart).TotalSeconds);
            }
            catch (Exception ex)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = ex.Message;
                json.Exception = ex;
            }
            var jsonResult = json.JsonSerialize();
            return new ContentResult { Content = jsonResult, ContentType = "application/json" };

        }

        [HttpPost]
        public ActionResult Save(ralmelio.entities.TipoLancamentoCaixa item)
        {
            var json = new JsonResponse();
            try
            {
                var timeStart = DateTime.Now;
                var bizTipoLancamentoCaixa = new ralmelio.biz.TipoLancamentoCaixa();
                // Prepare's result replaces item, so Save receives whatever Prepare changed or
                // returned.
                item = bizTipoLancamentoCaixa.Prepare(item);
                json.Data = bizTipoLancamentoCaixa.Save(item);
                json.Status = JsonResponseStatus.Êxito;
                json.Message = string.Format("{0:N2} segundos.", (DateTime.Now - timeStart).TotalSeconds);
            }
            catch (Exception ex)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = ex.Message;
                json.Exception = ex;
            }
            var jsonResult = json.JsonSerialize();
            return new ContentResult { Content = jsonResult, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            var json = new JsonResponse();
            try
            {
                var timeStart = DateTime.Now;
                var bizTipoLancamentoCaixa = new ralmelio.biz.TipoLancamentoCaixa();
                // Delete's result is not used, so Data stays unset on success and only Status and
                // Message are sent.
                bizTipoLancamentoCaixa.Delete(id);
                json.Status = JsonResponseStatus.Êxito;
                json.Message = string.Format("{0:N2} segundos.", (DateTime.Now - timeStart).TotalSeconds);
            }
            catch (Exception ex)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = ex.Message;
                json.Exception = ex;
            }
            var jsonResult = json.JsonSerialize();
            return new ContentResult { Content = jsonResult, ContentType = "application/json" };
        }

    }
}
