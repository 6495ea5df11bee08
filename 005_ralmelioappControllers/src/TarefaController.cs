/*
 * Exposes task screens and a JSON API over the business-layer task class for authenticated users.
 * The view actions return partial views named after the action. Every POST action builds a fresh
 * business object carrying the caller's credentials, makes one call on it, and wraps the outcome
 * in a JsonResponse holding a status, a message and either data or the caught exception. Nothing
 * is kept between requests, so the actions do not depend on each other's call order. Failures
 * reach the client as a normal JSON body with status Falha, not as an HTTP error.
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
    /// The attribute on the class covers every action, so MVC rejects unauthenticated requests
    /// before any action or business call runs.
    /// </summary>
    [Authorize]
    public class TarefaController : Controller
    {
        /// <summary>
        /// Unlike the JSON actions below, these view actions are not limited to POST and return
        /// markup with no data attached.
        /// </summary>
        public ActionResult Index() { return PartialView(); }
        public ActionResult Detail() { return PartialView(); }
        public ActionResult Edit() { return PartialView(); }
        
        /// <summary>
        /// Looks up one task by id and places whatever the business call returns in Data unchanged.
        /// The message reports only elapsed seconds, e.g. 0.4567 s becomes "0.46 segundos." under a
        /// culture that uses a dot.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            // Created before the try so the catch block fills the same object, and a response is
            // produced on success and failure alike.
            JsonResponse result = new JsonResponse();
            try
            {
                // Wall-clock start time; the elapsed time appears only on success, because the
                // catch block overwrites Message.
                DateTime beginTime = DateTime.Now;
                
                // The business class is written in full because the unqualified Tarefa in this
                // file resolves through the imported namespaces to the parameter type. A new
                // instance per request carries the signed-in user's credentials.
                ralmelio.biz.Tarefa boTarefa = new ralmelio.biz.Tarefa { Credentials = User.GetCredentials() };
                result.Data = boTarefa.Get(id);
                result.Status = JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", DateTime.Now.Subtract(beginTime).TotalSeconds);
            }
            catch (Exception e)
            {
                // Any exception, from the credentials lookup or from the business call, becomes
                // status Falha with the exception's message, and the exception object itself is
                // attached to the response.
                result.Status = JsonResponseStatus.Falha;
                result.Message = e.Message;
                result.Exception = e;
            }
            // Serialization runs outside the try, so an exception thrown here is not turned into a
            // Falha response.
            string resultJson = result.JsonSerialize();
            // The pre-serialized string is written as is, with an application/json content type
            // and the default HTTP status, so clients must read Status in the body to detect a
            // failure.
            return new ContentResult { Content = resultJson, ContentType = "application/json" };
        }

        /// <summary>
        /// Passes the keys string, the three filter objects, the filter list and the sort
        /// expression through unchanged. Missing paging values become skip 0 and take 20, so a
        /// request without them asks for the first 20 records.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(string chaves, Tarefa filtro, Tarefa filtroDe, Tarefa filtroAte, List<Tarefa> filtroEm, string sortExpression, int? skip, int? take)
        {
            JsonResponse result = new JsonResponse();
            try
            {
                DateTime beginTime = DateTime.Now;
                
                ralmelio.biz.Tarefa boTarefa = new ralmelio.biz.Tarefa { Credentials = User.GetCredentials() };
                List<Tarefa> listResult = boTarefa.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip ?? 0, take ?? 20);
                result.Data = listResult;
                result.Status = JsonResponseStatus.Êxito;
                // Counts the records returned in this page, not the total. For example, 3 records
                // in 0.1234 s gives "3 registro(s) 0.12 segundos." with N0 and N2 applying the
                // current culture's separators.
                result.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", listResult.Count, DateTime.Now.Subtract(beginTime).TotalSeconds);
            }
            catch (Exception e)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = e.Message;
                result.Exception = e;
            }
            string resultJson = result.JsonSerialize();
            return new ContentResult { Content = resultJson, ContentType = "application/json" };
        }


        /// <summary>
        /// Takes the same filters as GetAll but no sort or paging, so a client can pair it with
        /// GetAll to learn the total across pages. Data holds whatever the business count returns.
        /// </summary>
        [HttpPost]
        public ActionResult Count(string chaves, Tarefa filtro, Tarefa filtroDe, Tarefa filtroAte, List<Tarefa> filtroEm)
        {
            JsonResponse result = new JsonResponse();
            try
            {
                DateTime beginTime = DateTime.Now;
                
                ralmelio.biz.Tarefa boTarefa = new ralmelio.biz.Tarefa { Credentials = User.GetCredentials() };
                result.Data = boTarefa.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);
                result.Status = JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", DateTime.Now.Subtract(beginTime).TotalSeconds);
            }
            catch (Exception e)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = e.Message;
                result.Exception = e;
            }
            string resultJson = result.JsonSerialize();
            return new ContentResult { Content = resultJson, ContentType = "application/json" };
        }

        /// <summary>
        /// Returns in Data whatever the business layer builds as the full tree for the task with
        /// this id. The tree's shape is decided there, not in this action.
        /// </summary>
        [HttpPost]
        public ActionResult GetFullTree(Guid id)
        {
            JsonResponse result = new JsonResponse();
            try
            {
                DateTime beginTime = DateTime.Now;
                
                ralmelio.biz.Tarefa boTarefa = new ralmelio.biz.Tarefa { Credentials = User.GetCredentials() };
                result.Data = boTarefa.GetFullTree(id);
                result.Status = JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", DateTime.Now.Subtract(beginTime).TotalSeconds);
            }
            catch (Exception e)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = e.Message;
                result.Exception = e;
            }
            string resultJson = result.JsonSerialize();
            return new ContentResult { Content = resultJson, ContentType = "application/json" };
        }

        /// <summary>
        /// Groups the filtered tasks by the status of their latest follow-up
        /// (UltimoAcompanhamento.Status) through the generic GroupAll call, sending the grouped
        /// result back in Data.
        /// </summary>
        [HttpPost]
        public ActionResult GetDistinctStatus(string chaves, Tarefa filtro, Tarefa filtroDe, Tarefa filtroAte, List<Tarefa> filtroEm)
        {
            JsonResponse result = new JsonResponse();
            try
            {
                DateTime beginTime = DateTime.Now;

                ralmelio.biz.Tarefa boTarefa = new ralmelio.biz.Tarefa { Credentials = User.GetCredentials() };
                
                // Each entry pairs an output field name on the left with the property path it
                // takes on the right, covering ID, Nome and StatusMestre.
                String[] dynamicDtoGroupBy = { "[ID] = [UltimoAcompanhamento.Status.ID]", "[Nome] = [UltimoAcompanhamento.Status.Nome]", "[StatusMestre] = [UltimoAcompanhamento.Status.StatusMestre]" };
                // Lists the same three paths without aliases, in the same order as the aliased
                // entries above.
                String[] entityDtoGroupBy = { "[UltimoAcompanhamento.Status.ID]", "[UltimoAcompanhamento.Status.Nome]", "[UltimoAcompanhamento.Status.StatusMestre]" };
                String[] groupObjectProperty = { "2" };

                result.Data = boTarefa.GroupAll(chaves, filtro, filtroDe, filtroAte, filtroEm, dynamicDtoGroupBy, entityDtoGroupBy, groupObjectProperty);
                result.Status = JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", DateTime.Now.Subtract(beginTime).TotalSeconds);
            }
            catch (Exception e)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = e.Message;
                result.Exception = e;
            }
            string resultJson = result.JsonSerialize();
            return new ContentResult { Content = resultJson, ContentType = "application/json" };
        }

        /// <summary>
        /// Sends the posted task to the business layer and returns in Data whatever Save gives
        /// back. Whether this inserts or updates is decided there.
        /// </summary>
        [HttpPost]
        public ActionResult Save(Tarefa item)
        {
            JsonResponse result = new JsonResponse();
            try
            {
                DateTime beginTime = DateTime.Now;
                
                ralmelio.biz.Tarefa boTarefa = new ralmelio.biz.Tarefa { Credentials = User.GetCredentials() };
                result.Data = boTarefa.Save(item);
                result.Status = JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", DateTime.Now.Subtract(beginTime).TotalSeconds);
            }
            catch (Exception e)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = e.Message;
                result.Exception = e;
            }
            string resultJson = result.JsonSerialize();
            return new ContentResult { Content = resultJson, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            JsonResponse result = new JsonResponse();
            try
            {
                DateTime beginTime = DateTime.Now;
                
                ralmelio.biz.Tarefa boTarefa = new ralmelio.biz.Tarefa { Credentials = User.GetCredentials() };
                // Data stays unset, so a successful delete returns only status Êxito and the
                // timing message.
                boTarefa.Delete(id);
                result.Status = JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", DateTime.Now.Subtract(beginTime).TotalSeconds);
            }
            catch (Exception e)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = e.Message;
                result.Exception = e;
            }
            string resultJson = result.JsonSerialize();
            return new ContentResult { Content = resultJson, ContentType = "application/json" };
        }

        /// <summary>
        /// Takes no input and returns in Data the object the business layer prepares for a new
        /// task, built under the caller's credentials.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNew()
        {
            JsonResponse result = new JsonResponse();
            try
            {
                DateTime beginTime = DateTime.Now;
                
                ralmelio.biz.Tarefa boTarefa = new ralmelio.biz.Tarefa { Credentials = User.GetCredentials() };
                result.Data = boTarefa.PrepareNew();
                result.Status = JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", DateTime.Now.Subtract(beginTime).TotalSeconds);
            }
            catch (Exception e)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = e.Message;
                result.Exception = e;
            }
            string resultJson = result.JsonSerialize();
            return new ContentResult { Content = resultJson, ContentType = "application/json" };
        }

        /// <summary>
        /// Sends a posted task to the business layer's Prepare and returns its result in Data,
        /// without calling Save.
        /// </summary>
        [HttpPost]
        public ActionResult Prepare(Tarefa item)
        {
            JsonResponse result = new JsonResponse();
            try
            {
                DateTime beginTime = DateTime.Now;
                
                ralmelio.biz.Tarefa boTarefa = new ralmelio.biz.Tarefa { Credentials = User.GetCredentials() };
                result.Data = boTarefa.Prepare(item); 
                result.Status = JsonResponseStatus.Êxito;
                result.Message = string.Format("{0:N2} segundos.", DateTime.Now.Subtract(beginTime).TotalSeconds);
            }
            catch (Exception e)
            {
                result.Status = JsonResponseStatus.Falha;
                result.Message = e.Message;
                result.Exception = e;
            }
            string resultJson = result.JsonSerialize();
            return new ContentResult { Content = resultJson, ContentType = "application/json" };
        }
    }
}
