/*
 * Exposes ralmelio.biz.NCM through two view-only actions and three POST actions, all for
 * authenticated users. Each POST action builds a new ralmelio.biz.NCM, times one call and returns
 * a JsonResponse marked Êxito or Falha.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ralmelio.app.Helper;
using ralmelio.entities;
using ralmelio.analytics;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class NCMController : Controller
    {
        public ActionResult Index()
        {
            return PartialView();
        }

        /// <summary>
        /// Detail, like Index, returns its view as partial markup with no model.
        /// </summary>
        public ActionResult Detail()
        {
            return PartialView();
        }

        [HttpPost]
        public ActionResult Get(Guid id)
        {
            JsonResponse jsonResponse = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                ralmelio.biz.NCM nCMBiz = new ralmelio.biz.NCM();

                jsonResponse.Data = nCMBiz.Get(id);

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = e.Message;
                jsonResponse.Exception = e;
            }

            string jsonString = jsonResponse.JsonSerialize();

            return new ContentResult { Content = jsonString, ContentType = "application/json" };
        }

        /// <summary>
        /// Besides the search text and filtro, three more filters are bound from the posted data:
        /// filtroDe, filtroAte and the list filtroEm. All are passed unchanged, in that order, to
        /// the business GetAll, followed by the sort text and paging values.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(string chaves, NCM filtro, NCM filtroDe, NCM filtroAte, List<NCM> filtroEm, string sortExpression, int? skip, int? take)
        {
            JsonResponse jsonResponse = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                ralmelio.biz.NCM nCMBiz = new ralmelio.biz.NCM();
                // Null skip becomes 0 and null take becomes 20, so posting skip=20 with no take
                // passes (20, 20), while posting neither passes (0, 20).
                List<NCM> lista = nCMBiz.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip.GetValueOrDefault(), take ?? 20);

                jsonResponse.Data = lista;

                jsonResponse.Status = JsonResponseStatus.Êxito;
                // The count in Message is the length of the list returned for this call, not a
                // total across pages.
                jsonResponse.Message = String.Format("{0:N0} registro(s) {1:N2} segundos.", lista.Count, (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = e.Message;
                jsonResponse.Exception = e;
            }

            string jsonString = jsonResponse.JsonSerialize();

            return new ContentResult { Content = jsonString, ContentType = "application/json" };
        }

        /// <summary>
        /// Takes the same five filter arguments as GetAll, without sort or paging, and returns the
        /// business Count result in Data.
        /// </summary>
        [HttpPost]
        public ActionResult Count(string chaves, NCM filtro, NCM filtroDe, NCM filtroAte, List<NCM> filtroEm)
        {
            JsonResponse jsonResponse = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                ralmelio.biz.NCM nCMBiz = new ralmelio.biz.NCM();

                jsonResponse.Data = nCMBiz.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = e.Message;
                jsonResponse.Exception = e;
            }

            string jsonString = jsonResponse.JsonSerialize();

            return new ContentResult { Content = jsonString, ContentType = "application/json" };
        }

    }
}
