/*
 * Exposes JSON endpoints to an authenticated web client for reading, counting, preparing, saving
 * and deleting FaturaPagar records, their TituloPagar children and the LiquidacaoTituloPagar
 * entries under those, plus four partial views. Every JSON action follows one pattern. It creates
 * a fresh biz.FaturaPagar, assigns the signed-in user's credentials and makes one business call,
 * either directly, through its TituloPagar property, or through TituloPagar.LiquidacaoTituloPagar.
 * It then wraps the outcome in a JsonResponse. No state survives between requests, because each
 * action builds its own business object. Exceptions thrown inside an action are caught and
 * reported in the JSON body, not as HTTP error statuses.
 */
using ralmelio.app.Helper;
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Web.Mvc;

namespace ralmelio.app.Controllers
{

    /// <summary>
    /// The Authorize filter covers every action below. MVC rejects an unauthenticated request
    /// before any business object is created or any JSON envelope is built.
    /// </summary>
    [Authorize]
    public class FaturaPagarController : Controller
    {

        #region Views

        /// <summary>
        /// The four view actions render the partial view named after the action (Index, Detail,
        /// Add, Edit) with no model and without touching the business layer.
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

        #endregion Views

        #region Methods

        /// <summary>
        /// Returns one FaturaPagar by id. MVC binds the id before the try block runs, so a missing
        /// or unparsable Guid fails during binding and never reaches the JSON failure envelope
        /// built here.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            // The envelope is created outside the try, so the success path and the catch path fill
            // the same object and one serialization step at the end handles both.
            JsonResponse response = new JsonResponse();

            try
            {
                // The elapsed time covers only creating the business object, assigning credentials
                // and making the business call; the JSON serialization below is not included.
                DateTime dtFrom = DateTime.Now;
                biz.FaturaPagar biz = new biz.FaturaPagar();
                // Credentials are assigned before the business call and are read from the
                // request's authenticated user, so each call carries the signed-in user's
                // credentials.
                biz.Credentials = User.GetCredentials();
                response.Data = biz.Get(id);
                response.Status = JsonResponseStatus.Êxito;
                // N2 formats the seconds with two decimals in the current culture. For example,
                // 0.347 seconds becomes "0.35 segundos." under en-US and "0,35 segundos." under
                // pt-BR.
                response.Message = $"{(DateTime.Now - dtFrom).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                // On failure the envelope carries the exception's message and the exception object
                // instead of data. The HTTP status stays at the ContentResult default of 200, so a
                // client must read Status to tell success from failure.
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            // Serialization runs after the try/catch, so exactly one JSON string is produced
            // whichever Status was set. It is returned as raw content labelled application/json
            // rather than through JsonResult.
            string result = response.JsonSerialize();
            return new ContentResult { Content = result, ContentType = "application/json" };
        }

