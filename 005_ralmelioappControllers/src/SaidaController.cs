/*
 * Serves the partial views and JSON endpoints for Saida records, with each POST action building a
 * biz.Saida from the signed-in user's credentials and handing one operation to it. Every JSON
 * action runs the same path: start a timer, call the business object, then put its result in a
 * JsonResponse with Êxito and the elapsed seconds. If anything throws, the action puts Falha and
 * the exception's message in the response instead, and either way it serializes the response and
 * returns the text as application/json. Nothing is kept between requests, since a new business
 * object is built per call. Because failures come back as normal content, callers must read the
 * outcome from Status in the body.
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
    /// Every action here needs an authenticated user, and the POST actions pass that User to
    /// AppExtentions.GetCredentials so the business layer runs under the caller's identity.
    /// </summary>
    [Authorize]
    public class SaidaController : Controller
    {
        /// <summary>
        /// Returns the partial view with no model attached; Detail and Edit below do the same.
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
        /// Loads one Saida by id. Its result, or a Falha response carrying the exception message,
        /// is wrapped the same way as in every other JSON action here.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                // The timer starts before the business object is built, so the reported seconds
                // cover credential lookup plus the business call, but not the JSON serialization
                // done after the try block.
                var timeStart = DateTime.Now;
                //----------------------------------------------------------------
                var biz = new biz.Saida() { Credentials = AppExtentions.GetCredentials(User) };
                var item = biz.Get(id);
                //----------------------------------------------------------------
                jsonResponse.Data = item;
                jsonResponse.Status = JsonResponseStatus.Êxito;
                // For example, a 0.35 second call gives "0.35 segundos.", with the decimal
                // separator taken from the current culture because no format provider is given.
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - timeStart).TotalSeconds);
            }
            catch (Exception exception)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = exception.Message;
                // Only the exception's message is attached to the response, without its other details.
                jsonResponse.Exception = new Exception(exception.Message);
            }
            //--------------------------------------------------------------------
            var json = jsonResponse.JsonSerialize();
            // The text is already serialized by JsonSerialize, so it is returned as raw content
            // with a JSON content type instead of through MVC's Json helper. The HTTP status is
            // not changed on failure; the Falha status in the body is what signals the error.
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Returns one page of Saida records. chaves and the three Saida objects come from model
        /// binding of the posted values and go to biz.GetAll unchanged; filtroDe and filtroAte pair
        /// with filtro as separate arguments.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(string chaves, Saida filtro, Saida filtroDe, Saida filtroAte, string sortExpression, int? skip, int? take)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                var timeStart = DateTime.Now;
                //----------------------------------------------------------------
                var biz = new biz.Saida() { Credentials = AppExtentions.GetCredentials(User) };
                // Missing paging values fall back to skip 0 and take 20, so a request without them
                // gets the first 20 rows. The sort expression goes through ToDefault with "Emissao
                // desc, Codigo desc" as its fallback argument.
                var list = biz.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression.ToDefault("Emissao desc, Codigo desc"), skip ?? 0, take ?? 20);
                //----------------------------------------------------------------
                jsonResponse.Data = list;
                jsonResponse.Status = JsonResponseStatus.Êxito;
                // list.Count is the size of this page, not the overall total (Count gives that).
                // For example, 3 rows in 0.25 seconds gives "3 registro(s) 0.25 segundos.",
                // formatted with the current culture.
                jsonResponse.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", list.Count, (DateTime.Now - timeStart).TotalSeconds);
            }
            catch (Exception exception)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = exception.Message;
                jsonResponse.Exception = new Exception(exception.Message);
            }
            //--------------------------------------------------------------------
            var json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Takes the same filters as GetAll but no paging, so the total matches the list.
        /// </summary>
        [HttpPost]
        public ActionResult Count(string chaves, Saida filtro, Saida filtroDe, Saida filtroAte)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                var timeStart = DateTime.Now;
                //----------------------------------------------------------------
                var biz = new biz.Saida() { Credentials = AppExtentions.GetCredentials(User) };
                // Returns biz.Count's result as Data.
                jsonResponse.Data = biz.Count(chaves, filtro, filtroDe, filtroAte);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - timeStart).TotalSeconds);
            }
            catch (Exception exception)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = exception.Message;
                jsonResponse.Exception = new Exception(exception.Message);
            }
            //--------------------------------------------------------------------
            var json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Takes no input and returns what biz.PrepareNew builds as Data.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNew()
        {
            var jsonResponse = new JsonResponse();
            try
            {
                var timeStart = DateTime.Now;
                //----------------------------------------------------------------
                var biz = new biz.Saida() { Credentials = AppExtentions.GetCredentials(User) };
                jsonResponse.Data = biz.PrepareNew();
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - timeStart).TotalSeconds);
            }
            catch (Exception exception)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = exception.Message;
                jsonResponse.Exception = new Exception(exception.Message);
            }
            //--------------------------------------------------------------------
            var json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Sends the posted Saida through biz.Prepare and returns that method's result rather than
        /// the posted object.
        /// </summary>
        [HttpPost]
        public ActionResult Prepare(Saida item)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                var timeStart = DateTime.Now;
                //----------------------------------------------------------------
                var biz = new biz.Saida() { Credentials = AppExtentions.GetCredentials(User) };
                jsonResponse.Data = biz.Prepare(item);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - timeStart).TotalSeconds);
            }
            catch (Exception exception)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = exception.Message;
                jsonResponse.Exception = new Exception(exception.Message);
            }
            //--------------------------------------------------------------------
            var json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Asks the ItemSaida part of the business object to build an item from a product or
        /// barcode code plus the current Saida. Whatever PrepareNew returns becomes Data.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewItem(string codigoProdutoOuBarras, Saida item)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                var timeStart = DateTime.Now;
                //----------------------------------------------------------------
                var biz = new biz.Saida() { Credentials = AppExtentions.GetCredentials(User) };
                jsonResponse.Data = item = biz.ItemSaida.PrepareNew(codigoProdutoOuBarras, item);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - timeStart).TotalSeconds);
            }
            catch (Exception exception)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = exception.Message;
                jsonResponse.Exception = new Exception(exception.Message);
            }
            //--------------------------------------------------------------------
            var json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// The client receives what biz.Save returns, not its own posted item, so any values the
        /// business layer sets during saving reach the page through Data.
        /// </summary>
        [HttpPost]
        public ActionResult Save(Saida item)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                var timeStart = DateTime.Now;
                //----------------------------------------------------------------
                var biz = new biz.Saida() { Credentials = AppExtentions.GetCredentials(User) };
                jsonResponse.Data = biz.Save(item);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - timeStart).TotalSeconds);
            }
            catch (Exception exception)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = exception.Message;
                jsonResponse.Exception = new Exception(exception.Message);
            }
            //--------------------------------------------------------------------
            var json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Deletes by id. Data is never assigned, so on success the client gets only the Êxito
        /// status and the elapsed time.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                var timeStart = DateTime.Now;
                //----------------------------------------------------------------
                var biz = new biz.Saida() { Credentials = AppExtentions.GetCredentials(User) };
                // If Delete throws, the catch below turns the message into a Falha response, so
                // nothing reports a partial deletion separately.
                biz.Delete(id);
                //----------------------------------------------------------------
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - timeStart).TotalSeconds);
            }
            catch (Exception exception)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = exception.Message;
                jsonResponse.Exception = new Exception(exception.Message);
            }
            //--------------------------------------------------------------------
            var json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// The id is nullable here, unlike Delete and Get, so a request without an id still reaches
        /// the business layer.
        /// </summary>
        [HttpPost]
        public ActionResult Cancel(Guid? id)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                var timeStart = DateTime.Now;
                //----------------------------------------------------------------
                var biz = new biz.Saida() { Credentials = AppExtentions.GetCredentials(User) };
                // A missing id is passed on as Guid.Empty; what that means is left to biz.Cancel.
                jsonResponse.Data = biz.Cancel(id ?? Guid.Empty);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - timeStart).TotalSeconds);
            }
            catch (Exception exception)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = exception.Message;
                jsonResponse.Exception = new Exception(exception.Message);
            }
            //--------------------------------------------------------------------
            var json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Calls biz.GenerateRomaneio for the given Saida id and returns its result as Data.
        /// </summary>
        [HttpPost]
        public ActionResult GenerateRomaneio(Guid id)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                var timeStart = DateTime.Now;
                //----------------------------------------------------------------
                var biz = new biz.Saida() { Credentials = AppExtentions.GetCredentials(User) };
                jsonResponse.Data = biz.GenerateRomaneio(id);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - timeStart).TotalSeconds);
            }
            catch (Exception exception)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = exception.Message;
                jsonResponse.Exception = new Exception(exception.Message);
            }
            //--------------------------------------------------------------------
            var json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }


        /// <summary>
        /// Sends the Saida for emission through the business layer. Unlike the other actions, it
        /// can report Falha even when no exception is thrown.
        /// </summary>
        [HttpPost]
        public ActionResult EnviarEmissaoSefaz(Saida saida)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                var timeStart = DateTime.Now;
                //----------------------------------------------------------------
                var biz = new biz.Saida() { Credentials = AppExtentions.GetCredentials(User) };
                // The returned object is kept in a local because its NotaFiscal is inspected
                // below, after it has already been placed in Data.
                var result = biz.EnviarEmissaoSefaz(saida);
                //----------------------------------------------------------------
                jsonResponse.Data = result;
                jsonResponse.Status = JsonResponseStatus.Êxito;
                // The status is downgraded to Falha when the Sefaz status of the returned
                // NotaFiscal is Rejeitada, or when IndicaPreNota is true. The null-conditional
                // chain keeps a missing NotaFiscal or Sefaz from throwing and leaves the status as
                // Êxito.
                if ((result != null && result.NotaFiscal?.Sefaz?.Status == NotaFiscalSefazStatus.Rejeitada)
                    || (result != null && result.NotaFiscal?.IndicaPreNota == true))
                {
                    jsonResponse.Status = JsonResponseStatus.Falha;
                    // The NotaFiscal's Notas text becomes the start of the message. Data still
                    // holds the result, so the page can show the rejected or pre-note object.
                    jsonResponse.Message = result.NotaFiscal.Notas + ". ";
                }
                    
                // Uses += so the timing follows any Notas text. On success Message was not set
                // here, and concatenating a null string yields just the timing. For example, Notas
                // "X" in 1.2 seconds gives "X. (1.20 segundos)".
                jsonResponse.Message += string.Format("({0:N2} segundos)", (DateTime.Now - timeStart).TotalSeconds);
            }
            catch (Exception exception)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = exception.Message;
                jsonResponse.Exception = new Exception(exception.Message);
                // On an exception the posted Saida is echoed back as Data, so the page gets its
                // own object back after the failure.
                jsonResponse.Data = saida;
            }
            //--------------------------------------------------------------------
            var json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Uses the standard pattern, and the result is not inspected, so Status reflects only
        /// whether biz.EnviarCancelamentoSefaz threw.
        /// </summary>
        [HttpPost]
        public ActionResult EnviarCancelamentoSefaz(Saida saida)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                var timeStart = DateTime.Now;
                //----------------------------------------------------------------
                var biz = new biz.Saida() { Credentials = AppExtentions.GetCredentials(User) };
                jsonResponse.Data = biz.EnviarCancelamentoSefaz(saida);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - timeStart).TotalSeconds);
            }
            catch (Exception exception)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = exception.Message;
                jsonResponse.Exception = new Exception(exception.Message);
            }
            //--------------------------------------------------------------------
            var json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Same as cancellation: any outcome carried inside the returned object is passed to the
        /// client in Data without changing Status.
        /// </summary>
        [HttpPost]
        public ActionResult EnviarInutilizacaoSefaz(Saida saida)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                var timeStart = DateTime.Now;
                //----------------------------------------------------------------
                var biz = new biz.Saida() { Credentials = AppExtentions.GetCredentials(User) };
                jsonResponse.Data = biz.EnviarInutilizacaoSefaz(saida);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - timeStart).TotalSeconds);
            }
            catch (Exception exception)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = exception.Message;
                jsonResponse.Exception = new Exception(exception.Message);
            }
            //--------------------------------------------------------------------
            var json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Same standard pattern for the Sefaz query; only an exception produces Falha.
        /// </summary>
        [HttpPost]
        public ActionResult EnviarConsultaSefaz(Saida saida)
        {
            var jsonResponse = new JsonResponse();
            try
            {
                var timeStart = DateTime.Now;
                //----------------------------------------------------------------
                var biz = new biz.Saida() { Credentials = AppExtentions.GetCredentials(User) };
                jsonResponse.Data = biz.EnviarConsultaSefaz(saida);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - timeStart).TotalSeconds);
            }
            catch (Exception exception)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = exception.Message;
                jsonResponse.Exception = new Exception(exception.Message);
            }
            //--------------------------------------------------------------------
            var json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }
    }
}
