/*
 * Serves card-payable records and their two nested levels, ParcelaCartaoPagar and
 * LiquidacaoCartaoPagar, to a browser client as JSON endpoints, plus four actions that return
 * partial views. Every JSON action takes the same path: it notes a start time, builds a new
 * biz.CartaoPagar that carries the current user's credentials, and calls one method on it or on
 * its ParcelaCartaoPagar or ParcelaCartaoPagar.LiquidacaoCartaoPagar member. It then wraps the
 * result in a JsonResponse with a status and a timing message. No state is kept between requests,
 * because each call builds its own business object. Errors raised inside the try blocks never
 * surface as HTTP errors; they come back as a Falha status in the JSON body.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ralmelio.app.Helper;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// Because [Authorize] sits on the class, it covers every action, so MVC's authorization filter
    /// turns away an unauthenticated request before any action runs. Each action below therefore
    /// runs for an authenticated User, whose credentials it hands to the business layer.
    /// </summary>
    [Authorize]
    public class CartaoPagarController : Controller
    {
        #region Metodos para leitura

        /// <summary>
        /// Index, Detail, Add and Edit pass no model, so the partial view returned carries no
        /// record data from this controller. MVC finds the view by convention from the action name
        /// and renders it without a layout; records reach the client only through the JSON actions
        /// below.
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
            var json = new JsonResponse();
            try
            {
                // The clock starts before the business object is built, so the reported time
                // includes its construction as well as the call. With "{0:N2}", an elapsed 0.4567
                // seconds prints as 0.46, using the current culture's decimal separator.
                var start = DateTime.Now;
                // Credentials are set in the object initializer, right after construction and
                // before any method on the object is called. Every JSON action in this controller
                // builds its business object the same way.
                var db = new biz.CartaoPagar { Credentials = User.GetCredentials() };
                json.Data = db.Get(id);
                // Status is set only after Get returns. If Get throws, this line is skipped,
                // control jumps to the catch, and the response reports Falha instead.
                json.Status = JsonResponseStatus.Êxito;
                json.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                // Every exception type from the business call lands here, and its Message becomes
                // the text the client sees in place of the timing.
                json.Status = JsonResponseStatus.Falha;
                json.Message = ex.Message;
                // The exception goes into the response, which keeps only its message
                // (JsonResponse.Exception).
                json.Exception = ex;
            }

            // Serialization runs outside the try, so an exception thrown by JsonSerialize is not
            // turned into a Falha response; it propagates to MVC instead.
            var resultado = json.JsonSerialize();

            // This ContentResult sets no status code, so the HTTP status is 200 for both Êxito and
            // Falha. A client must read the Status field in the body to tell success from failure.
            return new ContentResult { Content = resultado, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult GetAll(string chaves, entities.CartaoPagar filtro, entities.CartaoPagar filtroDe, entities.CartaoPagar filtroAte, string sortExpression, int? skip = null, int? take = null)
        {
            var json = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var db = new biz.CartaoPagar { Credentials = User.GetCredentials() };
                // A null skip becomes 0 and a null take becomes 20. A request that sends neither
                // asks for the first 20 records, and skip=40 with take=20 asks for the third page
                // of 20.
                var retorno = db.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression, skip ?? 0, take ?? 20);
                json.Data = retorno;
                json.Status = JsonResponseStatus.Êxito;
                // retorno.Count is the size of the page just returned, not the total that match
                // the filters; the Count action reports that total. For example, if the business
                // layer pages as asked and 95 records match, skip=80 with take=20 yields a message
                // of 15 registro(s).
                json.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", retorno.Count, (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = ex.Message;
                json.Exception = ex;
            }

            var resultado = json.JsonSerialize();

            return new ContentResult { Content = resultado, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Count(string chaves, entities.CartaoPagar filtro, entities.CartaoPagar filtroDe, entities.CartaoPagar filtroAte)
        {
            var json = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var db = new biz.CartaoPagar { Credentials = User.GetCredentials() };
                json.Data = db.Count(chaves, filtro, filtroDe, filtroAte);
                json.Status = JsonResponseStatus.Êxito;
                json.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = ex.Message;
                json.Exception = ex;
            }

            var resultado = json.JsonSerialize();

            return new ContentResult { Content = resultado, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult GetParcelaCartaoPagar(Guid id)
        {
            var json = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                // The parcel level is reached through the top-level object. That object is still
                // built here because it is the only place this controller sets Credentials.
                var db = new biz.CartaoPagar { Credentials = User.GetCredentials() };
                json.Data = db.ParcelaCartaoPagar.Get(id);
                json.Status = JsonResponseStatus.Êxito;
                json.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = ex.Message;
                json.Exception = ex;
            }

            var resultado = json.JsonSerialize();

            return new ContentResult { Content = resultado, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult GetAllParcelaCartaoPagar(string chaves, entities.ParcelaCartaoPagar filtro, entities.ParcelaCartaoPagar filtroDe, entities.ParcelaCartaoPagar filtroAte, string sortExpression, int? skip = null, int? take = null)
        {
            var json = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var db = new biz.CartaoPagar { Credentials = User.GetCredentials() };
                var retorno = db.ParcelaCartaoPagar.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression, skip ?? 0, take ?? 20);
                json.Data = retorno;
                json.Status = JsonResponseStatus.Êxito;
                // As in GetAll, the count in the message is the size of the returned page, not the
                // total matched by the filters; CountParcelaCartaoPagar reports that total.
                json.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", retorno.Count, (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = ex.Message;
                json.Exception = ex;
            }

            var resultado = json.JsonSerialize();

            return new ContentResult { Content = resultado, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult CountParcelaCartaoPagar(string chaves, entities.ParcelaCartaoPagar filtro, entities.ParcelaCartaoPagar filtroDe, entities.ParcelaCartaoPagar filtroAte)
        {
            var json = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var db = new biz.CartaoPagar { Credentials = User.GetCredentials() };
                json.Data = db.ParcelaCartaoPagar.Count(chaves, filtro, filtroDe, filtroAte);
                json.Status = JsonResponseStatus.Êxito;
                json.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = ex.Message;
                json.Exception = ex;
            }

            var resultado = json.JsonSerialize();

            return new ContentResult { Content = resultado, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult TotalizeParcelaCartaoPagar(string chaves, entities.ParcelaCartaoPagar filtro, entities.ParcelaCartaoPagar filtroDe, entities.ParcelaCartaoPagar filtroAte)
        {
            var json = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var db = new biz.CartaoPagar { Credentials = User.GetCredentials() };
                json.Data = db.ParcelaCartaoPagar.Totalize(chaves, filtro, filtroDe, filtroAte);
                json.Status = JsonResponseStatus.Êxito;
                json.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = ex.Message;
                json.Exception = ex;
            }

            var resultado = json.JsonSerialize();

            return new ContentResult { Content = resultado, ContentType = "application/json" };
        }

        /// <summary>
        /// Unlike the JSON actions around it, this one has no [HttpPost], so MVC routes both GET
        /// and POST requests to it. Because it returns a ContentResult rather than a JsonResult, no
        /// JsonRequestBehavior check applies to a GET.
        /// </summary>
        public ActionResult GetLiquidacaoCartaoPagar(Guid id)
        {
            var json = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var db = new biz.CartaoPagar { Credentials = User.GetCredentials() };
                // Liquidation records sit two levels down and are reached through
                // ParcelaCartaoPagar.LiquidacaoCartaoPagar on this request's own business object.
                json.Data = db.ParcelaCartaoPagar.LiquidacaoCartaoPagar.Get(id);
                json.Status = JsonResponseStatus.Êxito;
                json.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = ex.Message;
                json.Exception = ex;
            }

            var resultado = json.JsonSerialize();

            return new ContentResult { Content = resultado, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult GetAllLiquidacaoCartaoPagar(entities.LiquidacaoCartaoPagar filtro, entities.LiquidacaoCartaoPagar filtroDe, entities.LiquidacaoCartaoPagar filtroAte, string sortExpression, int? skip = null, int? take = null)
        {
            var json = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var db = new biz.CartaoPagar { Credentials = User.GetCredentials() };
                // skip and take get the same defaults as at the upper levels; only the filter type
                // and the missing chaves differ from GetAllParcelaCartaoPagar.
                var retorno = db.ParcelaCartaoPagar.LiquidacaoCartaoPagar.GetAll(filtro, filtroDe, filtroAte, sortExpression, skip ?? 0, take ?? 20);
                json.Data = retorno;
                json.Status = JsonResponseStatus.Êxito;
                json.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", retorno.Count, (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = ex.Message;
                json.Exception = ex;
            }

            var resultado = json.JsonSerialize();

            return new ContentResult { Content = resultado, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult CountLiquidacaoCartaoPagar(entities.LiquidacaoCartaoPagar filtro, entities.LiquidacaoCartaoPagar filtroDe, entities.LiquidacaoCartaoPagar filtroAte)
        {
            var json = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var db = new biz.CartaoPagar { Credentials = User.GetCredentials() };
                json.Data = db.ParcelaCartaoPagar.LiquidacaoCartaoPagar.Count(filtro, filtroDe, filtroAte);
                json.Status = JsonResponseStatus.Êxito;
                json.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = ex.Message;
                json.Exception = ex;
            }

            var resultado = json.JsonSerialize();

            return new ContentResult { Content = resultado, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult PrepareNew()
        {
            var json = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var db = new biz.CartaoPagar { Credentials = User.GetCredentials() };
                json.Data = db.PrepareNew();
                json.Status = JsonResponseStatus.Êxito;
                json.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = ex.Message;
                json.Exception = ex;
            }

            var resultado = json.JsonSerialize();

            return new ContentResult { Content = resultado, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Prepare(entities.CartaoPagar item)
        {
            var json = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var db = new biz.CartaoPagar { Credentials = User.GetCredentials() };
                json.Data = db.Prepare(item);
                json.Status = JsonResponseStatus.Êxito;
                json.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = ex.Message;
                json.Exception = ex;
            }

            var resultado = json.JsonSerialize();

            return new ContentResult { Content = resultado, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult PrepareNewParcelaCartaoPagar(entities.CartaoPagar cartao)
        {
            var json = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var db = new biz.CartaoPagar { Credentials = User.GetCredentials() };
                json.Data = db.ParcelaCartaoPagar.PrepareNew(cartao);
                json.Status = JsonResponseStatus.Êxito;
                json.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = ex.Message;
                json.Exception = ex;
            }

            var resultado = json.JsonSerialize();

            return new ContentResult { Content = resultado, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult PrepareParcelaCartaoPagar(entities.ParcelaCartaoPagar item)
        {
            var json = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var db = new biz.CartaoPagar { Credentials = User.GetCredentials() };
                json.Data = db.ParcelaCartaoPagar.Prepare(item);
                json.Status = JsonResponseStatus.Êxito;
                json.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = ex.Message;
                json.Exception = ex;
            }

            var resultado = json.JsonSerialize();

            return new ContentResult { Content = resultado, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult PrepareNewLiquidacaoCartaoPagar(entities.ParcelaCartaoPagar parcela)
        {
            var json = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var db = new biz.CartaoPagar { Credentials = User.GetCredentials() };
                json.Data = db.ParcelaCartaoPagar.LiquidacaoCartaoPagar.PrepareNew(parcela);
                json.Status = JsonResponseStatus.Êxito;
                json.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = ex.Message;
                json.Exception = ex;
            }

            var resultado = json.JsonSerialize();

            return new ContentResult { Content = resultado, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult PrepareLiquidacaoCartaoPagar(entities.LiquidacaoCartaoPagar item)
        {
            var json = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var db = new biz.CartaoPagar { Credentials = User.GetCredentials() };
                json.Data = db.ParcelaCartaoPagar.LiquidacaoCartaoPagar.Prepare(item);
                json.Status = JsonResponseStatus.Êxito;
                json.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = ex.Message;
                json.Exception = ex;
            }

            var resultado = json.JsonSerialize();

            return new ContentResult { Content = resultado, ContentType = "application/json" };
        }

        #endregion Metodos para leitura

        #region Metodos para alteracao

        [HttpPost]
        public ActionResult Save(entities.CartaoPagar item)
        {
            var json = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var db = new biz.CartaoPagar { Credentials = User.GetCredentials() };
                json.Data = db.Save(item);
                json.Status = JsonResponseStatus.Êxito;
                json.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = ex.Message;
                json.Exception = ex;
            }

            var resultado = json.JsonSerialize();

            return new ContentResult { Content = resultado, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            var json = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var db = new biz.CartaoPagar { Credentials = User.GetCredentials() };
                // The delete's outcome is known only by whether it throws: a normal return is
                // reported as Êxito, and any exception is reported as Falha.
                db.Delete(id);
                json.Status = JsonResponseStatus.Êxito;
                json.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = ex.Message;
                json.Exception = ex;
            }

            var resultado = json.JsonSerialize();

            return new ContentResult { Content = resultado, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult SaveParcelaCartaoPagar(entities.ParcelaCartaoPagar item)
        {
            var json = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var db = new biz.CartaoPagar { Credentials = User.GetCredentials() };
                json.Data = db.ParcelaCartaoPagar.Save(item);
                json.Status = JsonResponseStatus.Êxito;
                json.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = ex.Message;
                json.Exception = ex;
            }

            var resultado = json.JsonSerialize();

            return new ContentResult { Content = resultado, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult DeleteParcelaCartaoPagar(Guid id)
        {
            var json = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var db = new biz.CartaoPagar { Credentials = User.GetCredentials() };
                // A normal return from the parcel Delete is reported as Êxito, and any exception
                // it throws becomes Falha through the catch below.
                db.ParcelaCartaoPagar.Delete(id);
                json.Status = JsonResponseStatus.Êxito;
                json.Message = string.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                json.Status = JsonResponseStatus.Falha;
                json.Message = ex.Message;
                json.Exception = ex;
            }

            var resultado = json.JsonSerialize();

            return new ContentResult { Content = resultado, ContentType = "application/json" };
        }

        #endregion Metodos para alteracao
    }
}
