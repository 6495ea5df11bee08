/*
 * Exposes MovimentacaoConta records with the same request pattern. Four GET actions return partial
 * views with no model. Seven POST actions each create a biz.MovimentacaoConta with the caller's
 * credentials, call one method on it, and return a JsonResponse serialized as application/json. On
 * success Status is Êxito, Message gives the elapsed seconds, and Data holds the biz result in
 * every action except Delete; any exception becomes Status Falha carrying the message and the
 * exception. List and count queries bind filtroDe and filtroAte beside filtro, and GetAllComSaldo
 * selects by an account ID and a date range.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using ralmelio.app.Helper;
using ralmelio.entities;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// Authorize on the class means no action here runs for an unauthenticated request.
    /// </summary>
    [Authorize]
    public class MovimentacaoContaController : Controller
    {
        /// <summary>
        /// Passes no model, so any records shown must come from the JSON actions below.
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
        /// A missing or unparsable id fails in MVC parameter binding, before the try block, so no
        /// envelope is produced.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            var ret = new JsonResponse();
            String json;
            try
            {
                // Start time for the elapsed-seconds message, which is formatted N2, so 0.456 s
                // becomes "0.46 segundos." in an en-US culture.
                var ini = DateTime.Now;
                // A new biz object for each request receives the caller's credentials before use.
                var metodo = new biz.MovimentacaoConta { Credentials = User.GetCredentials() };
                ret.Data = metodo.Get(id);
                ret.Status = JsonResponseStatus.Êxito;
                ret.Message = $"{(DateTime.Now - ini).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = ex.Message;
                ret.Exception = ex;
            }
            json = ret.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

         /// <summary>
         /// filtro, filtroDe and filtroAte are three separately bound objects of the same type,
         /// forwarded in that order; skip and take fall back to 0 and 20 when absent.
         /// </summary>
         [HttpPost]
       public ActionResult GetAll(string chaves, MovimentacaoConta filtro, MovimentacaoConta filtroDe, MovimentacaoConta filtroAte, string sortExpression, int? skip, int? take)
        {
            var ret = new JsonResponse();
            String json;
            try
            {
                var ini = DateTime.Now;
                var metodo = new biz.MovimentacaoConta { Credentials = User.GetCredentials() };
                var items =
                    metodo.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression, skip ?? 0, take ?? 20);
                ret.Data = items;
                ret.Status = JsonResponseStatus.Êxito;
                ret.Message = $"{items.Count:N0} registro(s) {(DateTime.Now - ini).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = ex.Message;
                ret.Exception = ex;
            }
            json = ret.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// contaAnaliticaID and dataDe are non-nullable, so a request missing either fails in
        /// binding before the try block. dataAte may be omitted and then reaches the biz layer as
        /// null, and this call takes no skip or take.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllComSaldo(Guid contaAnaliticaID, DateTime dataDe, DateTime? dataAte)
        {
            var ret = new JsonResponse();
            String json;
            try
            {
                var ini = DateTime.Now;
                var metodo = new biz.MovimentacaoConta { Credentials = User.GetCredentials() };
                var items = metodo.GetAllComSaldo(contaAnaliticaID, dataDe, dataAte);
                ret.Data = items;
                ret.Status = JsonResponseStatus.Êxito;
                // The message puts the item count first, for example "35 registro(s) 0.12
                // segundos.".
                ret.Message = $"{items.Count:N0} registro(s) {(DateTime.Now - ini).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = ex.Message;
                ret.Exception = ex;
            }
            json = ret.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Takes the same chaves and three filters as GetAll but no sort or paging.
        /// </summary>
        [HttpPost]
        public ActionResult Count(string chaves, MovimentacaoConta filtro, MovimentacaoConta filtroDe, MovimentacaoConta filtroAte)
        {
            var ret = new JsonResponse();
            String json;
            try
            {
                var ini = DateTime.Now;
                var metodo = new biz.MovimentacaoConta { Credentials = User.GetCredentials() };
                ret.Data = metodo.Count(chaves, filtro, filtroDe, filtroAte);
                ret.Status = JsonResponseStatus.Êxito;
                ret.Message = $"{(DateTime.Now - ini).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = ex.Message;
                ret.Exception = ex;
            }
            json = ret.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Binds a ContaContabil, not a MovimentacaoConta, from the posted fields and hands it to
        /// the biz PrepareNew.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNew(ContaContabil item)
        {
            var ret = new JsonResponse();
            String json;
            try
            {
                var ini = DateTime.Now;
                var metodo = new biz.MovimentacaoConta { Credentials = User.GetCredentials() };
                ret.Data = metodo.PrepareNew(item);
                ret.Status = JsonResponseStatus.Êxito;
                ret.Message = $"{(DateTime.Now - ini).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = ex.Message;
                ret.Exception = ex;
            }
            json = ret.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Save(MovimentacaoConta item)
        {
            var ret = new JsonResponse();
            String json;
            try
            {
                var ini = DateTime.Now;
                var metodo = new biz.MovimentacaoConta { Credentials = User.GetCredentials() };
                // Data carries the result of the biz Save rather than the posted item.
                ret.Data = metodo.Save(item);
                ret.Status = JsonResponseStatus.Êxito;
                ret.Message = $"{(DateTime.Now - ini).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = ex.Message;
                ret.Exception = ex;
            }
            json = ret.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            // Delete leaves Data unset, so the reply carries only Status and Message.
            var ret = new JsonResponse();
            String json;
            try
            {
                var ini = DateTime.Now;
                var metodo = new biz.MovimentacaoConta { Credentials = User.GetCredentials() };
                metodo.Delete(id);
                ret.Status = JsonResponseStatus.Êxito;
                ret.Message = $"{(DateTime.Now - ini).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                // Any exception, including one from the credential lookup, ends here and is
                // returned as Falha instead of propagating.
                ret.Status = JsonResponseStatus.Falha;
                ret.Message = ex.Message;
                ret.Exception = ex;
            }
            // Runs after both branches, so every request that reaches the body gets a serialized
            // envelope.
            json = ret.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }
    }
}
