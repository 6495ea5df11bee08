/*
 * Serves read-only endpoints for GrupoFiscalOperacao records to an authenticated client. Two GET
 * actions return partial views. Three POST actions each create a new
 * ralmelio.biz.GrupoFiscalOperacao and call it. Each POST action wraps its result in a
 * JsonResponse envelope: on success it sets Êxito, the data and an elapsed-time message; on any
 * exception it sets Falha, the exception message and the exception object. The envelope is then
 * written out as application/json text. Nothing is kept between requests, so the actions can be
 * called in any order.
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
    /// Applies to every action in the class, so MVC's authorization filter rejects unauthenticated
    /// requests before any action body runs.
    /// </summary>
    [Authorize]
    public class GrupoFiscalOperacaoController : Controller
    {
        /// <summary>
        /// Returns the partial view that matches the action name, with no model; the client then
        /// loads its data through the POST actions.
        /// </summary>
        public ActionResult Index()
        {
            return PartialView();
        }

        public ActionResult Detail()
        {
            return PartialView();
        }
		
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            // A local envelope, so success and failure travel in the same shape.
            var r = new JsonResponse();
            try
            {
                // Timing starts before the business object is built, so its construction counts
                // toward the reported seconds.
                var st = DateTime.Now;
                var bGrupoFiscalOperacao = new ralmelio.biz.GrupoFiscalOperacao();
                r.Data = bGrupoFiscalOperacao.Get(id);
                r.Status = JsonResponseStatus.Êxito;
                // The elapsed time uses two decimals in the current culture; for example, a 0.4567
                // s call reads "0.46 segundos.".
                r.Message = string.Format("{0:N2} segundos.", (DateTime.Now - st).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            // Serialization happens after the try block, so a failure envelope is returned like a
            // success one. The ContentResult keeps its default 200 status in both cases, so
            // callers must check Status rather than the HTTP code.
            var text = r.JsonSerialize();
            return new ContentResult { Content = text, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult GetAll(string chaves, GrupoFiscalOperacao filtro, GrupoFiscalOperacao filtroDe, GrupoFiscalOperacao filtroAte, List<GrupoFiscalOperacao> filtroEm, String sortExpression, int? skip, int? take)
        {
            var r = new JsonResponse();
            try
            {
                var st = DateTime.Now;
                var bGrupoFiscalOperacao = new ralmelio.biz.GrupoFiscalOperacao();
                // new int() is 0, so a request without paging values passes skip 0 and take 20 to
                // the business call.
                var lista = bGrupoFiscalOperacao.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip ?? new int(), take ?? 20);
                r.Data = lista;
                r.Status = JsonResponseStatus.Êxito;
                // N0 adds group separators and no decimals; for example, 1500 rows in 0.25 s read
                // "1,500 registro(s) 0.25 segundos." in an en-US culture.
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
        public ActionResult Count(string chaves, GrupoFiscalOperacao filtro, GrupoFiscalOperacao filtroDe, GrupoFiscalOperacao filtroAte, List<GrupoFiscalOperacao> filtroEm)
        {
            var r = new JsonResponse();
            try
            {
                var st = DateTime.Now;
                var bGrupoFiscalOperacao = new ralmelio.biz.GrupoFiscalOperacao();
                // Data is whatever Count returns, passed through unchanged.
                r.Data = bGrupoFiscalOperacao.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);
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
