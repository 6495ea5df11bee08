/*
 * Drives the grade screens for authenticated users. Four partial views render without a model, and
 * six POST actions each use a fresh ralmelio.biz.Grade and answer with a serialized JsonResponse.
 * Filtering differs from the sibling controllers: GetAll and Count take a whole Grade entity as
 * the filter, bound from the posted fields. Save runs Prepare and then Save on the same biz
 * instance, and only PrepareNewPosicao sets Credentials. Any exception from these calls becomes a
 * Falha envelope with HTTP 200.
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
    /// All actions below, views included, require an authenticated user of any role.
    /// </summary>
    [Authorize()]
    public class GradeController : Controller
    {
        /// <summary>
        /// No verb attribute; the partial view named after the action renders without a layout and
        /// with a null model.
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
        /// A missing or malformed id fails in MVC model binding, before the try, so it is not
        /// reported in the JSON envelope.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            JsonResponse arJsonResponse = new JsonResponse();
            string strResponse;
            try
            {
                DateTime initialTime = System.DateTime.Now;
                ralmelio.biz.Grade biz = new ralmelio.biz.Grade();

                arJsonResponse.Data = biz.Get(id);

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
        /// The posted Grade is bound from the form. The call goes through the biz object's Posicao
        /// member rather than the Grade biz itself, and the instance is created with the current
        /// user's credentials so that member works on a credentialed object.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewPosicao(ralmelio.entities.Grade item)
        {
            JsonResponse arJsonResponse = new JsonResponse();
            string strResponse;
            try
            {
                DateTime initialTime = System.DateTime.Now;
                ralmelio.biz.Grade biz = new ralmelio.biz.Grade()
                {
                    Credentials = User.GetCredentials()
                };

                arJsonResponse.Data = biz.Posicao.PrepareNew(item);

                arJsonResponse.Status = JsonResponseStatus.Êxito;
                // Elapsed time covers only the PrepareNew call, printed with two decimals: 0.2 s
                // becomes "0.20 segundos."
                arJsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - initialTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                // Failures keep HTTP 200; Status, the exception message and the exception object
                // carry the error to the client.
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
        /// Here filtro is a whole Grade entity built by the default model binder from whichever
        /// posted fields match its properties; unmatched properties keep their defaults. How each
        /// one is applied is left to biz.GetAll.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(string chaves, ralmelio.entities.Grade filtro,
                                   string sortExpression, int? skip, int? take)
        {

            JsonResponse arJsonResponse = new JsonResponse();
            string strResponse;
            try
            {
                DateTime initialTime = System.DateTime.Now;
                ralmelio.biz.Grade biz = new ralmelio.biz.Grade();

                List<ralmelio.entities.Grade> data;

                // Paging defaults apply: skip becomes 0 and take 20 when absent, so posting only
                // chaves fetches the first 20 rows.
                data = biz.GetAll(chaves, filtro, sortExpression, skip.GetValueOrDefault(), take ?? 20);

                arJsonResponse.Data = data;

                arJsonResponse.Status = JsonResponseStatus.Êxito;
                // The count is this page's length; a full page at the default take reads "20
                // registro(s)" with the elapsed seconds after it.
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
        /// This takes the same chaves and filtro as GetAll without sort or paging, so identical
        /// posts give the total behind a page.
        /// </summary>
        [HttpPost]
        public ActionResult Count(string chaves, ralmelio.entities.Grade filtro)
        {
            JsonResponse arJsonResponse = new JsonResponse();
            string strResponse;
            try
            {
                DateTime initialTime = System.DateTime.Now;
                ralmelio.biz.Grade biz = new ralmelio.biz.Grade();

                arJsonResponse.Data = biz.Count(chaves, filtro);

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
        /// Save works in two steps on one biz instance: Prepare runs first, and its result replaces
        /// item, so Save persists the prepared entity rather than the raw post. If Prepare throws,
        /// Save never runs and the client gets a Falha envelope.
        /// </summary>
        [HttpPost]
        public ActionResult Save(ralmelio.entities.Grade item)
        {
            JsonResponse arJsonResponse = new JsonResponse();
            string strResponse;
            try
            {
                DateTime initialTime = System.DateTime.Now;
                ralmelio.biz.Grade biz = new ralmelio.biz.Grade();

                item = biz.Prepare(item);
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
        /// Success carries only Status and the timing Message; Data is left unset.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            JsonResponse arJsonResponse = new JsonResponse();
            string strResponse;
            try
            {
                DateTime initialTime = System.DateTime.Now;
                ralmelio.biz.Grade biz = new ralmelio.biz.Grade();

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
