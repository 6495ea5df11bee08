/*
 * Serves the CentroCusto screens: four GET actions return partial views, and five POST actions
 * read one record, list a page of records, count them, save one or delete one through a new
 * ralmelio.biz.CentroCusto created for each request. Every POST action follows the same sequence:
 * start a timer, call the business object, mark the JsonResponse as Êxito with the elapsed seconds
 * (or, on any exception, as Falha with the message and exception), then serialize it and return
 * the text as application/json. No state is kept between actions or requests.
 */
using ralmelio.app.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ralmelio.entities;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// AuthorizeAttribute on the class covers every action, so MVC refuses unauthenticated requests
    /// before any action code runs.
    /// </summary>
    [Authorize]
    public class CentroCustoController : Controller
    {
        /// <summary>
        /// Index, Detail, Add and Edit only render the partial view named after the action, with no
        /// model and without a layout page.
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
        /// Only POST requests reach this action. The id is a non-nullable Guid, so if it is
        /// missing, MVC fails while binding parameters, before the try block, and no JsonResponse
        /// is produced.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            JsonResponse JsonResponse = new JsonResponse();

            try
            {
                // DateTime.Now is read here and again when the message is built, so the reported
                // time covers only the business call.
                DateTime InitTime = DateTime.Now;

                ralmelio.biz.CentroCusto Biz = new ralmelio.biz.CentroCusto();

                JsonResponse.Data = Biz.Get(id);

                JsonResponse.Status = JsonResponseStatus.Êxito;
                // N2 uses the current culture and two decimals: an elapsed 0.1234 s reads "0.12
                // segundos." under an English culture.
                JsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - InitTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                // Any exception from the business layer ends up here. Data keeps its initial value
                // because the assignment above never completed, so the client must check Status.
                JsonResponse.Status = JsonResponseStatus.Falha;
                JsonResponse.Message = ex.Message;
                JsonResponse.Exception = ex;
            }

            // Serialization sits after the try/catch, so success and failure replies both pass
            // through it, but an exception thrown by JsonSerialize itself is not caught.
            var json = JsonResponse.JsonSerialize();
            // ContentResult sends the serialized string unchanged with a JSON content type, so MVC
            // does not serialize the object a second time.
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// All parameters are optional. The chaves, filtro and sortExpression values reach the
        /// business layer as bound.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(string chaves = null
                                  ,CentroCusto filtro = null
                                  ,string sortExpression = null
                                  ,int? skip = null
                                  ,int? take = null)
        {
            JsonResponse JsonResponse = new JsonResponse();

            try
            {
                DateTime InitTime = DateTime.Now;

                ralmelio.biz.CentroCusto Biz = new ralmelio.biz.CentroCusto();

                // Paging defaults: a null skip becomes 0 and a null take becomes 20, so a post
                // with only skip=40 passes 40 and 20. An explicit take of 0 stays 0, because ??
                // replaces only null.
                var Result = Biz.GetAll(chaves
                                       ,filtro
                                       ,sortExpression
                                       ,skip.GetValueOrDefault(0)
                                       ,take ?? 20);

                JsonResponse.Data = Result;

                JsonResponse.Status = JsonResponseStatus.Êxito;
                // Result.Count is the size of the returned page. N0 adds group separators, so 1234
                // records read "1,234 registro(s)" under an English culture.
                JsonResponse.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", Result.Count, (DateTime.Now - InitTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                JsonResponse.Status = JsonResponseStatus.Falha;
                JsonResponse.Message = ex.Message;
                JsonResponse.Exception = ex;
            }

            var json = JsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Takes the same chaves and filtro as GetAll but no sorting or paging, so the total can be
        /// requested alongside a page.
        /// </summary>
        [HttpPost]
        public ActionResult Count(string chaves = null
                                 ,CentroCusto filtro = null)
        {
            JsonResponse JsonResponse = new JsonResponse();

            try
            {
                DateTime InitTime = DateTime.Now;

                ralmelio.biz.CentroCusto Biz = new ralmelio.biz.CentroCusto();

                JsonResponse.Data = Biz.Count(chaves
                                             ,filtro);

                JsonResponse.Status = JsonResponseStatus.Êxito;
                JsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - InitTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                JsonResponse.Status = JsonResponseStatus.Falha;
                JsonResponse.Message = ex.Message;
                JsonResponse.Exception = ex;
            }

            var json = JsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Save(CentroCusto item)
        {
            JsonResponse JsonResponse = new JsonResponse();

            try
            {
                DateTime InitTime = DateTime.Now;

                ralmelio.biz.CentroCusto Biz = new ralmelio.biz.CentroCusto();

                // Whatever Biz.Save returns becomes Data. The controller does no validation of its
                // own, so the item reaches the business layer exactly as the model binder built
                // it.
                JsonResponse.Data = Biz.Save(item);

                JsonResponse.Status = JsonResponseStatus.Êxito;

                JsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - InitTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                JsonResponse.Status = JsonResponseStatus.Falha;
                JsonResponse.Message = ex.Message;
                JsonResponse.Exception = ex;
            }

            var json = JsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            JsonResponse JsonResponse = new JsonResponse();

            try
            {
                DateTime InitTime = DateTime.Now;

                ralmelio.biz.CentroCusto Biz = new ralmelio.biz.CentroCusto();

                // Nothing is returned, so a successful reply carries only Status and the timing
                // message.
                Biz.Delete(id);

                JsonResponse.Status = JsonResponseStatus.Êxito;

                JsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - InitTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                JsonResponse.Status = JsonResponseStatus.Falha;
                JsonResponse.Message = ex.Message;
                JsonResponse.Exception = ex;
            }

            var json = JsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }
    }
}
