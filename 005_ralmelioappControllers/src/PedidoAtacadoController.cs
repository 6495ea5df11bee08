/*
 * Serves the PedidoAtacado screens. Four actions return partial views with no model, and six
 * POST-only actions call the business-layer PedidoAtacado and wrap the result in a JsonResponse.
 * Each data action creates a fresh business object, times the call with DateTime.Now, and fills
 * Data, Status and Message. Any exception is caught and turned into a Falha response that carries
 * its message and the exception. Only PrepareNew passes the signed-in user's credentials to the
 * business object. No state is kept between requests.
 */
using ralmelio.app.Helper;
using ralmelio.biz;
using System;
using System.Web.Mvc;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// The class-level attribute makes every action, views included, require an authenticated user.
    /// Unqualified PedidoAtacado below is the ralmelio.biz type from the using directive. The
    /// entity type of the same name is written with its full namespace because ralmelio.entities is
    /// not imported.
    /// </summary>
    [Authorize]
    public class PedidoAtacadoController : Controller
    {
        #region Views

        public ActionResult Index()
        {
            // PartialView with no name renders the view matching the action name, without a layout
            // or a model; Detail, Add and Edit do the same.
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

        #region CRUD

        /// <summary>
        /// Obtém PedidoAtacado.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            // id is a non-nullable Guid, so MVC parameter binding rejects a request with a missing
            // or unparseable id before this body runs, outside the JSON envelope.
            var response = new JsonResponse();
            string json;

            try
            {
                // Wall-clock start time for the message, which shows elapsed seconds with two
                // decimals in the current culture, so 0.1234 s reads 0.12 or 0,12 segundos.
                var ini = DateTime.Now;

                var biz = new PedidoAtacado();
                response.Data = biz.Get(id);

                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - ini).TotalSeconds);
            }
            catch (Exception e)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = e.Message;
                response.Exception = e;
            }

            // Serialization runs after the try on both paths, and the ContentResult keeps the
            // default HTTP status, so the client must read Status in the body to tell Falha from
            // Êxito.
            json = response.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Obtém lista de PedidoAtacado.
        /// </summary>
        /// <param name="chaves">Informações da pesquisa</param>
        /// <param name="filtro">Informações do filtro (igual a)</param>
        /// <param name="filtroDe">Informações do filtro (maior que)</param>
        /// <param name="filtroAte">Informações do filtro (menor que)</param>
        /// <param name="sortExpression">Ordenação</param>
        /// <param name="skip">Qtd a pular</param>
        /// <param name="take">Qtd a retornar</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult GetAll(string chaves, ralmelio.entities.PedidoAtacado filtro, ralmelio.entities.PedidoAtacado filtroDe, ralmelio.entities.PedidoAtacado filtroAte, string sortExpression, int? skip, int? take)
        {
            var response = new JsonResponse();
            string json;

            try
            {
                var ini = DateTime.Now;

                var biz = new PedidoAtacado();
                // Missing paging values default to skip 0 and take 20, so a request without them
                // asks for the first 20 rows; the three filter objects are passed through as
                // bound.
                var resultado = biz.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression, skip ?? 0, take ?? 20);
                response.Data = resultado;

                response.Status = JsonResponseStatus.Êxito;
                // resultado.Count counts only the rows in this page, not all matches; 20 rows in
                // 0.046 s gives 20 registro(s) 0.05 segundos.
                response.Message = String.Format("{0:N0} registro(s) {1:N2} segundos.", resultado.Count, (DateTime.Now - ini).TotalSeconds);
            }
            catch (Exception e)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = e.Message;
                response.Exception = e;
            }

            json = response.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Conta PedidoAtacado.
        /// </summary>
        /// <param name="chaves">Informações da pesquisa</param>
        /// <param name="filtro">Informações do filtro (igual a)</param>
        /// <param name="filtroDe">Informações do filtro (maior que)</param>
        /// <param name="filtroAte">Informações do filtro (menor que)</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Count(string chaves, ralmelio.entities.PedidoAtacado filtro, ralmelio.entities.PedidoAtacado filtroDe, ralmelio.entities.PedidoAtacado filtroAte)
        {
            var response = new JsonResponse();
            string json;

            try
            {
                var ini = DateTime.Now;

                var biz = new PedidoAtacado();
                // Takes the same search and filter arguments as GetAll but no sort or paging, so
                // Data is a count over all matches rather than one page.
                response.Data = biz.Count(chaves, filtro, filtroDe, filtroAte);

                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - ini).TotalSeconds);
            }
            catch (Exception e)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = e.Message;
                response.Exception = e;
            }

            json = response.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Prepara PedidoAtacado.
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult PrepareNew()
        {
            var response = new JsonResponse();
            string json;

            try
            {
                var ini = DateTime.Now;

                // The only action here that sets Credentials; User.GetCredentials runs inside the
                // try, so a failure there also comes back as a Falha response.
                var biz = new PedidoAtacado { Credentials = User.GetCredentials() };
                response.Data = biz.PrepareNew();

                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - ini).TotalSeconds);
            }
            catch (Exception e)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = e.Message;
                response.Exception = e;
            }

            json = response.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Grava PedidoAtacado.
        /// </summary>
        /// <param name="item">Objeto a ser gravado.</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Save(ralmelio.entities.PedidoAtacado item)
        {
            var response = new JsonResponse();
            string json;

            try
            {
                var ini = DateTime.Now;

                var biz = new PedidoAtacado();
                // The bound item goes straight to Save with no Prepare step, unlike
                // SerieNFController; Data holds whatever Save returns.
                response.Data = biz.Save(item);

                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - ini).TotalSeconds);
            }
            catch (Exception e)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = e.Message;
                response.Exception = e;
            }

            json = response.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Exclui PedidoAtacado.
        /// </summary>
        /// <param name="id">Chave do objeto.</param>
        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            var response = new JsonResponse();
            string json;

            try
            {
                var ini = DateTime.Now;

                var biz = new PedidoAtacado();
                // Delete returns nothing, so Data is never assigned and only Status and Message
                // report the outcome.
                biz.Delete(id);

                response.Status = JsonResponseStatus.Êxito;
                response.Message = String.Format("{0:N2} segundos.", (DateTime.Now - ini).TotalSeconds);
            }
            catch (Exception e)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = e.Message;
                response.Exception = e;
            }

            json = response.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        #endregion CRUD
    }
}
