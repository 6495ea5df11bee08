/*
 * Serves the LancamentoCaixa screens: the parameterless actions return partial views, and each
 * POST action wraps one call on a fresh ralmelio.biz.LancamentoCaixa in a JsonResponse envelope.
 * That envelope is serialized into an application/json ContentResult. Exceptions are caught and
 * reported as Falha with the message and the exception attached, so errors reach the client in the
 * same JSON shape as results. None of these actions set credentials on the business object.
 */
using ralmelio.app.Helper;
using ralmelio.entities;
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// AuthorizeAttribute requires an authenticated user for every action in this controller.
    /// </summary>
    [Authorize]
    public class LancamentoCaixaController : Controller
    {
        /// <summary>
        /// Index, Detail and Edit return the partial view named after the action, with no model.
        /// </summary>
        public ActionResult Index()
        {
            return PartialView();
        }

        public ActionResult Detail()
        {
            return PartialView();
        }

        public ActionResult Edit()
        {
            return PartialView();
        }

        /// <summary>
        /// Returns biz.Get's result for the id in Data, together with an elapsed-seconds message.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            JsonResponse res = new JsonResponse();

            try
            {
                var tempoInicial = DateTime.Now;

                var biz = new ralmelio.biz.LancamentoCaixa();
                res.Data = biz.Get(id);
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
        /// Forwards chaves, filtro, sortExpression and the paging values to the business GetAll.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(string chaves, LancamentoCaixa filtro, LancamentoCaixa filtroDe, LancamentoCaixa filtroAte, string sortExpression, int? skip, int? take)
        {
            JsonResponse res = new JsonResponse();

            try
            {
                var tempoInicial = DateTime.Now;

                var biz = new ralmelio.biz.LancamentoCaixa();
                // sortExpression is passed as received, possibly null. A null skip becomes 0 and a
                // null take becomes 20, so an empty request gets the first 20 rows.
                var re = biz.GetAll(chaves, filtro, sortExpression, skip ?? 0, take ?? 20);
                res.Data = re;
                res.Status = JsonResponseStatus.Êxito;
                // For example, 37 rows in 1.5 s give "37 registro(s) 1.50 segundos." under an
                // English culture.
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
        /// Builds the count from chaves and filtro and returns the number in Data.
        /// </summary>
        [HttpPost]
        public ActionResult Count(string chaves, LancamentoCaixa filtro, LancamentoCaixa filtroDe, LancamentoCaixa filtroAte)
        {
            JsonResponse res = new JsonResponse();

            try
            {
                var tempoInicial = DateTime.Now;

                var biz = new ralmelio.biz.LancamentoCaixa();
                res.Data = biz.Count(chaves, filtro);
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
        /// Takes no input and returns biz.PrepareNew's result in Data.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNew()
        {
            JsonResponse res = new JsonResponse();

            try
            {
                var tempoInicial = DateTime.Now;

                var biz = new ralmelio.biz.LancamentoCaixa();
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
        /// This action records no timing, and on success it sets only Data. Status and Message keep
        /// whatever values a new JsonResponse starts with; only the catch path sets them.
        /// </summary>
        [HttpPost]
        public ActionResult Prepare(LancamentoCaixa LancamentoCaixa)
        {
            JsonResponse res = new JsonResponse();

            try
            {
                var biz = new ralmelio.biz.LancamentoCaixa();
                var re = biz.Prepare(LancamentoCaixa);
                res.Data = re;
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
        /// Returns biz.Save's result for the posted item in Data.
        /// </summary>
        [HttpPost]
        public ActionResult Save(LancamentoCaixa item)
        {
            JsonResponse res = new JsonResponse();

            try
            {
                var tempoInicial = DateTime.Now;

                var biz = new ralmelio.biz.LancamentoCaixa();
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
        /// On success only Status and Message are set, and Data is left unset.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            JsonResponse res = new JsonResponse();

            try
            {
                var tempoInicial = DateTime.Now;

                var biz = new ralmelio.biz.LancamentoCaixa();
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
