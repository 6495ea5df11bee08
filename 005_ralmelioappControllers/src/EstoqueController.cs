/*
 * Handles Estoque data through one Index partial view and five POST actions that read, list,
 * count, save and delete records, each using a fresh ralmelio.biz.Estoque. Listing and counting
 * take a FaixaQuantidades object next to chaves and filtro and hand all three to the business
 * layer unchanged. Each POST action times its business call, then fills the JsonResponse with
 * Êxito and the elapsed seconds, or with Falha, the exception message and the exception, and
 * returns it as an application/json string.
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
    /// Every action requires an authenticated user because AuthorizeAttribute is applied at class
    /// level.
    /// </summary>
    [Authorize]
    public class EstoqueController : Controller
    {
        /// <summary>
        /// Index is the only view action here. It renders the partial view of the same name without
        /// a model.
        /// </summary>
        public ActionResult Index()
        {
            return PartialView();
        }

        /// <summary>
        /// The non-nullable Guid has to bind before the try block runs, so a request without a
        /// usable id fails inside MVC and gets no JsonResponse.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            JsonResponse JsonResponse = new JsonResponse();

            try
            {
                // Start of the timing window reported in Message. It covers constructing the
                // business object and the Get call.
                DateTime InitTime = DateTime.Now;

                ralmelio.biz.Estoque Biz = new ralmelio.biz.Estoque();

                JsonResponse.Data = Biz.Get(id);

                JsonResponse.Status = JsonResponseStatus.Êxito;
                // The elapsed seconds are shown with two decimals in the current culture, for
                // example 1.5 s as "1.50 segundos.".
                JsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - InitTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                // Data is not set on failure, so the reply carries Status Falha, the message and
                // the exception.
                JsonResponse.Status = JsonResponseStatus.Falha;
                JsonResponse.Message = ex.Message;
                JsonResponse.Exception = ex;
            }

            var json = JsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// faixaQuantidades is bound from the posted fields like filtro and is forwarded untouched.
        /// Sorting and paging follow the same defaults as the other listings.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(string chaves = null
                                  ,Estoque filtro = null
                                  ,FaixaQuantidades faixaQuantidades = null
                                  ,string sortExpression = null
                                  ,int? skip = null
                                  ,int? take = null)
        {
            JsonResponse JsonResponse = new JsonResponse();

            try
            {
                DateTime InitTime = DateTime.Now;

                ralmelio.biz.Estoque Biz = new ralmelio.biz.Estoque();

                // Arguments are positional and must stay in this order. A null take becomes 20 and
                // a null skip becomes 0, so take=50 with no skip passes 0 and 50.
                var Result = Biz.GetAll(chaves
                                       ,filtro
                                       ,faixaQuantidades
                                       ,sortExpression
                                       ,skip.GetValueOrDefault(0)
                                       ,take ?? 20);

                JsonResponse.Data = Result;

                JsonResponse.Status = JsonResponseStatus.Êxito;
                // Result.Count reflects the page returned, at most take records, not the full
                // total.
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
        /// Count accepts the same three filters as GetAll, so a client can send one filter set to
        /// both actions and get a page together with its total.
        /// </summary>
        [HttpPost]
        public ActionResult Count(string chaves = null
                                 ,Estoque filtro = null
                                 ,FaixaQuantidades faixaQuantidades = null)
        {
            JsonResponse JsonResponse = new JsonResponse();

            try
            {
                DateTime InitTime = DateTime.Now;

                ralmelio.biz.Estoque Biz = new ralmelio.biz.Estoque();

                JsonResponse.Data = Biz.Count(chaves
                                             ,filtro
                                             ,faixaQuantidades);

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
        public ActionResult Save(Estoque item)
        {
            JsonResponse JsonResponse = new JsonResponse();

            try
            {
                DateTime InitTime = DateTime.Now;

                ralmelio.biz.Estoque Biz = new ralmelio.biz.Estoque();

                // The return value of Biz.Save is passed to the client unchanged as Data.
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

                ralmelio.biz.Estoque Biz = new ralmelio.biz.Estoque();

                // Delete produces no data, so a successful reply carries only Status and the
                // timing text.
                Biz.Delete(id);

                JsonResponse.Status = JsonResponseStatus.Êxito;

                JsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - InitTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                JsonResponse.Status = JsonResponseStatus.Falha;
                JsonResponse.Message = ex.Message;
                // The exception is attached with only its message and serialized into the JSON reply.
                JsonResponse.Exception = ex;
            }

            // Runs for both outcomes. An exception thrown during serialization propagates out of
            // the action.
            var json = JsonResponse.JsonSerialize();
            // The JSON text is written as-is with an application/json content type.
            return new ContentResult { Content = json, ContentType = "application/json" };
        }
    }
}
