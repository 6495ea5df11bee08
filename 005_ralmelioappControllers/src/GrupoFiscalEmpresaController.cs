/*
 * Serves the screens and data for GrupoFiscalEmpresa. Index and Detail return partial views. Three
 * POST actions return JSON: one record by id, a filtered and paged list, and a count. Each JSON
 * action creates a new ralmelio.biz.GrupoFiscalEmpresa, times the call, and fills Status, Data and
 * Message on a JsonResponse, which it serializes into a ContentResult. No state is kept between
 * requests, and no action here saves or deletes.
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
    /// Only authenticated users reach any action in this class, including the views.
    /// </summary>
    [Authorize()]
    public class GrupoFiscalEmpresaController : Controller
    {
        public ActionResult Index()
        {
            // The view name defaults to the action name, and no model is passed, so the page gets
            // its data from the POST actions.
            return PartialView();
        }

        public ActionResult Detail()
        {
            return PartialView();
        }

        [HttpPost()]
        public ActionResult Get(Guid id)
        {
            var r = new JsonResponse();
            try
            {
                var inicio = DateTime.Now;
                var item = new ralmelio.biz.GrupoFiscalEmpresa();
                // The business type is written out in full because the plain name
                // GrupoFiscalEmpresa refers to the entity type imported from ralmelio.entities.
                r.Data = item.Get(id);

                r.Status = JsonResponseStatus.Êxito;
                r.Message = string.Format("{0:N2} segundos.",
                    (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            // The HTTP status stays 200 when the call fails, so callers must check Status. The
            // caught exception object is also put into the response that is serialized.
            var json = r.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost()]
        public ActionResult GetAll(string chaves, GrupoFiscalEmpresa filtro, GrupoFiscalEmpresa filtroDe, GrupoFiscalEmpresa filtroAte, List<GrupoFiscalEmpresa> filtroEm, string sortExpression, int? skip, int? take)
        {
            var r = new JsonResponse();
            try
            {
                var inicio = DateTime.Now;
                var item = new ralmelio.biz.GrupoFiscalEmpresa();
                // A missing skip becomes 0 and a missing take becomes 20, so a request with
                // neither returns the first 20 matches.
                var list = item.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip ?? 0, take ?? 20);
                r.Data = list;

                r.Status = JsonResponseStatus.Êxito;
                // N0 and N2 follow the current culture. For example, 1234 rows in 0.5 s gives
                // "1,234 registro(s) 0.50 segundos." under en-US.
                r.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.",
                    list.Count,
                    (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            var json = r.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost()]
        public ActionResult Count(string chaves, GrupoFiscalEmpresa filtro, GrupoFiscalEmpresa filtroDe, GrupoFiscalEmpresa filtroAte, List<GrupoFiscalEmpresa> filtroEm)
        {
            var r = new JsonResponse();
            try
            {
                var inicio = DateTime.Now;
                var item = new ralmelio.biz.GrupoFiscalEmpresa();
                // Takes the same filter arguments as GetAll but no sort or paging, so it counts
                // all matches rather than one page.
                r.Data = item.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);

                r.Status = JsonResponseStatus.Êxito;
                r.Message = string.Format("{0:N2} segundos.",
                    (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            var json = r.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }
    }
}
