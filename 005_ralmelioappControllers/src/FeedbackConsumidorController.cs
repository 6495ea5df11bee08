/*
 * Serves FeedbackConsumidor records through an Index partial view and five POST actions (Get,
 * GetAll, Count, Save, Delete), each backed by a new ralmelio.biz.FeedbackConsumidor. Listing and
 * counting accept the same fourteen optional filters in five groups: a general chaves string,
 * chaves strings per related entity, optional Guid ids, and optional indica flags. Both actions
 * pass these filters positionally in one fixed order. Every POST action measures the business
 * call, returns Êxito with the elapsed seconds or Falha with the exception details, and writes the
 * JsonResponse as an application/json string.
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
    /// AuthorizeAttribute at class level makes every action below reject anonymous requests.
    /// </summary>
    [Authorize]
    public class FeedbackConsumidorController : Controller
    {
        /// <summary>
        /// The only view action. It renders the matching partial view with no model.
        /// </summary>
        public ActionResult Index()
        {
            return PartialView();
        }

        /// <summary>
        /// A missing id fails during parameter binding, outside the try block, so no JsonResponse
        /// is produced.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            JsonResponse JsonResponse = new JsonResponse();

            try
            {
                // The timer brackets only the business call. Serialization below is not counted.
                DateTime InitTime = DateTime.Now;

                ralmelio.biz.FeedbackConsumidor Biz = new ralmelio.biz.FeedbackConsumidor();

                JsonResponse.Data = Biz.Get(id);

                JsonResponse.Status = JsonResponseStatus.Êxito;
                // Seconds are shown with two decimals in the current culture, for example "0.05
                // segundos.".
                JsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - InitTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                // On failure, Data stays unset and the client relies on Status and Message.
                JsonResponse.Status = JsonResponseStatus.Falha;
                JsonResponse.Message = ex.Message;
                JsonResponse.Exception = ex;
            }

            var json = JsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Each filter is nullable, so a field absent from the post binds as null and does not
        /// break binding. Null is how the business layer receives "not supplied" for that filter,
        /// and sortExpression travels through unchanged.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(string chaves = null
                                  ,string chavesVendedor = null
                                  ,string chavesFilial = null
                                  ,string chavesCampanhaCRM = null
                                  ,string chavesProduto = null
                                  ,Guid ? clienteID = null
                                  ,Guid ? vendedorID = null
                                  ,Guid ? filialID = null
                                  ,Guid ? campanhaCRMID = null
                                  ,Guid ? produtoID = null
                                  ,bool ? indicaVendedor = null
                                  ,bool ? indicaFilial = null
                                  ,bool ? indicaCampanhaCRM = null
                                  ,bool ? indicaProduto = null
                                  ,string sortExpression = null
                                  ,int? skip = null
                                  ,int? take = null)
        {
            JsonResponse JsonResponse = new JsonResponse();

            try
            {
                DateTime InitTime = DateTime.Now;

                ralmelio.biz.FeedbackConsumidor Biz = new ralmelio.biz.FeedbackConsumidor();

                // The order must match the business method exactly. The string filters sit next to
                // each other, as do the Guid? and bool? filters, so two swapped arguments would
                // still compile and silently filter on the wrong field. Paging defaults: a null
                // skip becomes 0 and a null take becomes 20.
                var Result = Biz.GetAll(chaves
                                       ,chavesVendedor
                                       ,chavesFilial
                                       ,chavesCampanhaCRM
                                       ,chavesProduto
                                       ,clienteID
                                       ,vendedorID
                                       ,filialID
                                       ,campanhaCRMID
                                       ,produtoID
                                       ,indicaVendedor
                                       ,indicaFilial
                                       ,indicaCampanhaCRM
                                       ,indicaProduto
                                       ,sortExpression
                                       ,skip.GetValueOrDefault(0)
                                       ,take ?? 20);

                JsonResponse.Data = Result;

                JsonResponse.Status = JsonResponseStatus.Êxito;
                // Result.Count is the number of rows on this page. With a take of 20, the message
                // never shows more than "20 registro(s)" unless the business layer returns more.
                JsonResponse.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", Result.Count, (DateTime.Now - InitTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                // Any exception thrown by Biz.GetAll is reported here as Falha with its message.
                JsonResponse.Status = JsonResponseStatus.Falha;
                JsonResponse.Message = ex.Message;
                JsonResponse.Exception = ex;
            }

            var json = JsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Same fourteen filters as GetAll but no sorting or paging, so a client can send identical
        /// filter values to both actions and get the total that matches the page.
        /// </summary>
        [HttpPost]
        public ActionResult Count(string chaves = null
                                 ,string chavesVendedor = null
                                 ,string chavesFilial = null
                                 ,string chavesCampanhaCRM = null
                                 ,string chavesProduto = null
                                 ,Guid ? clienteID = null
                                 ,Guid ? vendedorID = null
                                 ,Guid ? filialID = null
                                 ,Guid ? campanhaCRMID = null
                                 ,Guid ? produtoID = null
                                 ,bool ? indicaVendedor = null
                                 ,bool ? indicaFilial = null
                                 ,bool ? indicaCampanhaCRM = null
                                 ,bool ? indicaProduto = null)
        {
            JsonResponse JsonResponse = new JsonResponse();

            try
            {
                DateTime InitTime = DateTime.Now;

                ralmelio.biz.FeedbackConsumidor Biz = new ralmelio.biz.FeedbackConsumidor();

                // Arguments follow the same positional order as in GetAll. Changing the order in
                // one place only would make the two results disagree.
                JsonResponse.Data = Biz.Count(chaves
                                             ,chavesVendedor
                                             ,chavesFilial
                                             ,chavesCampanhaCRM
                                             ,chavesProduto
                                             ,clienteID
                                             ,vendedorID
                                             ,filialID
                                             ,campanhaCRMID
                                             ,produtoID
                                             ,indicaVendedor
                                             ,indicaFilial
                                             ,indicaCampanhaCRM
                                             ,indicaProduto);

                JsonResponse.Status = JsonResponseStatus.Êxito;
                // The timing text covers the Count call alone.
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
        public ActionResult Save(FeedbackConsumidor item)
        {
            JsonResponse JsonResponse = new JsonResponse();

            try
            {
                DateTime InitTime = DateTime.Now;

                ralmelio.biz.FeedbackConsumidor Biz = new ralmelio.biz.FeedbackConsumidor();

                // Whatever Biz.Save returns is sent back as Data. No checks happen here before the
                // business layer receives the bound item.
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

                ralmelio.biz.FeedbackConsumidor Biz = new ralmelio.biz.FeedbackConsumidor();

                // No Data is set, so a successful reply has only Status and the timing message.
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

            // Serialization happens after the try/catch for both outcomes, and an error inside it
            // is not converted into a Falha reply.
            var json = JsonResponse.JsonSerialize();
            // The serialized text goes out unchanged with a JSON content type, so MVC does not
            // serialize it again.
            return new ContentResult { Content = json, ContentType = "application/json" };
        }
    }
}
