/*
 * Serves the label print-plan screens: four GET actions return partial views, and seven POST
 * actions return JSON for reading, listing, counting, saving and deleting print plans and for
 * looking up products and printers. Each POST action follows one pattern: create a JsonResponse,
 * time a single business-layer call, then set it to Êxito with an elapsed-time message or, on any
 * exception, to Falha with the exception's message and object. The response is then serialized
 * into an application/json ContentResult. Because exceptions are caught inside each action, a
 * failing business call still yields a normal JSON body whose Status the client must check.
 */
using ralmelio.app.Helper;

using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Web.Mvc;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// Requires an authenticated user for every action in the controller, the view actions
    /// included.
    /// </summary>
    [Authorize]
    public class EtiquetaController : Controller
    {
        // GET: Etiqueta
        public ActionResult Index()
        {
            // Returns only the view fragment without a layout, so the client page can load it into
            // part of the screen.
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

        public ActionResult Filter()
        {
            return PartialView();
        }

        [HttpPost]
        public ActionResult Get(Guid id)
        {

            #region [ Initialization ]

            // Created before the try so the catch block fills in the same object and the
            // serialization below runs on both paths.
            JsonResponse response = new JsonResponse();

            #endregion

            #region [ Code ]

            try
            {
                // Start time for the elapsed-seconds text; it covers only the business call, not
                // the JSON serialization that follows.
                var dtStart = DateTime.Now;
                // Written with its namespace because the unqualified name PlanoImpressaoEtiqueta
                // is the entity type used for this controller's parameters; a new business object
                // is made for each request.
                var biz = new ralmelio.biz.PlanoImpressaoEtiqueta();
                response.Data = biz.Get(id);
                response.Status = JsonResponseStatus.Êxito;
                // With N2, an elapsed time of 0.4567 seconds becomes "0.46 segundos.", with the
                // decimal separator of the current culture.
                response.Message = $"{(DateTime.Now - dtStart).TotalSeconds:N2} segundos.";

            }
            catch (Exception ex)
            {

                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                // The exception object is stored along with its message; what reaches the client
                // depends on how JsonSerialize writes it.
                response.Exception = ex;

            }

            // Built after the try/catch so success and failure return the same JSON shape and
            // content type.
            var result = new ContentResult()
            {
                Content = response.JsonSerialize(),
                ContentType = "application/json"
            };

            #endregion

            #region [ Result ]


            return result;

            #endregion

        }

        [HttpPost]
        public ActionResult GetAll(string chaves, PlanoImpressaoEtiqueta filtro, string sortExpression, int? skip, int? take)
        {

            #region [ Initialization ]

            JsonResponse response = new JsonResponse();

            #endregion

            #region [ Code ]

            try
            {
                var dtStart = DateTime.Now;
                var biz = new ralmelio.biz.PlanoImpressaoEtiqueta();
                // Null skip and take fall back to 0 and 20, so a request without paging fields
                // gets the first 20 records; chaves, filtro and sortExpression pass through
                // unchanged.
                List<PlanoImpressaoEtiqueta> items = biz.GetAll(chaves, filtro, sortExpression, skip ?? 0, take ?? 20);
                response.Data = items;
                response.Status = JsonResponseStatus.Êxito;
                // N0 groups thousands, so 1500 records read in 0.25 s give "1,500 registro(s) 0.25
                // segundos." under an English culture; a null items list would throw here and be
                // reported as Falha.
                response.Message = $"{items.Count:N0} registro(s) {(DateTime.Now - dtStart).TotalSeconds:N2} segundos.";

            }
            catch (Exception ex)
            {

                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;

            }

            var result = new ContentResult()
            {
                Content = response.JsonSerialize(),
                ContentType = "application/json"
            };

            #endregion

            #region [ Result ]


            return result;

            #endregion

        }

        [HttpPost]
        public ActionResult Count(string chaves, PlanoImpressaoEtiqueta filtro)
        {

            #region [ Initialization ]

            JsonResponse response = new JsonResponse();

            #endregion

            #region [ Code ]

            try
            {
                var dtStart = DateTime.Now;
                var biz = new ralmelio.biz.PlanoImpressaoEtiqueta();
                // Receives the same chaves and filtro as GetAll but no sort or paging values.
                response.Data = biz.Count(chaves, filtro);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = $"{(DateTime.Now - dtStart).TotalSeconds:N2} segundos.";

            }
            catch (Exception ex)
            {

                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;

            }

            var result = new ContentResult()
            {
                Content = response.JsonSerialize(),
                ContentType = "application/json"
            };

            #endregion

            #region [ Result ]


            return result;

            #endregion

        }

        [HttpPost]
        public ActionResult GetProdutos(string codigoBarra, Produto filtro, TabelaPreco priceTable, int qtde)
        {

            #region [ Initialization ]

            JsonResponse response = new JsonResponse();

            #endregion

            #region [ Code ]

            try
            {
                var dtStart = DateTime.Now;
                var biz = new ralmelio.biz.PlanoImpressaoEtiqueta();
                // priceTable?.ID passes null when no price table was bound from the request,
                // instead of throwing a NullReferenceException.
                List<EtiquetaProduto> items = biz.GetProdutos(codigoBarra, filtro, priceTable?.ID, qtde);
                response.Data = items;
                response.Status = JsonResponseStatus.Êxito;
                response.Message = $"{items.Count:N0} registro(s) {(DateTime.Now - dtStart).TotalSeconds:N2} segundos.";

            }
            catch (Exception ex)
            {

                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;

            }

            var result = new ContentResult()
            {
                Content = response.JsonSerialize(),
                ContentType = "application/json"
            };

            #endregion

            #region [ Result ]


            return result;

            #endregion

        }

        [HttpPost]
        public ActionResult GetImpressoras()
        {

            #region [ Initialization ]

            JsonResponse response = new JsonResponse();

            #endregion

            #region [ Code ]

            try
            {
                var dtStart = DateTime.Now;
                // Uses the Impressora business class rather than the print-plan one, and lists
                // printers with no filter or paging arguments.
                var biz = new ralmelio.biz.Impressora();
                List<Impressora> items = biz.GetAll();
                response.Data = items;
                response.Status = JsonResponseStatus.Êxito;
                response.Message = $"{items.Count:N0} registro(s) {(DateTime.Now - dtStart).TotalSeconds:N2} segundos.";

            }
            catch (Exception ex)
            {

                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;

            }

            var result = new ContentResult()
            {
                Content = response.JsonSerialize(),
                ContentType = "application/json"
            };

            #endregion

            #region [ Result ]


            return result;

            #endregion

        }

        [HttpPost]
        public ActionResult Save(PlanoImpressaoEtiqueta item)
        {

            #region [ Initialization ]

            JsonResponse response = new JsonResponse();

            #endregion

            #region [ Code ]

            try
            {
                var dtStart = DateTime.Now;
                var biz = new ralmelio.biz.PlanoImpressaoEtiqueta();
                // Data holds whatever Save returns, so on success the client reads the saved
                // result from Data.
                response.Data = biz.Save(item);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = $"{(DateTime.Now - dtStart).TotalSeconds:N2} segundos.";

            }
            catch (Exception ex)
            {

                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;

            }

            var result = new ContentResult()
            {
                Content = response.JsonSerialize(),
                ContentType = "application/json"
            };

            #endregion

            #region [ Result ]

            return result;

            #endregion

        }

        [HttpPost]
        public ActionResult Delete(Guid id)
        {

            #region [ Initialization ]

            JsonResponse response = new JsonResponse();

            #endregion

            #region [ Code ]

            try
            {
                var dtStart = DateTime.Now;
                var biz = new ralmelio.biz.PlanoImpressaoEtiqueta();
                // Delete yields no value, so Data is never set here and only Status and Message
                // tell the client the outcome.
                biz.Delete(id);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = $"{(DateTime.Now - dtStart).TotalSeconds:N2} segundos.";

            }
            catch (Exception ex)
            {

                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;

            }

            var result = new ContentResult()
            {
                Content = response.JsonSerialize(),
                ContentType = "application/json"
            };

            #endregion

            #region [ Result ]


            return result;

            #endregion

        }
    }
}
