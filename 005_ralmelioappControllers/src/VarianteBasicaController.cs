/*
 * Provides the screens and JSON endpoints for biz.VarianteBasica to authenticated users. Index,
 * Detail, Add and Edit return partial views without models. Get, GetAll, Count, Save and Delete
 * each delegate to a fresh biz.VarianteBasica. Every POST action wraps its single business call in
 * try/catch and fills a new JsonResponse: Êxito with the elapsed seconds on success, or Falha with
 * the exception's message and object. The envelope is then serialized and returned as
 * application/json content, so failures do not surface as HTTP errors.
 */
using System;
using System.Web.Mvc;
using Newtonsoft.Json;

using ralmelio.app.Helper;

using ralmelio.biz;
using ralmelio.entities;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// Anonymous requests are turned away by [Authorize] before any action below runs.
    /// </summary>
    [Authorize]
    public class VarianteBasicaController : Controller
    {
        /// <summary>
        /// These four actions only render the partial view named after the action; the records are
        /// loaded afterwards through the POST endpoints.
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
        /// Returns biz.Get(id) in Data. The time is formatted with N2, so 2.005 s appears as "2.01
        /// segundos." with the culture's decimal mark; the rounding follows .NET formatting.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            var jres = new JsonResponse();

            try
            {
                var dt = DateTime.Now;
                var biz = new biz.VarianteBasica();
                jres.Data = biz.Get(id);
                jres.Status = JsonResponseStatus.Êxito;
                jres.Message = string.Format("{0:N2} segundos.", (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception e)
            {
                jres.Status = JsonResponseStatus.Falha;
                jres.Message = e.Message;
                jres.Exception = e;
            }

            var json = jres.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// A request without paging values uses skip 0 and take 20. One sending skip=60 and take=10
        /// reaches the business layer unchanged as 60 and 10.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(string chaves, bool? ativo, string sortExpression, int? skip, int? take)
        {
            var jres = new JsonResponse();

            try
            {
                var dt = DateTime.Now;
                var biz = new biz.VarianteBasica();
                var lst = biz.GetAll(chaves, ativo, sortExpression, skip ?? 0, take ?? 20);
                jres.Data = lst;
                jres.Status = JsonResponseStatus.Êxito;
                // The record count uses N0, so a page of 10 read in 0.08 s gives "10 registro(s)
                // 0.08 segundos.".
                jres.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", lst.Count, (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception e)
            {
                jres.Status = JsonResponseStatus.Falha;
                jres.Message = e.Message;
                jres.Exception = e;
            }

            var json = jres.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Takes the GetAll filters without sort or paging and returns only the number from
        /// biz.Count.
        /// </summary>
        [HttpPost]
        public ActionResult Count(string chaves, bool? ativo)
        {
            var jres = new JsonResponse();

            try
            {
                var dt = DateTime.Now;
                var biz = new biz.VarianteBasica();
                jres.Data = biz.Count(chaves, ativo);
                jres.Status = JsonResponseStatus.Êxito;
                jres.Message = string.Format("{0:N2} segundos.", (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception e)
            {
                jres.Status = JsonResponseStatus.Falha;
                jres.Message = e.Message;
                jres.Exception = e;
            }

            var json = jres.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Saving is a two-step sequence: Prepare returns the object that replaces item, then Save
        /// stores it and its return value becomes Data. If Prepare throws, Save never runs.
        /// </summary>
        [HttpPost]
        public ActionResult Save(entities.VarianteBasica item)
        {
            var jres = new JsonResponse();

            try
            {
                var dt = DateTime.Now;
                var biz = new biz.VarianteBasica();
                item = biz.Prepare(item);
                jres.Data = biz.Save(item);
                jres.Status = JsonResponseStatus.Êxito;
                jres.Message = string.Format("{0:N2} segundos.", (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception e)
            {
                jres.Status = JsonResponseStatus.Falha;
                jres.Message = e.Message;
                jres.Exception = e;
            }

            var json = jres.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Removes the record with the given id and leaves Data unset; only Status and Message tell
        /// the caller the outcome.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            var jres = new JsonResponse();

            try
            {
                var dt = DateTime.Now;
                var biz = new biz.VarianteBasica();
                biz.Delete(id);
                jres.Status = JsonResponseStatus.Êxito;
                jres.Message = string.Format("{0:N2} segundos.", (DateTime.Now - dt).TotalSeconds);
            }
            catch (Exception e)
            {
                jres.Status = JsonResponseStatus.Falha;
                jres.Message = e.Message;
                jres.Exception = e;
            }

            var json = jres.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }        
    }
}
