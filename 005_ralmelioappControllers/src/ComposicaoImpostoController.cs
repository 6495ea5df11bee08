/*
 * Serves tax composition records to authenticated clients. GET actions return partial views for
 * the list, detail, add and edit screens. POST actions relay requests to a new
 * biz.ComposicaoImposto created on each call. Besides get, list, count, save and delete, two
 * actions return prepared objects from PrepareNew and PrepareNewItemImposto for the client to fill
 * in. Each POST action sends the same JSON wrapper: Status is Êxito or Falha, Message holds the
 * elapsed seconds or the exception text, and Data holds the result.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// Because [Authorize] is on the class, unauthenticated requests are rejected before any
    /// action, view or JSON, runs.
    /// </summary>
    [Authorize]
    public class ComposicaoImpostoController : Controller
    {
        /// <summary>
        /// This action and the three after it render views named after the action, without a
        /// layout, for loading into an existing page.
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
        /// Looks up one record by id. If the lookup throws, the catch sets Falha with the exception
        /// text, and Data stays unset.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            Helper.JsonResponse response = new Helper.JsonResponse();
            string output;

            try
            {
                // Timing brackets only the business call, so the reported seconds leave out
                // binding and serialization.
                DateTime startExcecution = System.DateTime.Now;

                var planoBz = new biz.ComposicaoImposto();
                response.Data = planoBz.Get(id);
                response.Status = Helper.JsonResponseStatus.Êxito;
                response.Message = string.Format("{0:N2} segundos.", (DateTime.Now - startExcecution).TotalSeconds);
            }
            catch (Exception ex)
            {
                response.Status = Helper.JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            // JsonSerialize runs after the try, so an exception inside it is not reported as Falha
            // and reaches MVC instead.
            output = response.JsonSerialize();
            // The serialized string is written as it is, with a JSON content type, so the wrapper
            // is not serialized a second time.
            return new ContentResult { Content = output, ContentType = "application/json" };
        }

        /// <summary>
        /// The bound composicaoImposto object acts as the filter alongside chaves. When skip or
        /// take is missing from the post it binds as null and becomes 0 or 20. For example, a
        /// request with only sortExpression is forwarded as skip 0, take 20.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(string chaves, bool? ativo, entities.ComposticaoImposto composicaoImposto , string sortExpression, int? skip, int? take)
        {
            Helper.JsonResponse response = new Helper.JsonResponse();
            string output;

            try
            {
                DateTime startExcecution = System.DateTime.Now;

                var planoBz = new biz.ComposicaoImposto();
                var data = planoBz.GetAll(chaves, composicaoImposto, sortExpression, skip ?? 0, take ?? 20);
                response.Data = data;
                response.Status = Helper.JsonResponseStatus.Êxito;
                // The count is the number of items returned in this call, so a later page reports
                // only its own rows. The total comes from Count.
                response.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", data.Count, (DateTime.Now - startExcecution).TotalSeconds);
            }
            catch (Exception ex)
            {
                response.Status = Helper.JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            output = response.JsonSerialize();
            return new ContentResult { Content = output, ContentType = "application/json" };
        }

        /// <summary>
        /// Takes the same chaves and filter object as GetAll but has no sort or paging, which keeps
        /// its result independent of the page being viewed.
        /// </summary>
        [HttpPost]
        public ActionResult Count(string chaves,  entities.ComposticaoImposto composicaoImposto)
        {
            Helper.JsonResponse response = new Helper.JsonResponse();
            string output;

            try
            {
                DateTime startExcecution = System.DateTime.Now;

                var planoBz = new biz.ComposicaoImposto();
                response.Data = planoBz.Count(chaves, composicaoImposto);
                response.Status = Helper.JsonResponseStatus.Êxito;
                response.Message = string.Format("{0:N2} segundos.", (DateTime.Now - startExcecution).TotalSeconds);
            }
            catch (Exception ex)
            {
                response.Status = Helper.JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            output = response.JsonSerialize();
            return new ContentResult { Content = output, ContentType = "application/json" };
        }

        /// <summary>
        /// The posted item goes to the business layer with no checks in the controller, and Save's
        /// return value becomes Data.
        /// </summary>
        [HttpPost]
        public ActionResult Save(ralmelio.entities.ComposticaoImposto item)
        {
            Helper.JsonResponse response = new Helper.JsonResponse();
            string output;

            try
            {
                DateTime startExcecution = System.DateTime.Now;

                var planoBz = new biz.ComposicaoImposto();
                response.Data = planoBz.Save(item);
                response.Status = Helper.JsonResponseStatus.Êxito;
                response.Message = string.Format("{0:N2} segundos.", (DateTime.Now - startExcecution).TotalSeconds);
            }
            catch (Exception ex)
            {
                response.Status = Helper.JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            output = response.JsonSerialize();
            return new ContentResult { Content = output, ContentType = "application/json" };
        }
        /// <summary>
        /// Relays a posted composition to PrepareNewItemImposto and returns the result as Data. The
        /// wrapper is the same as for the other actions: Falha and the exception text on failure.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewItemImposto(ralmelio.entities.ComposticaoImposto item)
        {
            Helper.JsonResponse response = new Helper.JsonResponse();
            string output;

            try
            {
                DateTime startExcecution = System.DateTime.Now;

                var planoBz = new biz.ComposicaoImposto();
                response.Data = planoBz.PrepareNewItemImposto(item);
                response.Status = Helper.JsonResponseStatus.Êxito;
                response.Message = string.Format("{0:N2} segundos.", (DateTime.Now - startExcecution).TotalSeconds);
            }
            catch (Exception ex)
            {
                response.Status = Helper.JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            output = response.JsonSerialize();
            return new ContentResult { Content = output, ContentType = "application/json" };
        }
        /// <summary>
        /// Needs no posted values: a bare POST returns whatever PrepareNew builds as Data. It is a
        /// POST, so the attribute keeps plain GET requests from reaching it.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNew()
        {
            Helper.JsonResponse response = new Helper.JsonResponse();
            string output;

            try
            {
                DateTime startExcecution = System.DateTime.Now;

                var planoBz = new biz.ComposicaoImposto();
                response.Data = planoBz.PrepareNew();
                response.Status = Helper.JsonResponseStatus.Êxito;
                response.Message = string.Format("{0:N2} segundos.", (DateTime.Now - startExcecution).TotalSeconds);
            }
            catch (Exception ex)
            {
                response.Status = Helper.JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            output = response.JsonSerialize();
            return new ContentResult { Content = output, ContentType = "application/json" };
        }



        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            Helper.JsonResponse response = new Helper.JsonResponse();
            string output;

            try
            {
                DateTime startExcecution = System.DateTime.Now;

                var planoBz = new biz.ComposicaoImposto();
                // Delete assigns no Data, so a client can tell the outcome only from Status, and
                // on failure from Message.
                planoBz.Delete(id);
                response.Status = Helper.JsonResponseStatus.Êxito;
                response.Message = string.Format("{0:N2} segundos.", (DateTime.Now - startExcecution).TotalSeconds);
            }
            catch (Exception ex)
            {
                response.Status = Helper.JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            output = response.JsonSerialize();
            return new ContentResult { Content = output, ContentType = "application/json" };
        }
    }
}
