/*
 * Offers get, list, count, save and delete operations over a business-layer object as POST
 * endpoints that answer in JSON, plus four actions that only return partial views. Each data
 * action builds a fresh business object, calls one method on it, and wraps the outcome in a
 * JsonResponse with a status, a payload and a message stating elapsed seconds. An exception sets
 * the status to failure and returns the exception's message and the exception object instead of an
 * error page. Every action requires an authenticated user.
 */
using System;
using ralmelio.app.Helper;
using System.Web.Mvc;
using ralmelio.biz;
using ralmelio.entities;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class TipoEntradaSaidaController : Controller
    {
        // GET: TipoEntradaSaida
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
        /// Data holds the record the business layer returns for the given id.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            var json = new JsonResponse();
            try
            {
                // The clock starts inside the try, so the elapsed time covers building the
                // business object and the call.
                var timeStart = DateTime.Now;
                var bizTipoEntradaSaida = new ralmelio.biz.TipoEntradaSaida();
                json.Data = bizTipoEntradaSaida.Get(id);
                json.Status = JsonResponseStatus.Êxito;
                // N2 uses the current culture with two decimals, so a half-second call reads 0.50
                // segundos, or 0,50 under a Portuguese culture.
                json.Message = string.Format("{0:N2} segundos.", (DateTime.Now - timeStart).TotalSeconds);
            }
            catch (Exception ex)
            {
                // On failure Data stays unset and the caller gets the exception message and
                // object.
                json.Status = JsonResponseStatus.Falha;
                json.Message = ex.Message;
                json.Exception = ex;
            }
            // The text from JsonSerialize is sent as raw content with an explicit application/json
            // type, so its serialization rules apply rather than MVC's JsonResult.
            var jsonResult = json.JsonSerialize();
            return new ContentResult { Content = jsonResult, ContentType = "application/json" };
        }

        /// <summary>
        /// Pages through records filtered by search keys and an optional active flag, in the order
        /// named by sortExpression.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(string chaves, bool? ativo, string sortExpression, int? skip, int? take)
        {
            var json = new JsonResponse();
            try
            {
                var timeStart = DateTime.Now;
                // Only this action gives the business object the signed-in user's credentials
                // before querying.
                var bizTipoEntradaSaida = new ralmelio.biz.TipoEntradaSaida
                {
                    Credentials = User.GetCredentials()
                };
                // Missing paging values default to skip 0 and take 20, so a request with neither
                // asks for the first 20 records.
                var list = bizTipoEntradaSaida.GetAll(chaves, ativo, sortExpression, skip ?? 0, take ?? 20);
                json.Data = list;
                json.Status = JsonResponseStatus.Êxito;
                // If GetAll returned null, reading Count would throw and the response would become
                // a failure; otherwise 3 records in 0.25 s reads 3 registro(s) 0.25 segundos.
                json.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", list.Count, (DateTime.Now - timeStart).TotalSeconds);
            }
            catch (Exception ex)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = ex.Message;
                json.Exception = ex;
            }
            var jsonResult = json.JsonSerialize();
            return new ContentResult { Content = jsonResult, ContentType = "application/json" };

        }

        /// <summary>
        /// Takes GetAll's filters without paging or sorting; Data holds the business layer's count.
        /// </summary>
        [HttpPost]
        public ActionResult Count(string chaves, bool? ativo)
        {
            var json = new JsonResponse();
            try
            {
                var timeStart = DateTime.Now;
                var bizTipoEntradaSaida = new ralmelio.biz.TipoEntradaSaida();
                json.Data = bizTipoEntradaSaida.Count(chaves, ativo);
                json.Status = JsonResponseStatus.Êxito;
                json.Message = string.Format("{0:N2} segundos.", (DateTime.Now - timeStart).TotalSeconds);
            }
            catch (Exception ex)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = ex.Message;
                json.Exception = ex;
            }
            var jsonResult = json.JsonSerialize();
            return new ContentResult { Content = jsonResult, ContentType = "application/json" };

        }

        /// <summary>
        /// MVC binds the item from the posted fields; Data carries whatever Save returns.
        /// </summary>
        [HttpPost]
        public ActionResult Save(ralmelio.entities.TipoEntradaSaida item)
        {
            var json = new JsonResponse();
            try
            {
                var timeStart = DateTime.Now;
                var bizTipoEntradasaida = new ralmelio.biz.TipoEntradaSaida();
                json.Data = bizTipoEntradasaida.Save(item);
                json.Status = JsonResponseStatus.Êxito;
                json.Message = string.Format("{0:N2} segundos.", (DateTime.Now - timeStart).TotalSeconds);
            }
            catch (Exception ex)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = ex.Message;
                json.Exception = ex;
            }
            var jsonResult = json.JsonSerialize();
            return new ContentResult { Content = jsonResult, ContentType = "application/json" };

        }
        /// <summary>
        /// Deletion sends no payload: the status and timing message alone report success.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            var json = new JsonResponse();
            try
            {
                var timeStart = DateTime.Now;
                var bizTipoEntradasaida = new ralmelio.biz.TipoEntradaSaida();
                bizTipoEntradasaida.Delete(id);
                json.Status = JsonResponseStatus.Êxito;
                json.Message = string.Format("{0:N2} segundos.", (DateTime.Now - timeStart).TotalSeconds);
            }
            catch (Exception ex)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = ex.Message;
                json.Exception = ex;
            }
            var jsonResult = json.JsonSerialize();
            return new ContentResult { Content = jsonResult, ContentType = "application/json" };
        }
    }
}
