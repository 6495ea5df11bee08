/*
 * Serves the Index, Detail, Add and Edit partial views and POST JSON endpoints that get, list,
 * count, prepare, save and delete TipoPedidoAtacado records. Each action builds a new
 * biz.TipoPedidoAtacado carrying the current user's credentials, so no business object is shared
 * between requests. Results travel in a JsonResponse: Data holds the business result, Message the
 * elapsed seconds, and any exception raised inside the try is returned in the body as Falha.
 * GetAll and Count take the same filter arguments, so a client can request a page and the matching
 * total with identical filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using ralmelio.app.Helper;
using ralmelio.biz;
using ralmelio.entities;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class TipoPedidoAtacadoController : Controller
    {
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
        /// A missing or unparseable id fails during model binding, before the try block, so that
        /// error is not returned as a Falha JsonResponse.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            // Status starts at JsonResponse's default; the success path sets Êxito explicitly and
            // the catch overwrites it with Falha.
            JsonResponse response = new JsonResponse();

            try
            {
                DateTime inicio = DateTime.Now;

                biz.TipoPedidoAtacado biz = new biz.TipoPedidoAtacado { Credentials = this.User.GetCredentials() };
                response.Data = biz.Get(id);

                response.Status = JsonResponseStatus.Êxito;
                // Elapsed seconds use N2 in the current culture, so a call taking 0.031 seconds
                // reports "0.03 segundos.".
                response.Message = string.Concat(((TimeSpan)(DateTime.Now - inicio)).TotalSeconds.ToString("N2"), " segundos.");
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            // Serialization runs outside the try block, so an exception thrown while serializing
            // is not turned into a Falha response.
            var output = response.JsonSerialize();

            return new ContentResult { Content = output, ContentType = "application/json" };
        }

        /// <summary>
        /// The filter objects filtro, filtroDe and filtroAte and the filtroEm list are model-bound
        /// from the posted fields and forwarded untouched, so how each one narrows the query is
        /// decided by biz.GetAll.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(string chaves,
                                   entities.TipoPedidoAtacado filtro,
                                   entities.TipoPedidoAtacado filtroDe,
                                   entities.TipoPedidoAtacado filtroAte,
                                   List<entities.TipoPedidoAtacado> filtroEm,
                                   string sortExpression,
                                   int? skip,
                                   int? take)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                DateTime inicio = DateTime.Now;

                biz.TipoPedidoAtacado biz = new biz.TipoPedidoAtacado { Credentials = this.User.GetCredentials() };
                // skip defaults to 0 and take to 20; with skip 40 and take 20 the business layer
                // is asked for the third page of twenty.
                List<entities.TipoPedidoAtacado> lista = biz.GetAll(chaves,
                                                                    filtro,
                                                                    filtroDe,
                                                                    filtroAte,
                                                                    filtroEm,
                                                                    sortExpression,
                                                                    skip ?? 0,
                                                                    take ?? 20);

                response.Data = lista;

                response.Status = JsonResponseStatus.Êxito;
                // The number in Message is how many rows this call returned; the overall total for
                // the same filters comes from Count.
                response.Message = string.Concat(lista.Count.ToString("N0"), " registro(s) ", ((TimeSpan)(DateTime.Now - inicio)).TotalSeconds.ToString("N2"), " segundos.");
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }
            var output = response.JsonSerialize();
            return new ContentResult { Content = output, ContentType = "application/json" };
        }

        /// <summary>
        /// Receives the same filters as GetAll without sorting or paging; sending identical filters
        /// to both keeps the total consistent with the pages, so a total of 45 with take 20 means
        /// three pages.
        /// </summary>
        [HttpPost]
        public ActionResult Count(string chaves,
                                  entities.TipoPedidoAtacado filtro,
                                  entities.TipoPedidoAtacado filtroDe,
                                  entities.TipoPedidoAtacado filtroAte,
                                  List<entities.TipoPedidoAtacado> filtroEm)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                DateTime inicio = DateTime.Now;

                biz.TipoPedidoAtacado biz = new biz.TipoPedidoAtacado { Credentials = this.User.GetCredentials() };
                response.Data = biz.Count(chaves,
                                          filtro,
                                          filtroDe,
                                          filtroAte,
                                          filtroEm);

                response.Status = JsonResponseStatus.Êxito;
                // Data holds the value biz.Count returns; Message carries only the elapsed time,
                // with no row count.
                response.Message = string.Concat(((TimeSpan)(DateTime.Now - inicio)).TotalSeconds.ToString("N2"), " segundos.");
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }
            var output = response.JsonSerialize();
            return new ContentResult { Content = output, ContentType = "application/json" };
        }

        /// <summary>
        /// Takes no input and returns as Data the object biz.PrepareNew builds, using only the
        /// caller's credentials.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNew()
        {
            JsonResponse response = new JsonResponse();

            try
            {
                DateTime inicio = DateTime.Now;

                biz.TipoPedidoAtacado biz = new biz.TipoPedidoAtacado { Credentials = this.User.GetCredentials() };
                response.Data = biz.PrepareNew();

                response.Status = JsonResponseStatus.Êxito;
                response.Message = string.Concat(((TimeSpan)(DateTime.Now - inicio)).TotalSeconds.ToString("N2"), " segundos.");
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            var output = response.JsonSerialize();
            return new ContentResult { Content = output, ContentType = "application/json" };
        }

        /// <summary>
        /// Sends the bound item to biz.Prepare and returns its result as Data; any change to the
        /// item is made by the business layer.
        /// </summary>
        [HttpPost]
        public ActionResult Prepare(entities.TipoPedidoAtacado item)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                DateTime inicio = DateTime.Now;

                biz.TipoPedidoAtacado biz = new biz.TipoPedidoAtacado { Credentials = this.User.GetCredentials() };
                response.Data = biz.Prepare(item);

                response.Status = JsonResponseStatus.Êxito;
                response.Message = string.Concat(((TimeSpan)(DateTime.Now - inicio)).TotalSeconds.ToString("N2"), " segundos.");
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            var output = response.JsonSerialize();
            return new ContentResult { Content = output, ContentType = "application/json" };
        }

        /// <summary>
        /// Data carries the value biz.Save returns for the posted item; if Save throws, the client
        /// receives only the failure details, not the item.
        /// </summary>
        [HttpPost]
        public ActionResult Save(entities.TipoPedidoAtacado item)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                DateTime inicio = DateTime.Now;

                biz.TipoPedidoAtacado biz = new biz.TipoPedidoAtacado { Credentials = this.User.GetCredentials() };
                response.Data = biz.Save(item);

                response.Status = JsonResponseStatus.Êxito;
                response.Message = string.Concat(((TimeSpan)(DateTime.Now - inicio)).TotalSeconds.ToString("N2"), " segundos.");
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            var output = response.JsonSerialize();
            return new ContentResult { Content = output, ContentType = "application/json" };
        }

        /// <summary>
        /// Data stays unset on success, so the client learns the outcome only from Status and
        /// Message.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                DateTime inicio = DateTime.Now;

                biz.TipoPedidoAtacado biz = new biz.TipoPedidoAtacado { Credentials = this.User.GetCredentials() };
                biz.Delete(id);

                response.Status = JsonResponseStatus.Êxito;
                response.Message = string.Concat(((TimeSpan)(DateTime.Now - inicio)).TotalSeconds.ToString("N2"), " segundos.");
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            var output = response.JsonSerialize();
            return new ContentResult { Content = output, ContentType = "application/json" };
        }
    }
}
