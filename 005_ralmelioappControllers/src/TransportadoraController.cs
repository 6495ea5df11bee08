/*
 * Serves four partial views plus POST actions over ralmelio.biz.Empresa: lookup by id, filtered
 * listing and counting, listing and counting for a matrizID, a family of Prepare calls, Save and
 * Delete. Every POST action follows one pattern: build a new business object, time the call with
 * DateTime.Now, and put the outcome into a Helper.JsonResponse that is serialized and returned as
 * application/json. Success sets Êxito, the business result as Data and the elapsed seconds as
 * Message; any exception sets Falha, its message and the exception itself. Actions share no
 * fields, so each request stands alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class TransportadoraController : Controller
    {
        /// <summary>
        /// The four view actions carry no data; each renders the partial view named after it,
        /// without a layout.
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
        /// The same controller serves every kind of company through ralmelio.biz.Empresa, not just
        /// carriers.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            // Data is whatever biz.Get returns for the id, and Message only carries the elapsed
            // time, e.g. 1.234 s gives "1.23 segundos." under a culture that uses a dot as decimal
            // separator.
            var result = new Helper.JsonResponse();

            try
            {
                // The clock starts before the business object is constructed, so construction time
                // is part of the reported figure; serialization after the try block is not timed.
                var now = DateTime.Now;

                var biz = new ralmelio.biz.Empresa();
                result.Data = biz.Get(id);
                result.Status = Helper.JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                // Catching Exception turns any failure, including one from constructing the
                // business object, into a Falha response instead of an MVC error page.
                result.Status = Helper.JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            var json = result.JsonSerialize();
            // ContentResult leaves the HTTP status code untouched, so a Falha response goes out
            // with the same status code as a success and clients must read Status in the body.
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// filtro is filled by the MVC model binder from request fields matching Empresa's
        /// properties and passed on with chaves as the filter; a request with skip=40 and no take
        /// passes 40 and 20 to biz.GetAll.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(string chaves, ralmelio.entities.Empresa filtro, string sortExpression, int? skip, int? take)
        {
            var result = new Helper.JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new ralmelio.biz.Empresa();
                // GetValueOrDefault supplies 0 for a missing skip and 20 for a missing take, so
                // the business layer never receives null paging values.
                var resultBiz = biz.GetAll(chaves, filtro, sortExpression, skip.GetValueOrDefault(0), take.GetValueOrDefault(20));
                result.Data = resultBiz;
                result.Status = Helper.JsonResponseStatus.Êxito;
                // The figure is resultBiz.Count, the number of items returned, formatted with N0,
                // e.g. 1500 items show as "1,500 registro(s)" under en-US formatting.
                result.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", resultBiz.Count, (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = Helper.JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            var json = result.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Counts with the same chaves and filtro as GetAll but takes no sort or paging values;
        /// Data is the value biz.Count returns.
        /// </summary>
        [HttpPost]
        public ActionResult Count(string chaves, ralmelio.entities.Empresa filtro)
        {
            var result = new Helper.JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new ralmelio.biz.Empresa();
                result.Data = biz.Count(chaves, filtro);
                result.Status = Helper.JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = Helper.JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            var json = result.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Lists records for the given matrizID, narrowed by chaves and filtro, through
        /// biz.GetAllFilha; the message reports how many items came back and how long the call
        /// took.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllFilha(Guid matrizID, string chaves, ralmelio.entities.Empresa filtro, string sortExpression, int? skip, int? take)
        {
            var result = new Helper.JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new ralmelio.biz.Empresa();
                var resultBiz = biz.GetAllFilha(matrizID, chaves, filtro);
                result.Data = resultBiz;
                result.Status = Helper.JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", resultBiz.Count, (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = Helper.JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            var json = result.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Counts with the same matrizID, chaves and filtro that GetAllFilha passes to the business
        /// layer, and returns that value in Data.
        /// </summary>
        [HttpPost]
        public ActionResult CountFilha(Guid matrizID, string chaves, ralmelio.entities.Empresa filtro)
        {
            var result = new Helper.JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new ralmelio.biz.Empresa();
                result.Data = biz.CountFilha(matrizID, chaves, filtro);
                result.Status = Helper.JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = Helper.JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            var json = result.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Takes no input; Data is whatever biz.PrepareNew returns. The five PrepareNew actions
        /// that follow differ from this one only in which parameterless business method they call.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNew()
        {
            var result = new Helper.JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new ralmelio.biz.Empresa();
                result.Data = biz.PrepareNew();
                result.Status = Helper.JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = Helper.JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            var json = result.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Same pattern as PrepareNew, with Data taken from biz.PrepareNewCliente; each call builds
        /// its own business object, so repeated calls share nothing.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewCliente()
        {
            var result = new Helper.JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new ralmelio.biz.Empresa();
                result.Data = biz.PrepareNewCliente();
                result.Status = Helper.JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = Helper.JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            var json = result.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Data comes from biz.PrepareNewFornecedor; no request values are read.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewFornecedor()
        {
            var result = new Helper.JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new ralmelio.biz.Empresa();
                result.Data = biz.PrepareNewFornecedor();
                result.Status = Helper.JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = Helper.JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            var json = result.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Data comes from biz.PrepareNewRepresentante; no request values are read.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewRepresentante()
        {
            var result = new Helper.JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new ralmelio.biz.Empresa();
                result.Data = biz.PrepareNewRepresentante();
                result.Status = Helper.JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = Helper.JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            var json = result.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Data comes from biz.PrepareNewFilial; no request values are read.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewFilial()
        {
            var result = new Helper.JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new ralmelio.biz.Empresa();
                result.Data = biz.PrepareNewFilial();
                result.Status = Helper.JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = Helper.JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            var json = result.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Data comes from biz.PrepareNewTransportadora, the last of the parameterless prepare
        /// actions.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewTransportadora()
        {
            var result = new Helper.JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new ralmelio.biz.Empresa();
                result.Data = biz.PrepareNewTransportadora();
                result.Status = Helper.JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = Helper.JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            var json = result.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Unlike the parameterless prepare actions, this one passes the posted Empresa to
        /// biz.PrepareNewFilialTerminal, so the result can depend on the company the client is
        /// editing; Data is that result.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewFilialTerminal(ralmelio.entities.Empresa item)
        {
            var result = new Helper.JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new ralmelio.biz.Empresa();
                result.Data = biz.PrepareNewFilialTerminal(item);
                result.Status = Helper.JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = Helper.JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            var json = result.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Passes the posted Empresa to biz.PrepareNewClienteComissaoEspecial and returns its
        /// result in Data; a failure there becomes a Falha with the exception message.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewClienteComissaoEspecial(ralmelio.entities.Empresa item)
        {
            var result = new Helper.JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new ralmelio.biz.Empresa();
                result.Data = biz.PrepareNewClienteComissaoEspecial(item);
                result.Status = Helper.JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = Helper.JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            var json = result.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Same as the previous action, but calls biz.PrepareNewRepresentanteComissaoEspecial with
        /// the posted Empresa.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewRepresentanteComissaoEspecial(ralmelio.entities.Empresa item)
        {
            var result = new Helper.JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new ralmelio.biz.Empresa();
                result.Data = biz.PrepareNewRepresentanteComissaoEspecial(item);
                result.Status = Helper.JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = Helper.JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            var json = result.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// Passes the posted Empresa to biz.PrepareNewEndereco and returns its result in Data.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewEndereco(ralmelio.entities.Empresa item)
        {
            var result = new Helper.JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new ralmelio.biz.Empresa();
                result.Data = biz.PrepareNewEndereco(item);
                result.Status = Helper.JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = Helper.JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            var json = result.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// The only action in this controller bound to an Endereco rather than an Empresa; the
        /// bound address goes to biz.PrepareEndereco and its result becomes Data.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareEndereco(ralmelio.entities.Endereco item)
        {
            var result = new Helper.JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new ralmelio.biz.Empresa();
                result.Data = biz.PrepareEndereco(item);
                result.Status = Helper.JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = Helper.JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            var json = result.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// The bound Empresa goes to biz.Save as posted; Data is Save's return value, and any
        /// exception from Save arrives as a Falha carrying its message.
        /// </summary>
        [HttpPost]
        public ActionResult Save(ralmelio.entities.Empresa item)
        {
            var result = new Helper.JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new ralmelio.biz.Empresa();
                result.Data = biz.Save(item);
                result.Status = Helper.JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = Helper.JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            var json = result.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }

        /// <summary>
        /// On success Data stays unset, so a client learns only from Status that Delete for this id
        /// threw no exception.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(System.Guid id)
        {
            var result = new Helper.JsonResponse();

            try
            {
                var now = DateTime.Now;

                var biz = new ralmelio.biz.Empresa();
                biz.Delete(id);
                result.Status = Helper.JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - now).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = Helper.JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            var json = result.JsonSerialize();
            return new ContentResult() { Content = json, ContentType = "application/json" };
        }
    }
}
