/*
 * Serves the screens and data for GrupoFiscalProduto. Index and Detail return partial views with
 * no model. Get, GetAll and Count accept POST only; each creates a new
 * ralmelio.biz.GrupoFiscalProduto, calls it and reports the result. Each of the three wraps the
 * result the same way: Data holds the result, Status marks success or failure, and Message holds
 * either the elapsed time or the exception text. The serialized result is returned as JSON
 * content, and nothing is kept between requests.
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
    /// Applies to all actions, so even the partial views require a signed-in user.
    /// </summary>
    [Authorize()]
    public class GrupoFiscalProdutoController : Controller
    {
        public ActionResult Index()
        {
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
                var item = new ralmelio.biz.GrupoFiscalProduto();
                // The fully qualified name picks the business class, because the plain
                // GrupoFiscalProduto in this file is the entity type.
                r.Data = item.Get(id);

                r.Status = JsonResponseStatus.Êxito;
                // Timing covers only the business call. A failure skips this line, so Message then
                // holds the exception text instead.
                r.Message = string.Format("{0:N2} segundos.",
                    (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            // A failed call still returns HTTP 200 with the failure shown only in Status. The
            // exception object itself is serialized along with the message.
            var json = r.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost()]
        public ActionResult GetAll(string chaves, GrupoFiscalProduto filtro, GrupoFiscalProduto filtroDe, GrupoFiscalProduto filtroAte, List<GrupoFiscalProduto> filtroEm, string sortExpression, int? skip, int? take)
        {
            var r = new JsonResponse();
            try
            {
                var inicio = DateTime.Now;
                var item = new ralmelio.biz.GrupoFiscalProduto();
                // The four filter objects and the key string pass through unchanged. Paging
                // defaults to skip 0 and take 20 when the client leaves them out.
                var list = item.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip ?? 0, take ?? 20);
                r.Data = list;

                r.Status = JsonResponseStatus.Êxito;
                // Example: 20 rows in 0.034 s is written as "20 registro(s) 0.03 segundos." The N
                // formats round to the stated decimals.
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
        public ActionResult Count(string chaves, GrupoFiscalProduto filtro, GrupoFiscalProduto filtroDe, GrupoFiscalProduto filtroAte, List<GrupoFiscalProduto> filtroEm)
        {
            var r = new JsonResponse();
            try
            {
                var inicio = DateTime.Now;
                var item = new ralmelio.biz.GrupoFiscalProduto();
                // Same filters as GetAll with no sort or paging, so a client can work out how many
                // pages there are.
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
