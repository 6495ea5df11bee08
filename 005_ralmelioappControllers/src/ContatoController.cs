/*
 * Backs the contact screens. Four actions return partial views with no model. The other actions
 * are POST-only and build a fresh Biz.Contato, make one business call, or two for Save and
 * SetSenhaVendedor, and wrap the outcome in a Helper.JsonResponse. Every JSON action follows the
 * same path: start a timer, call the biz layer, and set Status to Êxito with a seconds message. On
 * any exception it sets Status to Falha with the exception's message and object, then serializes
 * the response as application/json. No state is kept on the controller between requests, so the
 * actions carry no call-order requirement of their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ralmelio.biz;
using ralmelio.entities;
using System.Data.SqlClient;
using ralmelio.app.Helper;
using Biz = ralmelio.biz;
using EN = ralmelio.entities;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// Because Authorize sits on the class, every action here, views and JSON alike, rejects
    /// unauthenticated requests before its body runs.
    /// </summary>
    [Authorize]
    public class ContatoController : Controller
    {
        /// <summary>
        /// Renders the partial view named after the action with no model attached; it has no
        /// HttpPost attribute, so it answers any HTTP verb, unlike the JSON actions below.
        /// </summary>
        public ActionResult Index()
        {
            return PartialView();
        }

        /// <summary>
        /// Like Index, this renders the Detail partial view with no model.
        /// </summary>
        public ActionResult Detail()
        {
            return PartialView();
        }

        /// <summary>
        /// Like Index, this renders the Add partial view with no model.
        /// </summary>
        public ActionResult Add()
        {
            return PartialView();
        }

        /// <summary>
        /// Like Index, this renders the Edit partial view with no model.
        /// </summary>
        public ActionResult Edit()
        {
            return PartialView();
        }

        /// <summary>
        /// id is a non-nullable Guid, so a missing or unparsable posted value makes MVC parameter
        /// binding fail before this body runs, and the client gets no JsonResponse at all.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            var result = new Helper.JsonResponse();
            try
            {
                // Timing starts before the biz object is constructed, so construction cost is
                // counted in the reported seconds.
                var startTime = DateTime.Now;
                var biz = new Biz.Contato();
                result.Data = biz.Get(id);
                result.Status = JsonResponseStatus.Êxito;
                // Elapsed time uses two decimals in the current culture; for example, 0.1234 s
                // becomes "0.12 segundos." or "0,12 segundos." depending on the culture.
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - startTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                // Any exception from inside the try becomes a Falha response instead of
                // propagating; Data is left unassigned because the failing call never returned.
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }
            string retorno = result.JsonSerialize();
            // ContentResult sets no status code, so failures still go out as HTTP 200 and callers
            // must read Status in the body.
            return new ContentResult { Content = retorno, ContentType = "application/json" };
        }

        /// <summary>
        /// filtro is bound from the posted fields onto an EN.Contato and is handed unchanged to the
        /// biz layer along with chaves and sortExpression.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(string chaves, EN.Contato filtro, string sortExpression, int? skip, int? take)
        {
            var result = new Helper.JsonResponse();
            try
            {
                var startTime = DateTime.Now;
                var biz = new Biz.Contato();
                // A null skip becomes 0 and a null take becomes 20, so a request with neither asks
                // for the first 20 rows; an explicit take of 0 is passed as 0, because
                // GetValueOrDefault replaces only null.
                List<EN.Contato> list = biz.GetAll(chaves, filtro, sortExpression, skip ?? 0, take.GetValueOrDefault(20));
                result.Data = list;
                result.Status = JsonResponseStatus.Êxito;
                // This reports the row count and the time; for example, 35 rows in 0.4 s gives "35
                // registro(s) 0.40 segundos.", and N0 adds group separators from 1,000 rows up.
                result.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", list.Count, (DateTime.Now - startTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }
            string retorno = result.JsonSerialize();
            return new ContentResult { Content = retorno, ContentType = "application/json" };
        }

        /// <summary>
        /// Takes the same chaves and filtro as GetAll but no sort or paging, and returns the biz
        /// count as Data.
        /// </summary>
        [HttpPost]
        public ActionResult Count(string chaves, EN.Contato filtro)
        {
            var result = new Helper.JsonResponse();
            try
            {
                var startTime = DateTime.Now;
                var biz = new Biz.Contato();
                result.Data = biz.Count(chaves, filtro);
                result.Status = JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - startTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }
            string retorno = result.JsonSerialize();
            return new ContentResult { Content = retorno, ContentType = "application/json" };
        }

        /// <summary>
        /// Takes no input and returns whatever biz.PrepareNew produces as Data.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNew()
        {
            var result = new Helper.JsonResponse();
            try
            {
                var startTime = DateTime.Now;
                var biz = new Biz.Contato();
                result.Data = biz.PrepareNew();
                result.Status = JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - startTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }
            string retorno = result.JsonSerialize();
            return new ContentResult { Content = retorno, ContentType = "application/json" };
        }

        /// <summary>
        /// This action and the next two differ from PrepareNew only in which biz method they call.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewVendedor()
        {
            var result = new Helper.JsonResponse();
            try
            {
                var startTime = DateTime.Now;
                var biz = new Biz.Contato();
                result.Data = biz.PrepareNewVendedor();
                result.Status = JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - startTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }
            string retorno = result.JsonSerialize();
            return new ContentResult { Content = retorno, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult PrepareNewCliente()
        {
            var result = new Helper.JsonResponse();
            try
            {
                var startTime = DateTime.Now;
                var biz = new Biz.Contato();
                result.Data = biz.PrepareNewCliente();
                result.Status = JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - startTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }
            string retorno = result.JsonSerialize();
            return new ContentResult { Content = retorno, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult PrepareNewFornecedor()
        {
            var result = new Helper.JsonResponse();
            try
            {
                var startTime = DateTime.Now;
                var biz = new Biz.Contato();

                result.Data = biz.PrepareNewFornecedor();
                result.Status = JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - startTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }
            string retorno = result.JsonSerialize();
            return new ContentResult { Content = retorno, ContentType = "application/json" };
        }

        /// <summary>
        /// Unlike the other PrepareNew actions, this one takes a Contato bound from the posted form
        /// and passes it to the biz layer.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewEndereco(EN.Contato item)
        {
            var result = new Helper.JsonResponse();
            try
            {
                var startTime = DateTime.Now;
                var biz = new Biz.Contato();
                result.Data = biz.PrepareNewEndereco(item);
                result.Status = JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - startTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }
            string retorno = result.JsonSerialize();
            return new ContentResult { Content = retorno, ContentType = "application/json" };
        }

        /// <summary>
        /// Takes an Endereco rather than a Contato; Data is the biz method's return value, not the
        /// posted item.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareEndereco(EN.Endereco item)
        {
            var result = new Helper.JsonResponse();
            try
            {
                var startTime = DateTime.Now;
                var biz = new Biz.Contato();
                result.Data = biz.PrepareEndereco(item);
                result.Status = JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - startTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }
            string retorno = result.JsonSerialize();
            return new ContentResult { Content = retorno, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Save(EN.Contato item)
        {
            var result = new Helper.JsonResponse();
            try
            {
                var startTime = DateTime.Now;
                var biz = new Biz.Contato();
                // item is reassigned, so Save receives what Prepare returns rather than the posted
                // object; if Prepare throws, Save is never reached and the response is Falha.
                item = biz.Prepare(item);
                // Data carries whatever Save returns.
                result.Data = biz.Save(item);
                result.Status = JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - startTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }
            string retorno = result.JsonSerialize();
            return new ContentResult { Content = retorno, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            var result = new Helper.JsonResponse();
            try
            {
                var startTime = DateTime.Now;
                var biz = new Biz.Contato();
                // Delete sets no Data, so success is signalled only by Status Êxito and the
                // message.
                biz.Delete(id);
                result.Status = JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - startTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }
            string retorno = result.JsonSerialize();
            return new ContentResult { Content = retorno, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult SetSenhaVendedor(Guid id, string senha)
        {
            var result = new Helper.JsonResponse();
            try
            {
                var startTime = DateTime.Now;
                var biz = new Biz.Contato();
                // The posted senha passes through the ToSHA1 extension first, so the biz call
                // receives that result instead of the posted text.
                biz.SetSenhaVendedor(id, senha.ToSHA1());
                result.Status = JsonResponseStatus.Êxito;
                // Status and Message are set before the reload, so the timing excludes Get. If Get
                // throws, the catch overwrites Status with Falha even though SetSenhaVendedor has
                // already completed.
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - startTime).TotalSeconds);
                // Reloads the contact after the change so the client gets the current record as
                // Data.
                result.Data = biz.Get(id);
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }
            string retorno = result.JsonSerialize();
            return new ContentResult { Content = retorno, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult SetSenhaCliente(Guid id, string senha)
        {
            var result = new Helper.JsonResponse();
            try
            {
                var startTime = DateTime.Now;
                var biz = new Biz.Contato();
                // Same steps as SetSenhaVendedor but without the reload, so Data is not set on
                // success.
                biz.SetSenhaCliente(id, senha.ToSHA1());
                result.Status = JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", (DateTime.Now - startTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = ex.Message;
                result.Exception = ex;
            }
            string retorno = result.JsonSerialize();
            return new ContentResult { Content = retorno, ContentType = "application/json" };
        }

    }
}
