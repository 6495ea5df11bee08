/*
 * Exposes operations of ralmelio.biz.Empresa as JSON actions for authenticated users, plus four
 * actions that only return partial views. Every POST action times a fresh business object and
 * calls it: ralmelio.biz.Empresa, or ralmelio.biz.ParametroLoja for the filial parameter actions.
 * It then reports Êxito with the elapsed seconds in Message, or Falha with the exception's message
 * and the exception itself. The JsonResponse is serialized to a string and returned as
 * application/json content, so even a failure arrives as a normal response and clients must
 * inspect Status. Controller and business objects live for one request only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ralmelio.app.Helper;
using ralmelio.entities;
using ralmelio.analytics;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// Applies to every action, so even the view-only actions need an authenticated user; an
    /// anonymous request is rejected before the action body runs.
    /// </summary>
    [Authorize]
    public class EmpresaController : Controller
    {
        /// <summary>
        /// Index, Detail, Add and Edit pass no model and return their views as partial markup
        /// without a layout, so these calls send no data from the server.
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
        /// Returns in Data whatever empresaBiz.Get yields for the id, unchanged. Because id is a
        /// non-nullable Guid, a missing or badly formed id fails in model binding before this body
        /// runs, so that failure does not produce a Falha JSON response.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            // Created before the try so that the catch block always has a response object to fill,
            // whichever line throws.
            JsonResponse jsonResponse = new JsonResponse();
            try
            {
                // Started before the business object is constructed, so the reported time includes
                // construction as well as the query.
                DateTime inicio = DateTime.Now;
                ralmelio.biz.Empresa empresaBiz = new ralmelio.biz.Empresa();

                jsonResponse.Data = empresaBiz.Get(id);

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                // Both the message and the exception object are stored, so both reach
                // JsonSerialize below.
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = e.Message;
                jsonResponse.Exception = e;
            }

            // Serialized by the JsonResponse helper rather than Controller.Json, so that helper
            // alone decides the JSON shape.
            string jsonString = jsonResponse.JsonSerialize();

            return new ContentResult { Content = jsonString, ContentType = "application/json" };
        }

        /// <summary>
        /// The posted search text, filter object, sort text and paging window are passed straight
        /// through; the only processing here is the paging defaults below.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(string chaves, Empresa filtro, string sortExpression, int? skip, int? take)
        {
            JsonResponse jsonResponse = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                ralmelio.biz.Empresa empresaBiz = new ralmelio.biz.Empresa();
                // Missing paging values get defaults: skip becomes 0 via GetValueOrDefault and
                // take becomes 20. A first call with neither gives (0, 20); sending skip=40 alone
                // gives (40, 20). An explicit take=0 is not null, so 0 is passed on as is.
                List<Empresa> lista = empresaBiz.GetAll(chaves, filtro, sortExpression, skip.GetValueOrDefault(), take ?? 20);

                jsonResponse.Data = lista;

                jsonResponse.Status = JsonResponseStatus.Êxito;
                // The record count is the length of the returned list, not a total of all matches;
                // Count takes the same chaves and filtro without paging. With 20 rows in 1.2345 s
                // the message reads "20 registro(s) 1.23 segundos." under an English culture.
                jsonResponse.Message = String.Format("{0:N0} registro(s) {1:N2} segundos.", lista.Count, (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = e.Message;
                jsonResponse.Exception = e;
            }

            string jsonString = jsonResponse.JsonSerialize();

            return new ContentResult { Content = jsonString, ContentType = "application/json" };
        }

        /// <summary>
        /// Data holds whatever empresaBiz.Count returns for these two arguments; unlike GetAll,
        /// Message carries only the elapsed time.
        /// </summary>
        [HttpPost]
        public ActionResult Count(string chaves, Empresa filtro)
        {
            JsonResponse jsonResponse = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                ralmelio.biz.Empresa empresaBiz = new ralmelio.biz.Empresa();

                jsonResponse.Data = empresaBiz.Count(chaves, filtro);

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = e.Message;
                jsonResponse.Exception = e;
            }

            string jsonString = jsonResponse.JsonSerialize();

            return new ContentResult { Content = jsonString, ContentType = "application/json" };
        }

        /// <summary>
        /// matrizID, chaves and filtro are forwarded to empresaBiz.GetAllFilha, and the list it
        /// returns is placed in Data; the record count in Message is that list's length.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllFilha(Guid matrizID, string chaves, Empresa filtro, string sortExpression, int? skip, int? take)
        {
            JsonResponse jsonResponse = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                ralmelio.biz.Empresa empresaBiz = new ralmelio.biz.Empresa();
                List<Empresa> lista = empresaBiz.GetAllFilha(matrizID, chaves, filtro);

                jsonResponse.Data = lista;

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N0} registro(s) {1:N2} segundos.", lista.Count, (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = e.Message;
                jsonResponse.Exception = e;
            }

            string jsonString = jsonResponse.JsonSerialize();

            return new ContentResult { Content = jsonString, ContentType = "application/json" };
        }

        /// <summary>
        /// Counterpart of GetAllFilha taking the same three leading arguments; the returned value
        /// goes into Data as is.
        /// </summary>
        [HttpPost]
        public ActionResult CountFilha(Guid matrizID, string chaves, Empresa filtro)
        {
            JsonResponse jsonResponse = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                ralmelio.biz.Empresa empresaBiz = new ralmelio.biz.Empresa();

                jsonResponse.Data = empresaBiz.CountFilha(matrizID, chaves, filtro);

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = e.Message;
                jsonResponse.Exception = e;
            }

            string jsonString = jsonResponse.JsonSerialize();

            return new ContentResult { Content = jsonString, ContentType = "application/json" };
        }

        /// <summary>
        /// Takes no request input, so the result depends only on empresaBiz.GetAllFilial; unlike
        /// the other list actions, Message carries only the elapsed time, with no record count.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllFilial()
        {
            JsonResponse jsonResponse = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                ralmelio.biz.Empresa empresaBiz = new ralmelio.biz.Empresa();

                jsonResponse.Data = empresaBiz.GetAllFilial();

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = e.Message;
                jsonResponse.Exception = e;
            }

            string jsonString = jsonResponse.JsonSerialize();

            return new ContentResult { Content = jsonString, ContentType = "application/json" };
        }

        /// <summary>
        /// Reads parameters through ralmelio.biz.ParametroLoja rather than the Empresa business
        /// object, keyed by the filial's Guid.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllParametrosFilial(Guid filialID)
        {
            JsonResponse jsonResponse = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                ralmelio.biz.ParametroLoja parametroLojaBiz = new ralmelio.biz.ParametroLoja();

                // The filter is a new ParametroLoja whose only populated member is Filial.ID, and
                // an empty string is passed as the first argument; every other field of the filter
                // keeps its default value.
                jsonResponse.Data = parametroLojaBiz.GetAllLoja("", new ParametroLoja
                {
                    Filial = new Filial
                    {
                        ID = filialID
                    }
                });

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = e.Message;
                jsonResponse.Exception = e;
            }

            string jsonString = jsonResponse.JsonSerialize();

            return new ContentResult { Content = jsonString, ContentType = "application/json" };
        }

        /// <summary>
        /// Saves a batch of parameter values posted as a list, one business call per item, and
        /// reports a single status for the whole batch.
        /// </summary>
        [HttpPost]
        public ActionResult SaveParametrosFilial(List<ParametroLoja> parametros)
        {
            JsonResponse jsonResponse = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                ralmelio.biz.ParametroLoja parametroLojaBiz = new ralmelio.biz.ParametroLoja();

                // Items are saved in list order, each Save on its own. If item 3 of 5 throws,
                // items 1 and 2 have already been passed to Save and are not undone here; the loop
                // stops and the client gets Falha. A null list, or an item whose Parametro is
                // null, throws a NullReferenceException that is reported the same way. An empty
                // list saves nothing and still returns Êxito.
                foreach(ParametroLoja x in parametros)
                {
                    // Only Parametro.ID and Valor from each posted item are handed to Save.
                    parametroLojaBiz.Save(x.Parametro.ID, x.Valor);
                }

                // No Data is set, since the loop produces no result to return.
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = e.Message;
                jsonResponse.Exception = e;
            }

            string jsonString = jsonResponse.JsonSerialize();

            return new ContentResult { Content = jsonString, ContentType = "application/json" };
        }

        /// <summary>
        /// Takes no input and returns in Data whatever empresaBiz.PrepareNew builds, serialized as
        /// JSON.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNew()
        {
            JsonResponse jsonResponse = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                ralmelio.biz.Empresa empresaBiz = new ralmelio.biz.Empresa();

                jsonResponse.Data = empresaBiz.PrepareNew();

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = e.Message;
                jsonResponse.Exception = e;
            }

            string jsonString = jsonResponse.JsonSerialize();

            return new ContentResult { Content = jsonString, ContentType = "application/json" };
        }

        /// <summary>
        /// Same shape as PrepareNew but delegates to PrepareNewCliente; no request data reaches the
        /// business call.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewCliente()
        {
            JsonResponse jsonResponse = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                ralmelio.biz.Empresa empresaBiz = new ralmelio.biz.Empresa();

                jsonResponse.Data = empresaBiz.PrepareNewCliente();

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = e.Message;
                jsonResponse.Exception = e;
            }

            string jsonString = jsonResponse.JsonSerialize();

            return new ContentResult { Content = jsonString, ContentType = "application/json" };
        }

        /// <summary>
        /// Delegates to PrepareNewFornecedor with no arguments; its return value is serialized as
        /// Data.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewFornecedor()
        {
            JsonResponse jsonResponse = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                ralmelio.biz.Empresa empresaBiz = new ralmelio.biz.Empresa();

                jsonResponse.Data = empresaBiz.PrepareNewFornecedor();

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = e.Message;
                jsonResponse.Exception = e;
            }

            string jsonString = jsonResponse.JsonSerialize();

            return new ContentResult { Content = jsonString, ContentType = "application/json" };
        }

        /// <summary>
        /// Delegates to PrepareNewRepresentante with no arguments; any exception it throws becomes
        /// a Falha response.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewRepresentante()
        {
            JsonResponse jsonResponse = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                ralmelio.biz.Empresa empresaBiz = new ralmelio.biz.Empresa();

                jsonResponse.Data = empresaBiz.PrepareNewRepresentante();

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = e.Message;
                jsonResponse.Exception = e;
            }

            string jsonString = jsonResponse.JsonSerialize();

            return new ContentResult { Content = jsonString, ContentType = "application/json" };
        }

        /// <summary>
        /// Delegates to PrepareNewFilial with no arguments and returns its result in Data.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewFilial()
        {
            JsonResponse jsonResponse = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                ralmelio.biz.Empresa empresaBiz = new ralmelio.biz.Empresa();

                jsonResponse.Data = empresaBiz.PrepareNewFilial();

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = e.Message;
                jsonResponse.Exception = e;
            }

            string jsonString = jsonResponse.JsonSerialize();

            return new ContentResult { Content = jsonString, ContentType = "application/json" };
        }

        /// <summary>
        /// Delegates to PrepareNewTransportadora with no arguments and returns its result in Data.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewTransportadora()
        {
            JsonResponse jsonResponse = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                ralmelio.biz.Empresa empresaBiz = new ralmelio.biz.Empresa();

                jsonResponse.Data = empresaBiz.PrepareNewTransportadora();

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = e.Message;
                jsonResponse.Exception = e;
            }

            string jsonString = jsonResponse.JsonSerialize();

            return new ContentResult { Content = jsonString, ContentType = "application/json" };
        }

        /// <summary>
        /// Unlike the parameterless PrepareNew actions, this one receives an Empresa model-bound
        /// from the posted fields and passes it to PrepareNewFilialTerminal.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewFilialTerminal(Empresa item)
        {
            JsonResponse jsonResponse = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                ralmelio.biz.Empresa empresaBiz = new ralmelio.biz.Empresa();

                jsonResponse.Data = empresaBiz.PrepareNewFilialTerminal(item);

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = e.Message;
                jsonResponse.Exception = e;
            }

            string jsonString = jsonResponse.JsonSerialize();

            return new ContentResult { Content = jsonString, ContentType = "application/json" };
        }

        /// <summary>
        /// Passes the posted Empresa to PrepareNewClienteComissaoEspecial and returns its result in
        /// Data.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewClienteComissaoEspecial(Empresa item)
        {
            JsonResponse jsonResponse = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                ralmelio.biz.Empresa empresaBiz = new ralmelio.biz.Empresa();

                jsonResponse.Data = empresaBiz.PrepareNewClienteComissaoEspecial(item);

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = e.Message;
                jsonResponse.Exception = e;
            }

            string jsonString = jsonResponse.JsonSerialize();

            return new ContentResult { Content = jsonString, ContentType = "application/json" };
        }

        /// <summary>
        /// Passes the posted Empresa to PrepareNewRepresentanteComissaoEspecial; its result becomes
        /// Data.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewRepresentanteComissaoEspecial(Empresa item)
        {
            JsonResponse jsonResponse = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                ralmelio.biz.Empresa empresaBiz = new ralmelio.biz.Empresa();

                jsonResponse.Data = empresaBiz.PrepareNewRepresentanteComissaoEspecial(item);

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = e.Message;
                jsonResponse.Exception = e;
            }

            string jsonString = jsonResponse.JsonSerialize();

            return new ContentResult { Content = jsonString, ContentType = "application/json" };
        }

        /// <summary>
        /// Passes the posted Empresa to PrepareNewEndereco; its result becomes Data.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewEndereco(Empresa item)
        {
            JsonResponse jsonResponse = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                ralmelio.biz.Empresa empresaBiz = new ralmelio.biz.Empresa();

                jsonResponse.Data = empresaBiz.PrepareNewEndereco(item);

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = e.Message;
                jsonResponse.Exception = e;
            }

            string jsonString = jsonResponse.JsonSerialize();

            return new ContentResult { Content = jsonString, ContentType = "application/json" };
        }

        /// <summary>
        /// The only action here bound to an Endereco instead of an Empresa; the item goes to
        /// empresaBiz.PrepareEndereco and its result becomes Data.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareEndereco(Endereco item)
        {
            JsonResponse jsonResponse = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                ralmelio.biz.Empresa empresaBiz = new ralmelio.biz.Empresa();

                jsonResponse.Data = empresaBiz.PrepareEndereco(item);

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = e.Message;
                jsonResponse.Exception = e;
            }

            string jsonString = jsonResponse.JsonSerialize();

            return new ContentResult { Content = jsonString, ContentType = "application/json" };
        }

        /// <summary>
        /// Hands the posted Empresa to empresaBiz.Save and returns what Save returns in Data; no
        /// validation happens in this action, and whatever Save throws surfaces as Falha with its
        /// message.
        /// </summary>
        [HttpPost]
        public ActionResult Save(Empresa item)
        {
            JsonResponse jsonResponse = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                ralmelio.biz.Empresa empresaBiz = new ralmelio.biz.Empresa();

                jsonResponse.Data = empresaBiz.Save(item);

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = e.Message;
                jsonResponse.Exception = e;
            }

            string jsonString = jsonResponse.JsonSerialize();

            return new ContentResult { Content = jsonString, ContentType = "application/json" };
        }

        /// <summary>
        /// The Guid is passed to empresaBiz.Delete; its result, if any, is not captured, so a
        /// successful response carries only Status and Message.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            JsonResponse jsonResponse = new JsonResponse();
            try
            {
                DateTime inicio = DateTime.Now;
                ralmelio.biz.Empresa empresaBiz = new ralmelio.biz.Empresa();

                empresaBiz.Delete(id);

                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception e)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = e.Message;
                jsonResponse.Exception = e;
            }

            string jsonString = jsonResponse.JsonSerialize();

            return new ContentResult { Content = jsonString, ContentType = "application/json" };
        }
    }
}
