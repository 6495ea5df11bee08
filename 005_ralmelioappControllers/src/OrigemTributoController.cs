/*
 * Serves read-only lookups of OrigemTributo records to authenticated users. Index and Detail
 * render partial views. Get, GetAll and Count each build a fresh ralmelio.biz.OrigemTributo and
 * pass the request arguments straight through to it. They report the outcome in a JsonResponse
 * that is serialized to application/json text. Every POST action follows the same sequence: start
 * a timer, call the business object, then record the result or catch the exception.
 */
using ralmelio.app.Helper;
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// The attribute on the class puts every action behind MVC authentication, including the
    /// partial views.
    /// </summary>
    [Authorize]
    public class OrigemTributoController : Controller
    {
        public ActionResult Index()
        {
            return PartialView();
        }

        /// <summary>
        /// The partial is rendered without a model; record data reaches it only through the POST
        /// actions.
        /// </summary>
        public ActionResult Detail()
        {
            return PartialView();
        }
		
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            var r = new JsonResponse();
            try
            {
                var st = DateTime.Now;
                var bOrigemTributo = new ralmelio.biz.OrigemTributo();
                r.Data = bOrigemTributo.Get(id);
                r.Status = JsonResponseStatus.Êxito;
                // The message reports only the elapsed seconds, to two decimals.
                r.Message = string.Format("{0:N2} segundos.", (DateTime.Now - st).TotalSeconds);
            }
            catch (Exception ex)
            {
                // Any exception from construction or from Get ends up here. Its message becomes
                // the envelope's Message and the exception object is kept in Exception.
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            var text = r.JsonSerialize();
            // Content is returned as raw text with an explicit JSON content type rather than
            // through JsonResult, so the output format is whatever JsonSerialize produces.
            return new ContentResult { Content = text, ContentType = "application/json" };
        }
		
        [HttpPost]
        public ActionResult GetAll(string chaves, OrigemTributo filtro, OrigemTributo filtroDe, OrigemTributo filtroAte, List<OrigemTributo> filtroEm, String sortExpression, int? skip, int? take)
        {
            var r = new JsonResponse();
            try
            {
                var st = DateTime.Now;
                var bOrigemTributo = new ralmelio.biz.OrigemTributo();
                // The filter objects and the filtroEm list are model-bound from posted form or
                // JSON fields and forwarded untouched. Paging defaults to skip 0 and take 20.
                var lista = bOrigemTributo.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip ?? new int(), take ?? 20);
                r.Data = lista;
                r.Status = JsonResponseStatus.Êxito;
                // For example, 7 rows fetched in 0.031 s read "7 registro(s) 0.03 segundos.".
                r.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", lista.Count, (DateTime.Now - st).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            var text = r.JsonSerialize();
            return new ContentResult { Content = text, ContentType = "application/json" };
        }
		
        [HttpPost]
        public ActionResult Count(string chaves, OrigemTributo filtro, OrigemTributo filtroDe, OrigemTributo filtroAte, List<OrigemTributo> filtroEm)
        {
            var r = new JsonResponse();
            try
            {
                var st = DateTime.Now;
                var bOrigemTributo = new ralmelio.biz.OrigemTributo();
                // The same filter arguments as GetAll, with no sort or paging values, so the total
                // matches the filtered list.
                r.Data = bOrigemTributo.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);
                r.Status = JsonResponseStatus.Êxito;
                r.Message = string.Format("{0:N2} segundos.", (DateTime.Now - st).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            var text = r.JsonSerialize();
            return new ContentResult { Content = text, ContentType = "application/json" };
        }
    }
}
