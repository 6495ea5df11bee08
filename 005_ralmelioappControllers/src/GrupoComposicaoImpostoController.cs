/*
 * Serves GrupoComposicaoImposto records through four partial-view actions and five POST actions
 * that read, list, count, save and delete records, each using a new
 * ralmelio.biz.GrupoComposicaoImposto. Listing and counting filter with a chaves string and a
 * posted GrupoComposicaoImposto object. Listing also takes a sort expression and skip/take paging.
 * Each POST action times the business call and returns a JsonResponse marked Êxito with the
 * elapsed seconds, or Falha with the exception, serialized to application/json.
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
    /// Class-level AuthorizeAttribute requires an authenticated user for every action.
    /// </summary>
    [Authorize]
    public class GrupoComposicaoImpostoController : Controller
    {
        /// <summary>
        /// Index, Detail, Add and Edit each render the partial view named after the action, without
        /// a model or layout page.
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
        /// The non-nullable Guid must bind before the action body runs. A missing id fails in MVC
        /// and never reaches the catch block.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            JsonResponse JsonResponse = new JsonResponse();

            try
            {
                DateTime InitTime = DateTime.Now;

                ralmelio.biz.GrupoComposicaoImposto Biz = new ralmelio.biz.GrupoComposicaoImposto();

                JsonResponse.Data = Biz.Get(id);

                JsonResponse.Status = JsonResponseStatus.Êxito;
                // Elapsed seconds use two decimals in the current culture, for example "0.30
                // segundos.".
                JsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - InitTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                // Data stays unset on failure. Status, Message and Exception carry the outcome.
                JsonResponse.Status = JsonResponseStatus.Falha;
                JsonResponse.Message = ex.Message;
                JsonResponse.Exception = ex;
            }

            var json = JsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult GetAll(string chaves = null
                                  ,bool ? ativo = null
                                  ,GrupoComposicaoImposto grupoComposicaoImposto = null
                                  ,string sortExpression = null
                                  ,int? skip = null
                                  ,int? take = null)
        {
            JsonResponse JsonResponse = new JsonResponse();

            try
            {
                DateTime InitTime = DateTime.Now;

                ralmelio.biz.GrupoComposicaoImposto Biz = new ralmelio.biz.GrupoComposicaoImposto();

                // Paging defaults: a null skip becomes 0 and a null take becomes 20, so an empty
                // post passes 0 and 20. An explicit 0 for take stays 0, because ?? replaces only
                // null.
                var Result = Biz.GetAll(chaves
                                       ,grupoComposicaoImposto
                                       ,sortExpression
                                       ,skip.GetValueOrDefault(0)
                                       ,take ?? 20);

                JsonResponse.Data = Result;

                JsonResponse.Status = JsonResponseStatus.Êxito;
                // Result.Count counts the returned page, not every matching record.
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
        /// Takes the same chaves and filter object as the listing but no paging, so the two can be
        /// paired to show a page and its total.
        /// </summary>
        [HttpPost]
        public ActionResult Count(string chaves = null
                                 ,GrupoComposicaoImposto grupoComposicaoImposto = null)
        {
            JsonResponse JsonResponse = new JsonResponse();

            try
            {
                DateTime InitTime = DateTime.Now;

                ralmelio.biz.GrupoComposicaoImposto Biz = new ralmelio.biz.GrupoComposicaoImposto();

                // Both filters go to the business layer exactly as bound.
                JsonResponse.Data = Biz.Count(chaves
                                             ,grupoComposicaoImposto);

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
        public ActionResult Save(GrupoComposicaoImposto item)
        {
            JsonResponse JsonResponse = new JsonResponse();

            try
            {
                DateTime InitTime = DateTime.Now;

                ralmelio.biz.GrupoComposicaoImposto Biz = new ralmelio.biz.GrupoComposicaoImposto();

                // The object returned by Biz.Save is what the client receives as Data. Nothing is
                // validated here first.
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

                ralmelio.biz.GrupoComposicaoImposto Biz = new ralmelio.biz.GrupoComposicaoImposto();

                // No Data is produced, so a successful reply has only Status and the timing text.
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

            // Runs after the try/catch for both outcomes. A failure inside JsonSerialize
            // propagates out of the action instead of becoming a Falha reply.
            var json = JsonResponse.JsonSerialize();
            // The serialized string is written unchanged with a JSON content type.
            return new ContentResult { Content = json, ContentType = "application/json" };
        }
    }
}
