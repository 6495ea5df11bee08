/*
 * Serves the composition screens to authenticated users. It pairs four partial-view actions, which
 * pass no model, with five POST actions that delegate to a new ralmelio.biz.Composicao. Each POST
 * action times one biz call and records Êxito or Falha with a message in a JsonResponse. It then
 * returns the serialized envelope as an application/json ContentResult. Thrown exceptions are
 * turned into a Falha envelope instead of escaping. A fresh biz object is created per action, so
 * no state carries across calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ralmelio.app.Helper;
using ralmelio.entities;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// Every action here, views and JSON alike, requires a signed-in user; the attribute names no
    /// roles, so any authenticated identity passes.
    /// </summary>
    [Authorize()]
    public class ComposicaoController : Controller
    {
        /// <summary>
        /// Any HTTP verb is accepted; the partial view matching the action name is rendered without
        /// a layout and receives a null model.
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

        /// <summary>
        /// A missing or malformed Guid fails in model binding before the try block, so the client
        /// gets MVC's error rather than a Falha envelope.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            JsonResponse arJsonResponse = new JsonResponse();
            string strResponse;
            try
            {
                DateTime initialTime = System.DateTime.Now;
                ralmelio.biz.Composicao biz = new ralmelio.biz.Composicao();

                arJsonResponse.Data = biz.Get(id);

                arJsonResponse.Status = JsonResponseStatus.Êxito;
                // The timing covers only the biz call; elapsed seconds print with two decimals,
                // for example 1.5 s becomes "1.50 segundos."
                arJsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - initialTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                // Errors are reported in the body with HTTP 200, so clients must branch on Status;
                // the message and the exception itself travel in the envelope.
                arJsonResponse.Status = JsonResponseStatus.Falha;
                arJsonResponse.Message = ex.Message;
                arJsonResponse.Exception = ex;
            }

            strResponse = arJsonResponse.JsonSerialize();

            return new ContentResult()
            {
                Content = strResponse,
                ContentType = "application/json"
            };
        }

        /// <summary>
        /// There is no season filter here, unlike the collection controller, and chaves, ativo and
        /// sortExpression go through untouched. Paging defaults to skip 0 and take 20 when absent,
        /// so an empty request asks the biz layer for the first 20 rows.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(string chaves, bool? ativo, string sortExpression, int? skip, int? take)
        {

            JsonResponse arJsonResponse = new JsonResponse();
            string strResponse;
            try
            {
                DateTime initialTime = System.DateTime.Now;
                ralmelio.biz.Composicao biz = new ralmelio.biz.Composicao();

                List<ralmelio.entities.Composicao> data;

                data = biz.GetAll(chaves, ativo, sortExpression, skip.GetValueOrDefault(), take ?? 20);

                arJsonResponse.Data = data;

                arJsonResponse.Status = JsonResponseStatus.Êxito;
                // The count is of the page returned, formatted N0 with culture grouping, so 1234
                // rows shows as "1,234" under an English culture.
                arJsonResponse.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", data.Count, (System.DateTime.Now - initialTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                arJsonResponse.Status = JsonResponseStatus.Falha;
                arJsonResponse.Message = ex.Message;
                arJsonResponse.Exception = ex;
            }

            strResponse = arJsonResponse.JsonSerialize();

            return new ContentResult()
            {
                Content = strResponse,
                ContentType = "application/json"
            };
        }

        /// <summary>
        /// Filters mirror GetAll minus sorting and paging, giving the total a pager needs for the
        /// same chaves and ativo.
        /// </summary>
        [HttpPost]
        public ActionResult Count(string chaves, bool? ativo)
        {
            JsonResponse arJsonResponse = new JsonResponse();
            string strResponse;
            try
            {
                DateTime initialTime = System.DateTime.Now;
                ralmelio.biz.Composicao biz = new ralmelio.biz.Composicao();

                arJsonResponse.Data = biz.Count(chaves, ativo);

                arJsonResponse.Status = JsonResponseStatus.Êxito;
                arJsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - initialTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                arJsonResponse.Status = JsonResponseStatus.Falha;
                arJsonResponse.Message = ex.Message;
                arJsonResponse.Exception = ex;
            }

            strResponse = arJsonResponse.JsonSerialize();

            return new ContentResult()
            {
                Content = strResponse,
                ContentType = "application/json"
            };
        }

        /// <summary>
        /// The posted fields are bound into a Composicao by the default binder, which sets only the
        /// properties present in the request; the biz result is returned as Data.
        /// </summary>
        [HttpPost]
        public ActionResult Save(ralmelio.entities.Composicao item)
        {
            JsonResponse arJsonResponse = new JsonResponse();
            string strResponse;
            try
            {
                DateTime initialTime = System.DateTime.Now;
                ralmelio.biz.Composicao biz = new ralmelio.biz.Composicao();

                arJsonResponse.Data = biz.Save(item);

                arJsonResponse.Status = JsonResponseStatus.Êxito;
                arJsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - initialTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                arJsonResponse.Status = JsonResponseStatus.Falha;
                arJsonResponse.Message = ex.Message;
                arJsonResponse.Exception = ex;
            }

            strResponse = arJsonResponse.JsonSerialize();

            return new ContentResult()
            {
                Content = strResponse,
                ContentType = "application/json"
            };
        }

        /// <summary>
        /// Only Status and Message are filled on success; Data stays unset.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            JsonResponse arJsonResponse = new JsonResponse();
            string strResponse;
            try
            {
                DateTime initialTime = System.DateTime.Now;
                ralmelio.biz.Composicao biz = new ralmelio.biz.Composicao();

                biz.Delete(id);

                arJsonResponse.Status = JsonResponseStatus.Êxito;
                arJsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - initialTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                arJsonResponse.Status = JsonResponseStatus.Falha;
                arJsonResponse.Message = ex.Message;
                arJsonResponse.Exception = ex;
            }

            strResponse = arJsonResponse.JsonSerialize();

            return new ContentResult()
            {
                Content = strResponse,
                ContentType = "application/json"
            };
        }

    }
}
