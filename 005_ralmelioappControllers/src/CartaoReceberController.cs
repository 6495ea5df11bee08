/*
 * Serves the CartaoReceber partial views and a set of POST actions that pass requests to a
 * biz::CartaoReceber object and return the result as JSON. Each data action creates its own biz
 * instance and sets Credentials from the signed-in user. It then calls one operation on that
 * instance, on its ParcelaCartaoReceber member, or on
 * ParcelaCartaoReceber.LiquidacaoCartaoReceber, and wraps the outcome in a JsonResponse with a
 * status and an elapsed-time message. Nothing is shared between actions or requests. Exceptions
 * from the biz layer become a Falha response rather than an HTTP error.
 */
namespace ralmelio.app.Controllers
{
    using System;
    using System.Linq;
    using System.Web.Mvc;

    using entities = ralmelio.entities;
    using biz = ralmelio.biz;
    using ralmelio.app.Helper;


    /// <summary>
    /// The class-level Authorize attribute covers every action, including the plain view actions,
    /// so MVC turns away unauthenticated requests before any action code runs.
    /// </summary>
    [Authorize]
    public class CartaoReceberController : System.Web.Mvc.Controller
    {
        #region Cartao Receber

        /// <summary>
        /// Index, Detail, Add and Edit render the partial view named after the action with no
        /// model. Any data those views show has to come from the JSON actions below.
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
        /// Loads one record by id through biz.Get and returns it as Data. This action follows the
        /// same pattern as every data action in this controller: build the response, time the call,
        /// set credentials, call the biz layer, and catch any failure.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            // The response is created before the try block so that the catch block can fill in the
            // same object and the code after the catch always has something to serialize.
            var jsonResponse = new JsonResponse();
            try
            {
                // The start time comes from the wall clock, so the reported time covers creating
                // the biz object, reading credentials and the biz call. It does not cover
                // serialization.
                var begin = DateTime.Now;

                var biz = new biz::CartaoReceber();
                // Credentials must be assigned before any biz method runs, because the biz object
                // is new and gets the current user's identity only from this line.
                biz.Credentials = this.User.GetCredentials();

                jsonResponse.Data = biz.Get(id);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                // N2 rounds the elapsed seconds to two decimals. For example, 0.4567 s becomes
                // "0.46 segundos." under an en-US culture, and the decimal separator follows the
                // current culture.
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - begin).TotalSeconds);

            }
            catch (Exception ex)
            {
                // On any exception, Status becomes Falha, Message carries the exception text, and
                // the exception object itself is attached. Data keeps whatever value it had, so
                // the client must read Status rather than Data to detect failure.
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;

            }

            // Serialization runs outside the try block, so an exception thrown by JsonSerialize is
            // not turned into a Falha response and reaches MVC instead.
            string json = jsonResponse.JsonSerialize();
            // A ContentResult with a hand-set content type is returned whether the call succeeded
            // or failed, so the HTTP status stays the default 200 and success can be told only
            // from the Status field.
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// GetAll lists records matching the model-bound chaves string and the three filter
        /// objects, ordered by sortExpression, one page at a time. Any of these inputs may arrive
        /// as null if the client omits them, and the biz layer decides what null means.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(
            string chaves,
            entities::CartaoReceber filtro, entities::CartaoReceber filtroDe, entities::CartaoReceber filtroAte,
            string sortExpression,
            int? skip, int? take)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                var begin = DateTime.Now;

                var biz = new biz::CartaoReceber();
                biz.Credentials = this.User.GetCredentials();

                // Missing paging values fall back to skip 0 and take 20. For example, a post with
                // skip=40 and no take calls GetAll with 40 and 20, and a post with neither calls
                // it with 0 and 20.
                var items = biz.GetAll(
                    chaves,
                    filtro, filtroDe, filtroAte,
                    sortExpression,
                    skip ?? 0, take ?? 20);
                jsonResponse.Data = items;
                jsonResponse.Status = JsonResponseStatus.Êxito;
                // items.Count is the size of what GetAll returned, not the result of the separate
                // Count action. N0 adds group separators, so 1234 items in 0.5 s reads "1,234
                // registro(s) 0.50 segundos." under en-US.
                jsonResponse.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.",
                    items.Count, (DateTime.Now - begin).TotalSeconds);

            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;

            }

            string json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Count takes the same chaves and filter inputs as GetAll but no sort or paging. This lets
        /// a client pair it with GetAll to size a paged list, and returns the biz count as Data.
        /// </summary>
        [HttpPost]
        public ActionResult Count(
            string chaves,
            entities::CartaoReceber filtro, entities::CartaoReceber filtroDe, entities::CartaoReceber filtroAte)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                var begin = DateTime.Now;

                var biz = new biz::CartaoReceber();
                biz.Credentials = this.User.GetCredentials();

                jsonResponse.Data = biz.Count(
                    chaves,
                    filtro, filtroDe, filtroAte);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.",
                    (DateTime.Now - begin).TotalSeconds);

            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;

            }

            string json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Takes no input and returns, as Data, whatever object biz.PrepareNew builds for the
        /// current user.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNew()
        {
            var jsonResponse = new JsonResponse();
            try
            {
                var begin = DateTime.Now;

                var biz = new biz::CartaoReceber();
                biz.Credentials = this.User.GetCredentials();

                jsonResponse.Data = biz.PrepareNew();
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - begin).TotalSeconds);

            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;

            }

            string json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Sends the client-posted item to biz.Prepare and returns that method's result as Data.
        /// The model binder builds item from the posted fields.
        /// </summary>
        [HttpPost]
        public ActionResult Prepare(entities::CartaoReceber item)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                var begin = DateTime.Now;

                var biz = new biz::CartaoReceber();
                biz.Credentials = this.User.GetCredentials();

                jsonResponse.Data = biz.Prepare(item);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - begin).TotalSeconds);

            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;

            }

            string json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Sends the posted item to biz.Save and returns the value Save gives back as Data. Any
        /// validation failure raised by the biz layer arrives as a Falha response with that
        /// exception's message.
        /// </summary>
        [HttpPost]
        public ActionResult Save(entities::CartaoReceber item)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                var begin = DateTime.Now;

                var biz = new biz::CartaoReceber();
                biz.Credentials = this.User.GetCredentials();

                jsonResponse.Data = biz.Save(item);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - begin).TotalSeconds);

            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;

            }

            string json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Delete has no value to return, so a successful response carries only Status and the
        /// timing message, and Data is left unset.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                var begin = DateTime.Now;

                var biz = new biz::CartaoReceber();
                biz.Credentials = this.User.GetCredentials();

                // If biz.Delete throws, for example because the id is unknown to the biz layer,
                // the catch block reports it as Falha.
                biz.Delete(id);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - begin).TotalSeconds);

            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;

            }

            string json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        #endregion

        #region Parcela Cartao Receber

        /// <summary>
        /// Each installment action still builds a top-level biz::CartaoReceber and reaches
        /// installments through its ParcelaCartaoReceber member. The credentials set on that parent
        /// are therefore the only ones this controller assigns for these calls.
        /// </summary>
        [HttpPost]
        public ActionResult GetParcelaCartaoReceber(Guid id)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                var begin = DateTime.Now;

                var biz = new biz::CartaoReceber();
                biz.Credentials = this.User.GetCredentials();

                jsonResponse.Data = biz.ParcelaCartaoReceber.Get(id);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - begin).TotalSeconds);

            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;

            }

            string json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Lists installments with the same chaves, filter, sort and paging inputs as GetAll. It
        /// uses the same defaults of skip 0 and take 20 when paging values are absent.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllParcelaCartaoReceber(
            string chaves,
            entities::ParcelaCartaoReceber filtro, entities::ParcelaCartaoReceber filtroDe, entities::ParcelaCartaoReceber filtroAte,
            string sortExpression,
            int? skip, int? take)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                var begin = DateTime.Now;

                var biz = new biz::CartaoReceber();
                biz.Credentials = this.User.GetCredentials();

                var items = biz.ParcelaCartaoReceber.GetAll(
                    chaves,
                    filtro, filtroDe, filtroAte,
                    sortExpression,
                    skip ?? 0, take ?? 20);
                jsonResponse.Data = items;
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.",
                    items.Count, (DateTime.Now - begin).TotalSeconds);

            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;

            }

            string json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Counts installments matching the same chaves and filter inputs used by
        /// GetAllParcelaCartaoReceber, without sorting or paging.
        /// </summary>
        [HttpPost]
        public ActionResult CountParcelaCartaoReceber(
            string chaves,
            entities::ParcelaCartaoReceber filtro, entities::ParcelaCartaoReceber filtroDe, entities::ParcelaCartaoReceber filtroAte)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                var begin = DateTime.Now;

                var biz = new biz::CartaoReceber();
                biz.Credentials = this.User.GetCredentials();

                jsonResponse.Data = biz.ParcelaCartaoReceber.Count(
                    chaves,
                    filtro, filtroDe, filtroAte);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.",
                    (DateTime.Now - begin).TotalSeconds);

            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;

            }

            string json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Passes the same chaves and filters to ParcelaCartaoReceber.Totalize and returns its
        /// result as Data unchanged. The message reports only the elapsed time, with no record
        /// count.
        /// </summary>
        [HttpPost]
        public ActionResult TotalizeParcelaCartaoReceber(
            string chaves,
            entities::ParcelaCartaoReceber filtro, entities::ParcelaCartaoReceber filtroDe, entities::ParcelaCartaoReceber filtroAte)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                var begin = DateTime.Now;

                var biz = new biz::CartaoReceber();
                biz.Credentials = this.User.GetCredentials();

                jsonResponse.Data = biz.ParcelaCartaoReceber.Totalize(
                    chaves,
                    filtro, filtroDe, filtroAte);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.",
                    (DateTime.Now - begin).TotalSeconds);

            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;

            }

            string json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// This action takes the parent entities::CartaoReceber, not an installment, so the client
        /// posts the parent record and the biz layer builds the new installment from it.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewParcelaCartaoReceber(entities::CartaoReceber item)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                var begin = DateTime.Now;

                var biz = new biz::CartaoReceber();
                biz.Credentials = this.User.GetCredentials();

                jsonResponse.Data = biz.ParcelaCartaoReceber.PrepareNew(item);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - begin).TotalSeconds);

            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;

            }

            string json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Sends a posted installment to ParcelaCartaoReceber.Prepare and returns that method's
        /// result as Data.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareParcelaCartaoReceber(entities::ParcelaCartaoReceber item)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                var begin = DateTime.Now;

                var biz = new biz::CartaoReceber();
                biz.Credentials = this.User.GetCredentials();

                jsonResponse.Data = biz.ParcelaCartaoReceber.Prepare(item);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - begin).TotalSeconds);

            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;

            }

            string json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Saves a posted installment through ParcelaCartaoReceber.Save and returns the value it
        /// gives back as Data.
        /// </summary>
        [HttpPost]
        public ActionResult SaveParcelaCartaoReceber(entities::ParcelaCartaoReceber item)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                var begin = DateTime.Now;

                var biz = new biz::CartaoReceber();
                biz.Credentials = this.User.GetCredentials();

                jsonResponse.Data = biz.ParcelaCartaoReceber.Save(item);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - begin).TotalSeconds);

            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;

            }

            string json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Deletes an installment by id. As with Delete, a successful response carries no Data.
        /// </summary>
        [HttpPost]
        public ActionResult DeleteParcelaCartaoReceber(Guid id)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                var begin = DateTime.Now;

                var biz = new biz::CartaoReceber();
                biz.Credentials = this.User.GetCredentials();

                biz.ParcelaCartaoReceber.Delete(id);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - begin).TotalSeconds);

            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;

            }

            string json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        #endregion

        #region Liquidacao Cartao Receber

        /// <summary>
        /// This is the only data action without HttpPost, so MVC routes any HTTP verb to it. It
        /// reads one record two levels down, through ParcelaCartaoReceber.LiquidacaoCartaoReceber.
        /// </summary>
        public ActionResult GetLiquidacaoCartaoReceber(Guid id)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                var begin = DateTime.Now;

                var biz = new biz::CartaoReceber();
                biz.Credentials = this.User.GetCredentials();

                jsonResponse.Data = biz.ParcelaCartaoReceber.LiquidacaoCartaoReceber.Get(id);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - begin).TotalSeconds);

            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;

            }

            string json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Unlike the other list actions, this one has no chaves parameter. Filtering relies only
        /// on the three filter objects, with sort and the usual defaults of skip 0 and take 20.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllLiquidacaoCartaoReceber(
            entities::LiquidacaoCartaoReceber filtro, entities::LiquidacaoCartaoReceber filtroDe, entities::LiquidacaoCartaoReceber filtroAte,
            string sortExpression,
            int? skip, int? take)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                var begin = DateTime.Now;

                var biz = new biz::CartaoReceber();
                biz.Credentials = this.User.GetCredentials();

                var items = biz.ParcelaCartaoReceber.LiquidacaoCartaoReceber.GetAll(
                    filtro, filtroDe, filtroAte,
                    sortExpression,
                    skip ?? 0, take ?? 20);
                jsonResponse.Data = items;
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.",
                    items.Count, (DateTime.Now - begin).TotalSeconds);

            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;

            }

            string json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Counts with the same three filter objects used by GetAllLiquidacaoCartaoReceber and no
        /// chaves, so the two stay comparable when a client pages through results.
        /// </summary>
        [HttpPost]
        public ActionResult CountLiquidacaoCartaoReceber(
            entities::LiquidacaoCartaoReceber filtro, entities::LiquidacaoCartaoReceber filtroDe, entities::LiquidacaoCartaoReceber filtroAte)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                var begin = DateTime.Now;

                var biz = new biz::CartaoReceber();
                biz.Credentials = this.User.GetCredentials();

                jsonResponse.Data = biz.ParcelaCartaoReceber.LiquidacaoCartaoReceber.Count(
                    filtro, filtroDe, filtroAte);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.",
                    (DateTime.Now - begin).TotalSeconds);

            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;

            }

            string json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// This action takes the parent entities::ParcelaCartaoReceber, so the client posts the
        /// installment and LiquidacaoCartaoReceber.PrepareNew builds from it.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewLiquidacaoCartaoReceber(entities::ParcelaCartaoReceber item)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                var begin = DateTime.Now;

                var biz = new biz::CartaoReceber();
                biz.Credentials = this.User.GetCredentials();

                jsonResponse.Data = biz.ParcelaCartaoReceber.LiquidacaoCartaoReceber.PrepareNew(item);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - begin).TotalSeconds);

            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;

            }

            string json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Sends a posted LiquidacaoCartaoReceber entity to the nested Prepare method and returns
        /// its result as Data.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareLiquidacaoCartaoReceber(entities::LiquidacaoCartaoReceber item)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                var begin = DateTime.Now;

                var biz = new biz::CartaoReceber();
                biz.Credentials = this.User.GetCredentials();

                jsonResponse.Data = biz.ParcelaCartaoReceber.LiquidacaoCartaoReceber.Prepare(item);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - begin).TotalSeconds);

            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;

            }

            string json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        #endregion
    }
}
