/*
 * Serves stored file records to an authenticated client. Four actions return partial views, five
 * POST actions return JSON, and two GET actions send or redirect to a file's content. Each data
 * action builds a new biz.Arquivo with the current user's credentials, makes one repository call,
 * and wraps the outcome in a Helper.JsonResponse holding status, data, message and exception.
 * Abrir and Download follow the same flow: load the record by id, redirect images to their Url,
 * and otherwise decode the stored Base64 content into a file result.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ralmelio.biz;
using ralmelio.entities;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// The attribute covers the whole controller, so every action here, including the GET file
    /// actions, requires an authenticated user.
    /// </summary>
    [System.Web.Mvc.Authorize]
    public class ArquivoController : Controller
    {
        #region Views

        /// <summary>
        /// The view actions return the partial view named after the action, with no model attached.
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

        #endregion

        #region Ajax

        [System.Web.Mvc.HttpPost]
        public ActionResult Get(System.Guid id)
        {
            var jsonResponse = new Helper.JsonResponse();
            string responseContent;

            try
            {
                // Start time for the elapsed-seconds Message. For example, 0.4567 s elapsed is
                // written with N2 as 0.46, with the decimal separator taken from the current
                // culture.
                var sw = DateTime.Now;

                var credentials = User.GetCredentials();

                // A new repository is created per request with this user's credentials, so nothing
                // is kept between calls.
                var objRepository = new biz.Arquivo { Credentials = credentials };
                jsonResponse.Data = objRepository.Get(id);

                jsonResponse.Status = Helper.JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - sw).TotalSeconds);
            }
            catch (Exception ex)
            {
                // The exception message and the exception object both go into the reply; the
                // object keeps only the message (JsonResponse.Exception).
                jsonResponse.Status = Helper.JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }
            finally
            {
                // Serializing in finally gives the success branch and the Falha branch the same
                // JSON shape. An exception thrown by JsonSerialize itself is not caught here and
                // leaves the action.
                responseContent = jsonResponse.JsonSerialize();
            }

            // The JSON string is returned as raw content with an explicit content type. The HTTP
            // status is not set, so a Falha outcome is reported only inside the body.
            return new ContentResult { Content = responseContent, ContentType = "application/json" };
        }

        [System.Web.Mvc.HttpPost]
        public ActionResult GetContentBase64(System.Guid id)
        {
            var jsonResponse = new Helper.JsonResponse();
            string responseContent;

            try
            {
                var sw = DateTime.Now;

                var credentials = User.GetCredentials();

                var objRepository = new biz.Arquivo { Credentials = credentials };
                // Returns only the Base64-encoded content for the id, while Get returns the
                // record. Abrir and Download decode this same value.
                jsonResponse.Data = objRepository.GetContentBase64(id);

                jsonResponse.Status = Helper.JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - sw).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = Helper.JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }
            finally
            {
                responseContent = jsonResponse.JsonSerialize();
            }

            return new ContentResult { Content = responseContent, ContentType = "application/json" };
        }

        [System.Web.Mvc.HttpPost]
        public ActionResult GetAll(string chaves, entities.Arquivo filtro, string sortExpression, int? skip, int? take)
        {
            var jsonResponse = new Helper.JsonResponse();
            string responseContent;

            try
            {
                var sw = DateTime.Now;

                var credentials = User.GetCredentials();

                var objRepository = new biz.Arquivo { Credentials = credentials };
                // Missing paging values become skip 0 and take 20. For example, skip=40 with no
                // take calls GetAll(..., 40, 20).
                var list = objRepository.GetAll(chaves, filtro, sortExpression, skip ?? 0, take ?? 20);
                jsonResponse.Data = list;

                jsonResponse.Status = Helper.JsonResponseStatus.Êxito;
                // Counts the returned list only. For example, 20 rows in 0.3 s gives "20
                // registro(s) 0.30 segundos." under a period-decimal culture.
                jsonResponse.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", list.Count, (DateTime.Now - sw).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = Helper.JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }
            finally
            {
                responseContent = jsonResponse.JsonSerialize();
            }

            return new ContentResult { Content = responseContent, ContentType = "application/json" };
        }

        [System.Web.Mvc.HttpPost]
        public ActionResult Save(entities.Arquivo item)
        {
            var jsonResponse = new Helper.JsonResponse();
            string responseContent;

            try
            {
                var sw = DateTime.Now;

                var credentials = User.GetCredentials();

                var objRepository = new biz.Arquivo { Credentials = credentials };
                jsonResponse.Data = objRepository.Save(item);

                jsonResponse.Status = Helper.JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - sw).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = Helper.JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }
            finally
            {
                responseContent = jsonResponse.JsonSerialize();
            }

            return new ContentResult { Content = responseContent, ContentType = "application/json" };
        }

        [System.Web.Mvc.HttpPost]
        public ActionResult Delete(System.Guid id)
        {
            var jsonResponse = new Helper.JsonResponse();
            string responseContent;

            try
            {
                var sw = DateTime.Now;

                var credentials = User.GetCredentials();

                var objRepository = new biz.Arquivo { Credentials = credentials };
                // Delete gives the reply no data; on success only Status and the timing Message
                // are set.
                objRepository.Delete(id);

                jsonResponse.Status = Helper.JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - sw).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = Helper.JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }
            finally
            {
                responseContent = jsonResponse.JsonSerialize();
            }

            return new ContentResult { Content = responseContent, ContentType = "application/json" };
        }

        #endregion

        [System.Web.Mvc.HttpGet]
        public ActionResult Abrir(System.Guid id)
        {
            ActionResult ar = null;

            try
            {
                var binary = new byte[0];

                var credentials = User.GetCredentials();

                var objRepository = new biz.Arquivo { Credentials = credentials };
                var item = objRepository.Get(id);
                // An unknown id yields a null ActionResult, which MVC sends as an empty response
                // rather than an error text.
                if (item == null)
                {
                    ar = null;
                    return ar;
                }

                // ToLower makes the check case-insensitive, so "Image/PNG" also matches. Images
                // are redirected to item.Url and are not read from stored Base64. A null
                // TipoConteudo throws here and ends in the plain-text catch.
                if (item.TipoConteudo.ToLower().StartsWith("image/"))
                {
                    ar = Redirect(item.Url);
                    return ar;
                }

                item.Base64 = objRepository.GetContentBase64(id);
                // When ToHasValue is false, the block is skipped and the method falls through to
                // return ar, which is still null.
                if (item.Base64.ToHasValue())
                {
                    // Invalid Base64 makes FromBase64String throw a FormatException, which the
                    // catch reports as plain text.
                    binary = Convert.FromBase64String(item.Base64);
                    ar = File(binary, item.TipoConteudo);

                    return ar;
                }
            }
            catch (Exception ex)
            {
                // Errors reach the caller as the bare exception message in text/plain, not in the
                // JSON envelope the POST actions use.
                ar = new ContentResult { Content = ex.Message, ContentType = "text/plain" };
            }

            return ar;
        }

        [System.Web.Mvc.HttpGet]
        public ActionResult Download(System.Guid id)
        {
            ActionResult ar = null;

            try
            {
                var binary = new byte[0];

                var credentials = User.GetCredentials();

                var objRepository = new biz.Arquivo { Credentials = credentials };
                var item = objRepository.Get(id);
                if (item == null)
                {
                    ar = null;
                    return ar;
                }

                if (item.TipoConteudo.ToLower().StartsWith("image/"))
                {
                    ar = Redirect(item.Url);
                    return ar;
                }

                item.Base64 = objRepository.GetContentBase64(id);
                if (item.Base64.ToHasValue())
                {
                    binary = Convert.FromBase64String(item.Base64);

                    // Passing item.Nome sets the download file name, which makes MVC send the
                    // content as an attachment. Otherwise this action repeats Abrir step for step.
                    ar = File(binary, item.TipoConteudo, item.Nome);

                    return ar;
                }
            }
            catch (Exception ex)
            {
                ar = new ContentResult { Content = ex.Message, ContentType = "text/plain" };
            }

            return ar;
        }
    }
}
