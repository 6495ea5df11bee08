/*
 * Backs the TipoGrade screens. Four actions return model-less partial views, and five POST actions
 * each create a new Biz.TipoGrade, make one call, and return a Helper.JsonResponse serialized as
 * application/json. Each JSON action times its call and sets Status to Êxito with a seconds
 * message, or catches any exception into Status Falha with its message and object. Unlike the
 * contact controller, listing filters by a nullable ativo flag instead of an entity, and Save
 * stores the posted item with no prepare step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ralmelio.biz;
using ralmelio.entities;
using System.Data.SqlClient;
using ralmelio.app.Helper;
using Biz = ralmelio.biz;
using EN = ralmelio.entities;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// Class-level Authorize means every action, views included, requires an authenticated user.
    /// </summary>
    [Authorize]
    public class TipoGradeController : Controller
    {
        /// <summary>
        /// These four view actions carry no HttpPost attribute and answer any verb, returning the
        /// partial view named after the action.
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
        /// A missing or non-Guid id fails during MVC binding, outside the try, so no JsonResponse
        /// is produced.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            var result = new Helper.JsonResponse();
            try
            {
                var startTime = DateTime.Now;
                var biz = new Biz.TipoGrade();
                result.Data = biz.Get(id);
                result.Status = JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - startTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }
            string retorno = result.JsonSerialize();
            return new ContentResult { Content = retorno, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult GetAll(string chaves, bool? ativo, string sortExpression, int? skip, int? take)
        {
            var result = new Helper.JsonResponse();
            try
            {
                var startTime = DateTime.Now;
                var biz = new Biz.TipoGrade();
                // ativo goes through as-is, including null; skip defaults to 0 and take to 20 only
                // when they are null, so skip=40 with no take asks for rows 41 to 60.
                List<EN.TipoGrade> list = biz.GetAll(chaves, ativo, sortExpression, skip ?? 0, take.GetValueOrDefault(20));
                result.Data = list;
                result.Status = JsonResponseStatus.Êxito;
                // For example, 7 rows in 0.05 s gives "7 registro(s) 0.05 segundos." under a
                // dot-decimal culture.
                result.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", list.Count, (DateTime.Now - startTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }
            string retorno = result.JsonSerialize();
            return new ContentResult { Content = retorno, ContentType = "application/json" };
        }

        /// <summary>
        /// Same chaves and ativo filters as GetAll, without sort or paging.
        /// </summary>
        [HttpPost]
        public ActionResult Count(string chaves, bool? ativo)
        {
            var result = new Helper.JsonResponse();
            try
            {
                var startTime = DateTime.Now;
                var biz = new Biz.TipoGrade();
                result.Data = biz.Count(chaves, ativo);
                result.Status = JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - startTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }
            string retorno = result.JsonSerialize();
            return new ContentResult { Content = retorno, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Save(EN.TipoGrade item)
        {
            var result = new Helper.JsonResponse();
            try
            {
                var startTime = DateTime.Now;
                var biz = new Biz.TipoGrade();
                // The posted item goes straight to Save; Data is whatever Save returns.
                result.Data = biz.Save(item);
                result.Status = JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - startTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }
            string retorno = result.JsonSerialize();
            return new ContentResult { Content = retorno, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            var result = new Helper.JsonResponse();
            try
            {
                var startTime = DateTime.Now;
                var biz = new Biz.TipoGrade();
                // No Data is set, so only Status and Message tell the caller the outcome.
                biz.Delete(id);
                result.Status = JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - startTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }
            string retorno = result.JsonSerialize();
            // The status code is left at its default, so a Falha still arrives as HTTP 200 and
            // only the Status field signals failure.
            return new ContentResult { Content = retorno, ContentType = "application/json" };
        }
    }
}
