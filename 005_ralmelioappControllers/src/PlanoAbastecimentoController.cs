/*
 * Serves the screens and JSON endpoints for supply plans (PlanoAbastecimento). The GET actions
 * return partial views. Each POST action builds a ralmelio.biz.PlanoAbastecimento with the
 * caller's credentials, times the work, and returns a serialized JsonResponse as application/json.
 * An exception inside an action's try block comes back as a Falha status with the exception
 * message, not as an HTTP error. No state is shared between actions or requests.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using System.Web.Mvc;
using ralmelio.entities;
using ralmelio.app.Helper;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// MVC refuses unauthenticated requests before any action runs, so the credentials below always
    /// come from a signed-in user.
    /// </summary>
    [Authorize]
    public class PlanoAbastecimentoController : Controller
    {
        //
        // GET: /PlanoAbastecimento/
        public ActionResult Index()
        {
            // These GET views carry no model; their data arrives through the POST actions.
            return PartialView();
        }

        //
        // GET: /PlanoAbastecimento/Detail/5
        public ActionResult Detail()
        {
            return PartialView();
        }

        //
        // GET: /PlanoAbastecimento/Add
        public ActionResult Add()
        {
            return PartialView();
        }

        //
        // GET: /PlanoAbastecimento/Edit/5
        public ActionResult Edit()
        {
            return PartialView();
        }

        /// <summary>
        /// Loads one plan by key and reports in Message the seconds spent building the business
        /// object and running the lookup.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            var jsr = new JsonResponse();

            try
            {
                var inicio = DateTime.Now;

                var biz = new ralmelio.biz.PlanoAbastecimento { Credentials = User.GetCredentials() };

                var result = biz.Get(id);

                jsr.Data = result;
                jsr.Status = JsonResponseStatus.Êxito;

                jsr.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                // Data is left unassigned on failure, so clients see only Status, Message and the
                // exception.
                jsr.Status = JsonResponseStatus.Falha;
                jsr.Message = ex.Message;
                jsr.Exception = ex;
            }

            // Serialization sits outside the try block, so a failure here escapes as an ordinary
            // MVC exception instead of a Falha response.
            var json = jsr.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// The filters are passed through untouched; model binding fills filtro, filtroDe and
        /// filtroAte from fields prefixed with each parameter's name.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(String chaves, PlanoAbastecimento filtro, PlanoAbastecimento filtroDe, PlanoAbastecimento filtroAte, String sortExpression, Int32? skip, Int32? take)
        {
            var jsr = new JsonResponse();

            try
            {
                var inicio = DateTime.Now;

                var biz = new ralmelio.biz.PlanoAbastecimento() { Credentials = User.GetCredentials() };

                // With no paging values posted, the call asks for skip 0 and take 20. A posted
                // take of 50 with no skip asks for skip 0, take 50.
                var results = biz.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression, skip ?? 0, take ?? 20);

                jsr.Data = results;
                jsr.Status = JsonResponseStatus.Êxito;

                // The count is the size of this page only; it is formatted with group separators
                // and two-decimal seconds.
                jsr.Message = String.Format("{0:N0} registro(s) {1:N2} segundos.", results.Count, (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsr.Status = JsonResponseStatus.Falha;
                jsr.Message = ex.Message;
                jsr.Exception = ex;
            }

            var json = jsr.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Uses the same filters as GetAll without sort or paging and returns biz.Count's result as
        /// Data.
        /// </summary>
        [HttpPost]
        public ActionResult Count(String chaves, PlanoAbastecimento filtro, PlanoAbastecimento filtroDe, PlanoAbastecimento filtroAte)
        {
            var jsr = new JsonResponse();

            try
            {
                var inicio = DateTime.Now;

                var biz = new ralmelio.biz.PlanoAbastecimento() { Credentials = User.GetCredentials() };

                jsr.Data = biz.Count(chaves, filtro, filtroDe, filtroAte);
                jsr.Status = JsonResponseStatus.Êxito;

                jsr.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsr.Status = JsonResponseStatus.Falha;
                jsr.Message = ex.Message;
                jsr.Exception = ex;
            }

            var json = jsr.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult PrepareNew()
        {
            var jsr = new JsonResponse();

            try
            {
                var inicio = DateTime.Now;

                var biz = new ralmelio.biz.PlanoAbastecimento { Credentials = User.GetCredentials() };

                jsr.Status = JsonResponseStatus.Êxito;

                jsr.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsr.Status = JsonResponseStatus.Falha;
                jsr.Message = ex.Message;
                jsr.Exception = ex;
            }

            var json = jsr.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Sends the posted plan to biz.Save and returns whatever that call gives back as Data.
        /// </summary>
        [HttpPost]
        public ActionResult Save(PlanoAbastecimento item)
        {
            var jsr = new JsonResponse();

            try
            {
                var inicio = DateTime.Now;

                var biz = new ralmelio.biz.PlanoAbastecimento { Credentials = User.GetCredentials() };

                jsr.Data = biz.Save(item);
                jsr.Status = JsonResponseStatus.Êxito;

                jsr.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsr.Status = JsonResponseStatus.Falha;
                jsr.Message = ex.Message;
                jsr.Exception = ex;
            }

            var json = jsr.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// No Data is returned on success, only Status and the elapsed time.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            var jsr = new JsonResponse();

            try
            {
                var inicio = DateTime.Now;

                var biz = new ralmelio.biz.PlanoAbastecimento { Credentials = User.GetCredentials() };

                biz.Delete(id);
                jsr.Status = JsonResponseStatus.Êxito;

                jsr.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsr.Status = JsonResponseStatus.Falha;
                jsr.Message = ex.Message;
                jsr.Exception = ex;
            }

            var json = jsr.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }
    }
}
