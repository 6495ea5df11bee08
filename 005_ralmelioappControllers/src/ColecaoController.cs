/*
 * Serves the collection screens to signed-in users. Four view actions return partial views with no
 * model. Five POST actions each create their own ralmelio.biz.Colecao, call one method on it and
 * return the outcome as JSON. On every POST the flow is the same: start a clock, call the biz
 * method, fill a JsonResponse with status, data and a timing message, serialize it, and send it as
 * an application/json ContentResult. Exceptions from the biz call are caught and reported inside
 * that envelope rather than propagated. The controller has no fields, so nothing is shared between
 * requests.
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
    /// With no roles or users given, the attribute only demands an authenticated user; it applies
    /// to every action here, the partial views included, and MVC rejects anonymous requests before
    /// any action body runs.
    /// </summary>
    [Authorize()]
    public class ColecaoController : Controller
    {
        /// <summary>
        /// No verb attribute, so any HTTP method reaches it; the view is looked up by the action
        /// name and rendered without a layout, and since no model is passed it gets no record data
        /// from this action.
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
        /// The id is model-bound from the request; if it is missing or not a valid Guid, binding
        /// fails before this method runs, so that error never reaches the catch below and is not
        /// wrapped in the JSON envelope.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            JsonResponse arJsonResponse = new JsonResponse();
            string strResponse;
            try
            {
                // Wall-clock time around the whole biz call; the elapsed seconds are formatted
                // with N2, so 0.1234 s becomes "0.12 segundos.", with the current culture's
                // decimal separator.
                DateTime initialTime = System.DateTime.Now;
                ralmelio.biz.Colecao biz = new ralmelio.biz.Colecao();

                arJsonResponse.Data = biz.Get(id);

                arJsonResponse.Status = JsonResponseStatus.Êxito;
                arJsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - initialTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                // A failure still ends in a normal 200 response with a JSON body, so callers must
                // read Status rather than the HTTP code; the exception object itself is attached,
                // so whatever JsonSerialize writes of it goes to the client.
                arJsonResponse.Status = JsonResponseStatus.Falha;
                arJsonResponse.Message = ex.Message;
                arJsonResponse.Exception = ex;
            }

            strResponse = arJsonResponse.JsonSerialize();

            // The serialized string is written as-is with the JSON content type; ContentResult
            // leaves the status code at its default of 200.
            return new ContentResult()
            {
                Content = strResponse,
                ContentType = "application/json"
            };
        }

        /// <summary>
        /// Only paging gets defaults here: a null skip becomes 0 and a null take becomes 20, so
        /// skip=40 with take omitted calls biz.GetAll(..., 40, 20). The other filters, nulls
        /// included, are forwarded unchanged.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(string chaves, bool? ativo, Temporada? temporada,
                                   string sortExpression, int? skip, int? take)
        {

            JsonResponse arJsonResponse = new JsonResponse();
            string strResponse;
            try
            {
                DateTime initialTime = System.DateTime.Now;
                ralmelio.biz.Colecao biz = new ralmelio.biz.Colecao();

                List<ralmelio.entities.Colecao> data;

                data = biz.GetAll(chaves, ativo, temporada, sortExpression, skip.GetValueOrDefault(), take ?? 20);

                arJsonResponse.Data = data;

                arJsonResponse.Status = JsonResponseStatus.Êxito;
                // data.Count is the size of the returned page, not the total number of matches; 20
                // rows in half a second gives "20 registro(s) 0.50 segundos." The total comes from
                // Count with the same filters.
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
        /// Takes the same filters as GetAll but no sort or paging arguments, so a client can pair
        /// it with GetAll to size its pager.
        /// </summary>
        [HttpPost]
        public ActionResult Count(string chaves, bool? ativo, Temporada? temporada)
        {
            JsonResponse arJsonResponse = new JsonResponse();
            string strResponse;
            try
            {
                DateTime initialTime = System.DateTime.Now;
                ralmelio.biz.Colecao biz = new ralmelio.biz.Colecao();

                arJsonResponse.Data = biz.Count(chaves, ativo, temporada);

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
        /// The entity is built by the default model binder from the posted fields, and whatever
        /// biz.Save returns becomes Data.
        /// </summary>
        [HttpPost]
        public ActionResult Save(ralmelio.entities.Colecao item)
        {
            JsonResponse arJsonResponse = new JsonResponse();
            string strResponse;
            try
            {
                DateTime initialTime = System.DateTime.Now;
                ralmelio.biz.Colecao biz = new ralmelio.biz.Colecao();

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
        /// Data is never set here; the outcome shows only in Status and Message.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            JsonResponse arJsonResponse = new JsonResponse();
            string strResponse;
            try
            {
                DateTime initialTime = System.DateTime.Now;
                ralmelio.biz.Colecao biz = new ralmelio.biz.Colecao();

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
