/*
 * Serves partial views and JSON endpoints for Romaneio records and their items to authenticated
 * users. Most POST actions create a ralmelio.biz.Romaneio with the caller's credentials and call
 * one business method. They return the result in a JsonResponse with a status and an elapsed-time
 * message, and exceptions become a Falha response in the same envelope. Saving first runs the
 * posted record through PrepareRomaneio. Closing sets the record's status to Encerrada before
 * saving. Item preparation returns the record wrapped under a Romaneio property.
 */
using System;
using System.Web.Mvc;
using ralmelio.app.Helper;
using ralmelio.entities;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class RomaneioController : Controller
    {
        /// <summary>
        /// The four view actions pass no model; each renders the partial view named after its
        /// action, without a layout.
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

        [HttpPost]
        public ActionResult Get(Guid id)
        {
            var r = new JsonResponse();
            try
            {
                DateTime start = DateTime.Now;
                var biz = new ralmelio.biz.Romaneio { Credentials = User.GetCredentials() };
                r.Data = biz.Get(id);
                r.Status = JsonResponseStatus.Êxito;
                r.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }

            var json = r.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// filtro, filtroDe and filtroAte are three separately bound Romaneio objects handed to the
        /// business layer as they arrive. sortExpression gets no default here, while skip and take
        /// fall back to 0 and 20.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(string chaves, Romaneio filtro, Romaneio filtroDe, Romaneio filtroAte, string sortExpression, int? skip, int? take)
        {
            var r = new JsonResponse();
            try
            {
                DateTime start = DateTime.Now;
                var biz = new ralmelio.biz.Romaneio { Credentials = User.GetCredentials() };
                var data = biz.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression, skip ?? 0, take ?? 20);

                r.Data = data;
                r.Status = JsonResponseStatus.Êxito;
                r.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", data.Count, (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }

            var json = r.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Count(string chaves, Romaneio filtro, Romaneio filtroDe, Romaneio filtroAte)
        {
            var r = new JsonResponse();
            try
            {
                DateTime start = DateTime.Now;
                var biz = new ralmelio.biz.Romaneio { Credentials = User.GetCredentials() };
                // Count takes the same chaves and three filter objects as GetAll, minus sorting
                // and paging, so one set of filter values can drive both.
                r.Data = biz.Count(chaves, filtro, filtroDe, filtroAte);
                r.Status = JsonResponseStatus.Êxito;
                r.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }

            var json = r.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Save(Romaneio item)
        {
            var r = new JsonResponse();
            try
            {
                DateTime start = DateTime.Now;
                var biz = new ralmelio.biz.Romaneio { Credentials = User.GetCredentials() };
                // The prepared copy replaces item before saving, so Save stores what
                // PrepareRomaneio returns rather than the raw post. If preparation throws, Save is
                // never reached and the response reports Falha.
                item = biz.PrepareRomaneio(item);
                r.Data = biz.Save(item);
                r.Status = JsonResponseStatus.Êxito;
                r.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }

            var json = r.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult SetEncerrada(Romaneio item)
        {
            var r = new JsonResponse();
            try
            {
                // Status is forced to Encerrada on the posted object itself, and unlike Save this
                // path skips PrepareRomaneio, so every other field is saved as the client sent it.
                // A null item throws here and is reported as Falha.
                item.Status = RomaneioStatus.Encerrada;

                var biz = new ralmelio.biz.Romaneio { Credentials = User.GetCredentials() };

                r.Data = biz.Save(item);
                // No start time is taken in this action, so on success Message keeps whatever
                // value JsonResponse starts with.
                r.Status = JsonResponseStatus.Êxito;
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }

            var json = r.JsonSerialize();
            return new ContentResult
            {
                Content = json,
                ContentType = "application/json"
            };
        }

        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            var r = new JsonResponse();
            try
            {
                DateTime start = DateTime.Now;
                var biz = new ralmelio.biz.Romaneio { Credentials = User.GetCredentials() };
                // Data is left unset after Delete; only Status and the timing message signal
                // success.
                biz.Delete(id);
                r.Status = JsonResponseStatus.Êxito;
                r.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }

            var json = r.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult PrepareNewItem(string codigo, Romaneio romaneio)
        {
            var r = new JsonResponse();
            try
            {
                DateTime start = DateTime.Now;
                var biz = new ralmelio.biz.Romaneio { Credentials = User.GetCredentials() };
                // ItemRomaneio is reached through the business object. Its PrepareNew receives the
                // whole romaneio plus codigo, and the record it returns replaces the posted one.
                romaneio = biz.ItemRomaneio.PrepareNew(romaneio, codigo);
                // Data is wrapped in an anonymous object, so the client reads the record at
                // Data.Romaneio, not directly at Data as in the other actions.
                r.Data = new { Romaneio = romaneio };
                r.Status = JsonResponseStatus.Êxito;
                r.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }

            var json = r.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Prepare(Romaneio romaneio)
        {
            var r = new JsonResponse();
            try
            {
                var biz = new ralmelio.biz.Romaneio();
                // Calculate runs with false as its second argument, and its result replaces the
                // posted record. This business object gets no credentials, and no Status or
                // Message is set on success, so the client gets JsonResponse's initial values plus
                // the recalculated Data.
                romaneio = biz.Calculate(romaneio, false);
                r.Data = romaneio;
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }

            var json = r.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Without [HttpPost] this action answers any HTTP verb, including GET. Like Prepare, it
        /// builds the business object without credentials and sets no success status or message.
        /// </summary>
        public ActionResult PrepareNew()
        {
            var r = new JsonResponse();
            try
            {
                var biz = new ralmelio.biz.Romaneio();
                Romaneio novo = biz.PrepareNew();
                r.Data = novo;
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }

            var json = r.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }
    }
}