        /// <summary>
        /// Returns one page of FaturaPagar records. chaves, the filtro object and the
        /// filtroDe/filtroAte pair are forwarded unchanged to the business layer together with
        /// sorting and paging.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(string chaves, FaturaPagar filtro, FaturaPagar filtroDe, FaturaPagar filtroAte, string sortExpression, int? skip, int? take)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                DateTime dtFrom = DateTime.Now;
                biz.FaturaPagar biz = new biz.FaturaPagar();
                biz.Credentials = User.GetCredentials();
                // The paging defaults apply only when the client omits a value. With neither skip
                // nor take the call gets skip 0 and take 20; skip=40 with no take is passed as 40
                // and 20. Explicit values, including 0 or negatives, are forwarded exactly as
                // sent.
                List<FaturaPagar> result = biz.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression, skip ?? 0, take ?? 20);
                response.Data = result;
                response.Status = JsonResponseStatus.Êxito;
                // The message starts with this page's row count formatted with N0, so 1234 rows
                // read "1,234 registro(s)" under en-US, followed by the elapsed seconds. The count
                // covers the returned page only; the Count action takes the same filters without
                // skip and take.
                response.Message = $"{result.Count:N0} registro(s) {(DateTime.Now - dtFrom).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                // This catch does not assign Data, so a failed listing reports only the status,
                // the message and the exception.
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            // The string is named result2 because renaming it to result would clash with the list
            // declared inside the try block.
            string result2 = response.JsonSerialize();
            return new ContentResult { Content = result2, ContentType = "application/json" };
        }

        /// <summary>
        /// Returns the number of FaturaPagar records for the same chaves and filter objects that
        /// GetAll accepts, without sortExpression, skip or take.
        /// </summary>
        [HttpPost]
        public ActionResult Count(string chaves, FaturaPagar filtro, FaturaPagar filtroDe, FaturaPagar filtroAte)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                DateTime dtFrom = DateTime.Now;
                biz.FaturaPagar biz = new biz.FaturaPagar();
                biz.Credentials = User.GetCredentials();
                response.Data = biz.Count(chaves, filtro, filtroDe, filtroAte);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = $"{(DateTime.Now - dtFrom).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            string result = response.JsonSerialize();
            return new ContentResult { Content = result, ContentType = "application/json" };
        }

        /// <summary>
        /// Asks the business layer for a new FaturaPagar. Nothing from the request is passed in, so
        /// the returned object's contents come entirely from biz.PrepareNew.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNew()
        {
            JsonResponse response = new JsonResponse();

            try
            {
                DateTime dtFrom = DateTime.Now;
                biz.FaturaPagar biz = new biz.FaturaPagar();
                biz.Credentials = User.GetCredentials();
                response.Data = biz.PrepareNew();
                response.Status = JsonResponseStatus.Êxito;
                response.Message = $"{(DateTime.Now - dtFrom).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            string result = response.JsonSerialize();
            return new ContentResult { Content = result, ContentType = "application/json" };
        }

        /// <summary>
        /// Passes the bound FaturaPagar to biz.Prepare and returns Prepare's result as Data.
        /// </summary>
        [HttpPost]
        public ActionResult Prepare(FaturaPagar item)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                DateTime dtFrom = DateTime.Now;
                biz.FaturaPagar biz = new biz.FaturaPagar();
                biz.Credentials = User.GetCredentials();
                response.Data = biz.Prepare(item);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = $"{(DateTime.Now - dtFrom).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            string result = response.JsonSerialize();
            return new ContentResult { Content = result, ContentType = "application/json" };
        }

        /// <summary>
        /// Data is set to the value Save returns, not to the posted item. The client therefore
        /// receives whatever the business layer hands back after the call.
        /// </summary>
        [HttpPost]
        public ActionResult Save(FaturaPagar item)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                DateTime dtFrom = DateTime.Now;
                biz.FaturaPagar biz = new biz.FaturaPagar();
                biz.Credentials = User.GetCredentials();
                response.Data = biz.Save(item);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = $"{(DateTime.Now - dtFrom).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            string result = response.JsonSerialize();
            return new ContentResult { Content = result, ContentType = "application/json" };
        }

        /// <summary>
        /// Deletes a FaturaPagar by id. Unlike the other actions, no Data is assigned here, so a
        /// success envelope carries only Status and the timing message.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                DateTime dtFrom = DateTime.Now;
                biz.FaturaPagar biz = new biz.FaturaPagar();
                biz.Credentials = User.GetCredentials();
                biz.Delete(id);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = $"{(DateTime.Now - dtFrom).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            string result = response.JsonSerialize();
            return new ContentResult { Content = result, ContentType = "application/json" };
        }

        #endregion Methods
        #region TituloPagar

        /// <summary>
        /// The TituloPagar actions use the same biz.FaturaPagar type and reach child records
        /// through its TituloPagar property. Credentials are set on the outer object, before that
        /// property is read.
        /// </summary>
        [HttpPost]
        public ActionResult GetTituloPagar(Guid id)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                DateTime dtFrom = DateTime.Now;
                biz.FaturaPagar biz = new biz.FaturaPagar();
                biz.Credentials = User.GetCredentials();
                response.Data = biz.TituloPagar.Get(id);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = $"{(DateTime.Now - dtFrom).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            string result = response.JsonSerialize();
            return new ContentResult { Content = result, ContentType = "application/json" };
        }

        /// <summary>
        /// Lists TituloPagar records with the same paging defaults as GetAll: skip 0 and take 20
        /// when omitted. The three filter parameters are TituloPagar-typed here.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllTituloPagar(string chaves, TituloPagar filtro, TituloPagar filtroDe, TituloPagar filtroAte, string sortExpression, int? skip, int? take)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                DateTime dtFrom = DateTime.Now;
                biz.FaturaPagar biz = new biz.FaturaPagar();
                biz.Credentials = User.GetCredentials();
                List<TituloPagar> result = biz.TituloPagar.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression, skip ?? 0, take ?? 20);
                response.Data = result;
                response.Status = JsonResponseStatus.Êxito;
                // The message format matches GetAll, so a page of 20 rows fetched in 0.1 seconds
                // reads "20 registro(s) 0.10 segundos." under en-US.
                response.Message = $"{result.Count:N0} registro(s) {(DateTime.Now - dtFrom).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            // As in GetAll, result2 avoids clashing with the list named result inside the try
            // block.
            string result2 = response.JsonSerialize();
            return new ContentResult { Content = result2, ContentType = "application/json" };
        }

        /// <summary>
        /// Counts TituloPagar records for the same chaves and filters that GetAllTituloPagar takes,
        /// without sorting or paging.
        /// </summary>
        [HttpPost]
        public ActionResult CountTituloPagar(string chaves, TituloPagar filtro, TituloPagar filtroDe, TituloPagar filtroAte)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                DateTime dtFrom = DateTime.Now;
                biz.FaturaPagar biz = new biz.FaturaPagar();
                biz.Credentials = User.GetCredentials();
                response.Data = biz.TituloPagar.Count(chaves, filtro, filtroDe, filtroAte);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = $"{(DateTime.Now - dtFrom).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            string result = response.JsonSerialize();
            return new ContentResult { Content = result, ContentType = "application/json" };
        }

        /// <summary>
        /// Forwards the same four filter inputs to Totalize and returns its result as Data. The
        /// shape of that result is set by the business layer, and the message reports only the
        /// elapsed time.
        /// </summary>
        [HttpPost]
        public ActionResult TotalizeTituloPagar(string chaves, TituloPagar filtro, TituloPagar filtroDe, TituloPagar filtroAte)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                DateTime dtFrom = DateTime.Now;
                biz.FaturaPagar biz = new biz.FaturaPagar();
                biz.Credentials = User.GetCredentials();
                response.Data = biz.TituloPagar.Totalize(chaves, filtro, filtroDe, filtroAte);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = $"{(DateTime.Now - dtFrom).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            string result = response.JsonSerialize();
            return new ContentResult { Content = result, ContentType = "application/json" };
        }

        /// <summary>
        /// Unlike PrepareNew for invoices, which takes no input, this action takes the parent
        /// FaturaPagar bound from the request and hands it to TituloPagar.PrepareNew.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewTituloPagar(FaturaPagar fatura)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                DateTime dtFrom = DateTime.Now;
                biz.FaturaPagar biz = new biz.FaturaPagar();
                biz.Credentials = User.GetCredentials();
                response.Data = biz.TituloPagar.PrepareNew(fatura);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = $"{(DateTime.Now - dtFrom).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            string result = response.JsonSerialize();
            return new ContentResult { Content = result, ContentType = "application/json" };
        }

        /// <summary>
        /// Passes the bound TituloPagar to the child Prepare call and returns its result as Data.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareTituloPagar(TituloPagar item)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                DateTime dtFrom = DateTime.Now;
                biz.FaturaPagar biz = new biz.FaturaPagar();
                biz.Credentials = User.GetCredentials();
                response.Data = biz.TituloPagar.Prepare(item);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = $"{(DateTime.Now - dtFrom).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            string result = response.JsonSerialize();
            return new ContentResult { Content = result, ContentType = "application/json" };
        }

        /// <summary>
        /// Saves a TituloPagar through the child property and returns Save's result as Data, not
        /// the posted copy.
        /// </summary>
        [HttpPost]
        public ActionResult SaveTituloPagar(TituloPagar item)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                DateTime dtFrom = DateTime.Now;
                biz.FaturaPagar biz = new biz.FaturaPagar();
                biz.Credentials = User.GetCredentials();
                response.Data = biz.TituloPagar.Save(item);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = $"{(DateTime.Now - dtFrom).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            string result = response.JsonSerialize();
            return new ContentResult { Content = result, ContentType = "application/json" };
        }

        /// <summary>
        /// Deletes a TituloPagar by id. As with Delete, the success envelope carries no Data, only
        /// Status and timing.
        /// </summary>
        [HttpPost]
        public ActionResult DeleteTituloPagar(Guid id)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                DateTime dtFrom = DateTime.Now;
                biz.FaturaPagar biz = new biz.FaturaPagar();
                biz.Credentials = User.GetCredentials();
                biz.TituloPagar.Delete(id);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = $"{(DateTime.Now - dtFrom).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            string result = response.JsonSerialize();
            return new ContentResult { Content = result, ContentType = "application/json" };
        }
        #endregion TituloPagar
        #region LiquidacaoTituloPagar

        /// <summary>
        /// Fetches one LiquidacaoTituloPagar by id through two levels of child properties,
        /// TituloPagar and then LiquidacaoTituloPagar, on a business object that has been given
        /// credentials.
        /// </summary>
        public ActionResult GetLiquidacaoTituloPagar(Guid id)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                DateTime dtFrom = DateTime.Now;
                biz.FaturaPagar biz = new biz.FaturaPagar();
                biz.Credentials = User.GetCredentials();
                response.Data = biz.TituloPagar.LiquidacaoTituloPagar.Get(id);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = $"{(DateTime.Now - dtFrom).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            string result = response.JsonSerialize();
            return new ContentResult { Content = result, ContentType = "application/json" };
        }

        /// <summary>
        /// Unlike the FaturaPagar and TituloPagar listings, this one has no chaves parameter. Only
        /// the three filter objects, the sort expression and paging are forwarded, with skip 0 and
        /// take 20 when omitted.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllLiquidacaoTituloPagar(LiquidacaoTituloPagar filtro, LiquidacaoTituloPagar filtroDe, LiquidacaoTituloPagar filtroAte, string sortExpression, int? skip, int? take)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                DateTime dtFrom = DateTime.Now;
                biz.FaturaPagar biz = new biz.FaturaPagar();
                biz.Credentials = User.GetCredentials();
                List<LiquidacaoTituloPagar> result = biz.TituloPagar.LiquidacaoTituloPagar.GetAll(filtro, filtroDe, filtroAte, sortExpression, skip ?? 0, take ?? 20);
                response.Data = result;
                response.Status = JsonResponseStatus.Êxito;
                // As in the other listings, the count is of the returned page; a page capped by
                // take 20 never reports more than 20 unless the client posts a larger take.
                response.Message = $"{result.Count:N0} registro(s) {(DateTime.Now - dtFrom).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            // result2 again avoids clashing with the list named result declared in the try block.
            string result2 = response.JsonSerialize();
            return new ContentResult { Content = result2, ContentType = "application/json" };
        }

        /// <summary>
        /// Counts LiquidacaoTituloPagar records for the same three filters as
        /// GetAllLiquidacaoTituloPagar, again with no chaves, sorting or paging.
        /// </summary>
        [HttpPost]
        public ActionResult CountLiquidacaoTituloPagar(LiquidacaoTituloPagar filtro, LiquidacaoTituloPagar filtroDe, LiquidacaoTituloPagar filtroAte)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                DateTime dtFrom = DateTime.Now;
                biz.FaturaPagar biz = new biz.FaturaPagar();
                biz.Credentials = User.GetCredentials();
                response.Data = biz.TituloPagar.LiquidacaoTituloPagar.Count(filtro, filtroDe, filtroAte);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = $"{(DateTime.Now - dtFrom).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            string result = response.JsonSerialize();
            return new ContentResult { Content = result, ContentType = "application/json" };
        }

        /// <summary>
        /// Takes the parent TituloPagar bound from the request, in the same way that
        /// PrepareNewTituloPagar takes the parent FaturaPagar.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewLiquidacaoTituloPagar(TituloPagar titulo)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                DateTime dtFrom = DateTime.Now;
                biz.FaturaPagar biz = new biz.FaturaPagar();
                biz.Credentials = User.GetCredentials();
                response.Data = biz.TituloPagar.LiquidacaoTituloPagar.PrepareNew(titulo);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = $"{(DateTime.Now - dtFrom).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            string result = response.JsonSerialize();
            return new ContentResult { Content = result, ContentType = "application/json" };
        }

        /// <summary>
        /// Passes the bound LiquidacaoTituloPagar to the nested Prepare call and returns its result
        /// as Data, in the same envelope and timing format as the other actions.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareLiquidacaoTituloPagar(LiquidacaoTituloPagar item)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                DateTime dtFrom = DateTime.Now;
                biz.FaturaPagar biz = new biz.FaturaPagar();
                biz.Credentials = User.GetCredentials();
                response.Data = biz.TituloPagar.LiquidacaoTituloPagar.Prepare(item);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = $"{(DateTime.Now - dtFrom).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            string result = response.JsonSerialize();
            return new ContentResult { Content = result, ContentType = "application/json" };
        }
        #endregion LiquidacaoTituloPagar
    }
}
