/*
 * Serves the CategoriaFinanceira screens: the parameterless actions return partial views, and each
 * POST action wraps one call on a fresh ralmelio.biz.CategoriaFinanceira in a JsonResponse
 * envelope. A POST action records DateTime.Now, calls the business object, and fills Data, Status
 * and a timing Message; any exception switches Status to Falha and attaches the exception. The
 * envelope is serialized with JsonSerialize into an application/json ContentResult. Success and
 * failure both go out with the ContentResult's default HTTP status, so only Status tells them
 * apart. The controller has no fields, so nothing is shared between requests.
 */
using ralmelio.app.Helper;
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// Every action, GET and POST alike, needs an authenticated user, because MVC's
    /// AuthorizeAttribute turns anonymous requests away before the action runs.
    /// </summary>
    [Authorize]
    public class CategoriaFinanceiraController : Controller
    {
        /// <summary>
        /// Index, Detail, Add and Edit take no input and return the partial view named after the
        /// action, with no model and no layout page.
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
        /// Loads one category by id. Like GetCategoriaSuperior, it sets the credentials from
        /// User.GetCredentials on the business object before the call; the other actions here build
        /// it without them.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            JsonResponse res = new JsonResponse();            

            try
            {
                // The start time covers only building the business object and making its call, not
                // serialization.
                var tempoInicial = DateTime.Now;

                var biz = new ralmelio.biz.CategoriaFinanceira() { Credentials = User.GetCredentials() };
                res.Data = biz.Get(id);
                res.Status = JsonResponseStatus.Êxito;
                // The elapsed time is given with two decimals in the current culture; for example,
                // a call lasting 0.4567 s gives "0.46 segundos." under an English culture.
                res.Message = $"{(DateTime.Now - tempoInicial).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                // Any exception from the business call becomes a Falha envelope carrying its
                // message and the exception object, instead of reaching MVC's error handling.
                res.Status = JsonResponseStatus.Falha;
                res.Message = ex.Message;
                res.Exception = ex;
            }

            // Both the success path and the catch path reach this line, so an error is still
            // returned as a JSON envelope body.
            return new ContentResult { Content = res.JsonSerialize(), ContentType = "application/json" };
        }

        /// <summary>
        /// Returns whatever biz.GetCategoriaSuperior gives for the id, using the same credentialed
        /// business object and envelope as Get.
        /// </summary>
        [HttpPost]
        public ActionResult GetCategoriaSuperior(Guid id)
        {
            JsonResponse res = new JsonResponse();

            try
            {
                var tempoInicial = DateTime.Now;

                var biz = new ralmelio.biz.CategoriaFinanceira() { Credentials = User.GetCredentials() };
                res.Data = biz.GetCategoriaSuperior(id);
                res.Status = JsonResponseStatus.Êxito;
                res.Message = $"{(DateTime.Now - tempoInicial).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                res.Status = JsonResponseStatus.Falha;
                res.Message = ex.Message;
                res.Exception = ex;
            }

            return new ContentResult { Content = res.JsonSerialize(), ContentType = "application/json" };
        }

        /// <summary>
        /// A paged and filtered listing: chaves, the four filter arguments and the sort text are
        /// forwarded unchanged to the business GetAll.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(string chaves, CategoriaFinanceira filtro, CategoriaFinanceira filtroDe, CategoriaFinanceira filtroAte, List<CategoriaFinanceira> filtroEm, string sortExpression, int? skip, int? take)
        {
            JsonResponse res = new JsonResponse();

            try
            {
                var tempoInicial = DateTime.Now;

                var biz = new ralmelio.biz.CategoriaFinanceira();
                // A missing skip or take falls back to 0 and 20, so a request with neither gets
                // the first 20 rows; a client-supplied take is passed on as is.
                var re = biz.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip ?? 0, take ?? 20);
                res.Data = re;
                res.Status = JsonResponseStatus.Êxito;
                // The message starts with the number of rows returned, using N0; for example, 1500
                // rows in 0.2 s gives "1,500 registro(s) 0.20 segundos." under an English culture.
                res.Message = $"{re.Count:N0} registro(s) {(DateTime.Now - tempoInicial).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                res.Status = JsonResponseStatus.Falha;
                res.Message = ex.Message;
                res.Exception = ex;
            }

            return new ContentResult { Content = res.JsonSerialize(), ContentType = "application/json" };
        }

        /// <summary>
        /// Takes the same five filter arguments as GetAll but no sort or paging, and returns
        /// biz.Count's result in Data.
        /// </summary>
        [HttpPost]
        public ActionResult Count(string chaves, CategoriaFinanceira filtro, CategoriaFinanceira filtroDe, CategoriaFinanceira filtroAte, List<CategoriaFinanceira> filtroEm)
        {
            JsonResponse res = new JsonResponse();

            try
            {
                var tempoInicial = DateTime.Now;

                var biz = new ralmelio.biz.CategoriaFinanceira();
                res.Data = biz.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);
                res.Status = JsonResponseStatus.Êxito;
                res.Message = $"{(DateTime.Now - tempoInicial).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                res.Status = JsonResponseStatus.Falha;
                res.Message = ex.Message;
                res.Exception = ex;
            }

            return new ContentResult { Content = res.JsonSerialize(), ContentType = "application/json" };
        }

        /// <summary>
        /// Returns in Data whatever biz.Prepare makes of the posted item.
        /// </summary>
        [HttpPost]
        public ActionResult Prepare(CategoriaFinanceira item)
        {
            JsonResponse res = new JsonResponse();

            try
            {
                var tempoInicial = DateTime.Now;

                var biz = new ralmelio.biz.CategoriaFinanceira();
                res.Data = biz.Prepare(item);
                res.Status = JsonResponseStatus.Êxito;
                res.Message = $"{(DateTime.Now - tempoInicial).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                res.Status = JsonResponseStatus.Falha;
                res.Message = ex.Message;
                res.Exception = ex;
            }

            return new ContentResult { Content = res.JsonSerialize(), ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult PrepareNew()
        {
            JsonResponse res = new JsonResponse();

            try
            {
                var tempoInicial = DateTime.Now;

                var biz = new ralmelio.biz.CategoriaFinanceira();
                res.Data = biz.PrepareNew();
                res.Status = JsonResponseStatus.Êxito;
                res.Message = $"{(DateTime.Now - tempoInicial).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                res.Status = JsonResponseStatus.Falha;
                res.Message = ex.Message;
                res.Exception = ex;
            }

            return new ContentResult { Content = res.JsonSerialize(), ContentType = "application/json" };
        }

        /// <summary>
        /// Goes through the business object's SubcategoriaFinanceira member and passes it the
        /// posted item; the result goes back in Data.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewSubcategoria(CategoriaFinanceira item)
        {
            JsonResponse res = new JsonResponse();

            try
            {
                var tempoInicial = DateTime.Now;

                var biz = new ralmelio.biz.CategoriaFinanceira();
                res.Data = biz.SubcategoriaFinanceira.PrepareNew(item);
                res.Status = JsonResponseStatus.Êxito;
                res.Message = $"{(DateTime.Now - tempoInicial).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                res.Status = JsonResponseStatus.Falha;
                res.Message = ex.Message;
                res.Exception = ex;
            }

            return new ContentResult { Content = res.JsonSerialize(), ContentType = "application/json" };
        }

        /// <summary>
        /// Save returns its result in Data.
        /// </summary>
        [HttpPost]
        public ActionResult Save(CategoriaFinanceira item)
        {
            JsonResponse res = new JsonResponse();

            try
            {
                var tempoInicial = DateTime.Now;

                var biz = new ralmelio.biz.CategoriaFinanceira();
                res.Data = biz.Save(item);
                res.Status = JsonResponseStatus.Êxito;
                res.Message = $"{(DateTime.Now - tempoInicial).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                res.Status = JsonResponseStatus.Falha;
                res.Message = ex.Message;
                res.Exception = ex;
            }

            return new ContentResult { Content = res.JsonSerialize(), ContentType = "application/json" };
        }

        /// <summary>
        /// On success only Status and Message are set, and Data stays unset.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            JsonResponse res = new JsonResponse();

            try
            {
                var tempoInicial = DateTime.Now;

                var biz = new ralmelio.biz.CategoriaFinanceira();
                biz.Delete(id);
                res.Status = JsonResponseStatus.Êxito;
                res.Message = $"{(DateTime.Now - tempoInicial).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                res.Status = JsonResponseStatus.Falha;
                res.Message = ex.Message;
                res.Exception = ex;
            }

            return new ContentResult { Content = res.JsonSerialize(), ContentType = "application/json" };
        }
    }
}
