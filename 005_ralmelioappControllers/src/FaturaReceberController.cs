/*
 * Serves invoices receivable, their titles and the settlements of those titles to the browser
 * through MVC actions. Four actions render partial views with no model, and the rest return a JSON
 * envelope. Each JSON action starts a wall-clock timer and builds a fresh
 * ralmelio.biz.FaturaReceber carrying the current user's credentials. It then calls one operation
 * on that object, or on its nested TituloReceber or TituloReceber.LiquidacaoTituloReceber member,
 * and records the outcome and elapsed time in a JsonResponse. Exceptions from that work are caught
 * and reported inside the envelope instead of propagating. The controller keeps no fields, so no
 * state carries over between requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ralmelio.entities;
using ralmelio.app;
using ralmelio.app.Helper;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// The Authorize attribute on the class applies to every action below, so a request from an
    /// unauthenticated user is turned away by the MVC filter before any action body runs.
    /// </summary>
    [System.Web.Mvc.Authorize]
    public class FaturaReceberController : System.Web.Mvc.Controller
    {
        /// <summary>
        /// Renders the partial view that MVC finds by convention from the controller and action
        /// names, passing no model; without an HttpPost attribute it answers any HTTP verb.
        /// </summary>
        public System.Web.Mvc.ActionResult Index()
        {
            return PartialView();
        }

        /// <summary>
        /// Detail, Add and Edit work like Index: each renders its same-named partial view with no
        /// model and no verb restriction.
        /// </summary>
        public System.Web.Mvc.ActionResult Detail()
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
        /// Loads one invoice by its Guid key and places whatever the business layer returns in
        /// Data.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            // The envelope is filled by either the success path or the catch block, and is
            // serialized in both cases. The client therefore always gets JSON and must read
            // Status, because the HTTP status code is not changed here.
            var r = new JsonResponse();
            try
            {
                // The timer starts before the business object is built, so the reported time
                // covers construction plus the data call but not serialization. DateTime.Now is
                // wall-clock time, so a clock change during the call shifts the figure.
                var start = DateTime.Now;
                // A new business object per request, with credentials obtained from User; the
                // object is never stored, so nothing is shared between requests.
                var dao = new ralmelio.biz.FaturaReceber() { Credentials = User.GetCredentials() };
                r.Data = dao.Get(id: id);
                r.Status = JsonResponseStatus.Êxito;
                // N2 keeps two decimals with the separator of the current culture, e.g. a call
                // taking 0.4567 s gives "0.46 segundos." under en-US.
                r.Message = String.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                // Any exception, whether from the credential lookup, the constructor or the data
                // call, becomes a Falha envelope carrying both the message and the exception
                // object; nothing is rethrown.
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            // An explicit application/json ContentResult sends the string produced by
            // JsonSerialize as the response body.
            return new System.Web.Mvc.ContentResult() { Content = r.JsonSerialize(), ContentType = "application/json" };
        }

        /// <summary>
        /// Lists invoices. The unqualified FaturaReceber parameters are a different type from
        /// ralmelio.biz.FaturaReceber and are filled by MVC model binding from the posted values.
        /// chaves and the three filters are passed through unchanged.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(String chaves, FaturaReceber filtro = null, FaturaReceber filtroDe = null, FaturaReceber filtroAte = null, String sortExpression = null, Int32? skip = null, Int32? take = null)
        {
            var r = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var dao = new ralmelio.biz.FaturaReceber() { Credentials = User.GetCredentials() };
                // Omitted paging values fall back here, so a request without skip and take passes
                // 0 and 20, and one sending only skip=40 passes 40 and 20.
                var data = dao.GetAll(chaves: chaves, filtro: filtro, filtroDe: filtroDe, filtroAte: filtroAte, sortExpression: sortExpression, skip: skip ?? 0, take: take ?? 20);
                r.Data = data;
                r.Status = JsonResponseStatus.Êxito;
                // The count is the size of the returned collection, formatted N0 with culture
                // group separators, e.g. 1500 items in 0.25 s give "1,500 registro(s) 0.25
                // segundos." under en-US.
                r.Message = String.Format("{0:N0} registro(s) {1:N2} segundos.", data.Count, (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            return new System.Web.Mvc.ContentResult() { Content = r.JsonSerialize(), ContentType = "application/json" };
        }

        /// <summary>
        /// Takes the same chaves and filters as GetAll but no sort or paging parameters, and
        /// returns the business layer's Count result as Data.
        /// </summary>
        [HttpPost]
        public ActionResult Count(String chaves, FaturaReceber filtro = null, FaturaReceber filtroDe = null, FaturaReceber filtroAte = null)
        {
            var r = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var dao = new ralmelio.biz.FaturaReceber() { Credentials = User.GetCredentials() };
                r.Data = dao.Count(chaves: chaves, filtro: filtro, filtroDe: filtroDe, filtroAte: filtroAte);
                r.Status = JsonResponseStatus.Êxito;
                r.Message = String.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            return new System.Web.Mvc.ContentResult() { Content = r.JsonSerialize(), ContentType = "application/json" };
        }

        /// <summary>
        /// Needs no input from the client; Data holds whatever PrepareNew returns for a new
        /// invoice.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNew()
        { 
            var r = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var dao = new ralmelio.biz.FaturaReceber() { Credentials = User.GetCredentials() };
                r.Data = dao.PrepareNew();
                r.Status = JsonResponseStatus.Êxito;
                r.Message = String.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            return new System.Web.Mvc.ContentResult() { Content = r.JsonSerialize(), ContentType = "application/json" };
        }

        /// <summary>
        /// Passes a client-edited invoice to the business layer's Prepare and returns its result;
        /// this action itself stores nothing.
        /// </summary>
        [HttpPost]
        public ActionResult Prepare(FaturaReceber item)
        {
            var r = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var dao = new ralmelio.biz.FaturaReceber() { Credentials = User.GetCredentials() };
                r.Data = dao.Prepare(item: item);
                r.Status = JsonResponseStatus.Êxito;
                r.Message = String.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            return new System.Web.Mvc.ContentResult() { Content = r.JsonSerialize(), ContentType = "application/json" };
        }

        /// <summary>
        /// Hands the bound invoice to Save and returns its result in Data. Validation or
        /// persistence failures reach the client only as a Falha envelope with the exception
        /// message.
        /// </summary>
        [HttpPost]
        public ActionResult Save(FaturaReceber item)
        {
            var r = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var dao = new ralmelio.biz.FaturaReceber() { Credentials = User.GetCredentials() };
                r.Data = dao.Save(item: item);
                r.Status = JsonResponseStatus.Êxito;
                r.Message = String.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            return new System.Web.Mvc.ContentResult() { Content = r.JsonSerialize(), ContentType = "application/json" };
        }

        /// <summary>
        /// Unlike the other JSON actions of the invoice, this one sets no Data, so a successful
        /// delete returns only Status and the timing message.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            var r = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var dao = new ralmelio.biz.FaturaReceber() { Credentials = User.GetCredentials() };
                dao.Delete(id: id);
                r.Status = JsonResponseStatus.Êxito;
                r.Message = String.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            return new System.Web.Mvc.ContentResult() { Content = r.JsonSerialize(), ContentType = "application/json" };
        }





        //###################################################### TituloReceber

        [HttpPost]
        public ActionResult GetTituloReceber(Guid id)
        {
            // Title actions reach titles through dao.TituloReceber on a fresh invoice business
            // object, so the only credentials set in this controller are those on that outer
            // object. This action fetches one title by its Guid.
            var r = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var dao = new ralmelio.biz.FaturaReceber() { Credentials = User.GetCredentials() };
                r.Data = dao.TituloReceber.Get(id: id);
                r.Status = JsonResponseStatus.Êxito;
                r.Message = String.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            return new System.Web.Mvc.ContentResult() { Content = r.JsonSerialize(), ContentType = "application/json" };
        }

        /// <summary>
        /// Lists titles with the same shape as GetAll: chaves, TituloReceber filters, sort
        /// expression, and paging that defaults to skip 0 and take 20.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllTituloReceber(String chaves, TituloReceber filtro = null, TituloReceber filtroDe = null, TituloReceber filtroAte = null, String sortExpression = null, Int32? skip = null, Int32? take = null)
        {
            var r = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var dao = new ralmelio.biz.FaturaReceber() { Credentials = User.GetCredentials() };
                var data = dao.TituloReceber.GetAll(chaves: chaves, filtro: filtro, filtroDe: filtroDe, filtroAte: filtroAte, sortExpression: sortExpression, skip: skip ?? 0, take: take ?? 20);
                r.Data = data;
                r.Status = JsonResponseStatus.Êxito;
                // As with invoices, the number reported is the item count of the collection
                // returned for this page of titles.
                r.Message = String.Format("{0:N0} registro(s) {1:N2} segundos.", data.Count, (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            return new System.Web.Mvc.ContentResult() { Content = r.JsonSerialize(), ContentType = "application/json" };
        }

        /// <summary>
        /// Counts titles matching chaves and the filters; there are no sort or paging parameters.
        /// </summary>
        [HttpPost]
        public ActionResult CountTituloReceber(String chaves, TituloReceber filtro = null, TituloReceber filtroDe = null, TituloReceber filtroAte = null)
        {
            var r = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var dao = new ralmelio.biz.FaturaReceber() { Credentials = User.GetCredentials() };
                r.Data = dao.TituloReceber.Count(chaves: chaves, filtro: filtro, filtroDe: filtroDe, filtroAte: filtroAte);
                r.Status = JsonResponseStatus.Êxito;
                r.Message = String.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            return new System.Web.Mvc.ContentResult() { Content = r.JsonSerialize(), ContentType = "application/json" };
        }

        /// <summary>
        /// Returns aggregate values for titles matching the filters.
        /// </summary>
        [HttpPost]
        public ActionResult TotalizeTituloReceber(String chaves, TituloReceber filtro = null, TituloReceber filtroDe = null, TituloReceber filtroAte = null)
        {
            var r = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var dao = new ralmelio.biz.FaturaReceber() { Credentials = User.GetCredentials() };
                // The cast to Dictionary<String, Object> makes a result of any other runtime type
                // throw InvalidCastException, which the catch turns into a Falha envelope. A null
                // result passes the cast and is sent as null Data.
                r.Data = (Dictionary<String, Object>)dao.TituloReceber.Totalize(chaves: chaves, filtro: filtro, filtroDe: filtroDe, filtroAte: filtroAte);
                r.Status = JsonResponseStatus.Êxito;
                r.Message = String.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            return new System.Web.Mvc.ContentResult() { Content = r.JsonSerialize(), ContentType = "application/json" };
        }

        /// <summary>
        /// Takes the parent invoice, not a title, and passes it positionally to the title member's
        /// PrepareNew.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewTituloReceber(FaturaReceber fatura)
        { 
            var r = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var dao = new ralmelio.biz.FaturaReceber() { Credentials = User.GetCredentials() };
                r.Data = dao.TituloReceber.PrepareNew(fatura);
                r.Status = JsonResponseStatus.Êxito;
                r.Message = String.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            return new System.Web.Mvc.ContentResult() { Content = r.JsonSerialize(), ContentType = "application/json" };
        }

        /// <summary>
        /// Runs a client-edited title through the title member's Prepare and returns the result as
        /// Data.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareTituloReceber(TituloReceber item)
        {
            var r = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var dao = new ralmelio.biz.FaturaReceber() { Credentials = User.GetCredentials() };
                r.Data = dao.TituloReceber.Prepare(item: item);
                r.Status = JsonResponseStatus.Êxito;
                r.Message = String.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            return new System.Web.Mvc.ContentResult() { Content = r.JsonSerialize(), ContentType = "application/json" };
        }

        /// <summary>
        /// Saves a title through the nested member; failures come back only as a Falha envelope.
        /// </summary>
        [HttpPost]
        public ActionResult SaveTituloReceber(TituloReceber item)
        {
            var r = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var dao = new ralmelio.biz.FaturaReceber() { Credentials = User.GetCredentials() };
                r.Data = dao.TituloReceber.Save(item: item);
                r.Status = JsonResponseStatus.Êxito;
                r.Message = String.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            return new System.Web.Mvc.ContentResult() { Content = r.JsonSerialize(), ContentType = "application/json" };
        }

        /// <summary>
        /// Like Delete, this leaves Data unset, so success carries only Status and the timing
        /// message.
        /// </summary>
        [HttpPost]
        public ActionResult DeleteTituloReceber(Guid id)
        {
            var r = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var dao = new ralmelio.biz.FaturaReceber() { Credentials = User.GetCredentials() };
                dao.TituloReceber.Delete(id: id);
                r.Status = JsonResponseStatus.Êxito;
                r.Message = String.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            return new System.Web.Mvc.ContentResult() { Content = r.JsonSerialize(), ContentType = "application/json" };
        }

        /// <summary>
        /// Without an HttpPost attribute, unlike its neighbours, this action is reached by GET as
        /// well as POST. Settlements sit two levels down, at
        /// dao.TituloReceber.LiquidacaoTituloReceber.
        /// </summary>
        public ActionResult GetLiquidacaoTituloReceber(Guid id)
        {
            var r = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var dao = new ralmelio.biz.FaturaReceber() { Credentials = User.GetCredentials() };
                r.Data = dao.TituloReceber.LiquidacaoTituloReceber.Get(id: id);
                r.Status = JsonResponseStatus.Êxito;
                r.Message = String.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            return new System.Web.Mvc.ContentResult() { Content = r.JsonSerialize(), ContentType = "application/json" };
        }

        /// <summary>
        /// Unlike the invoice and title listings, this one takes no chaves argument. Its filters
        /// are LiquidacaoTituloReceber values, and paging falls back to the same 0 and 20.
        /// </summary>
        [HttpPost]
        public ActionResult GetAllLiquidacaoTituloReceber(LiquidacaoTituloReceber filtro = null, LiquidacaoTituloReceber filtroDe = null, LiquidacaoTituloReceber filtroAte = null, String sortExpression = null, Int32? skip = null, Int32? take = null)
        {
            var r = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var dao = new ralmelio.biz.FaturaReceber() { Credentials = User.GetCredentials() };
                var data = dao.TituloReceber.LiquidacaoTituloReceber.GetAll(filtro: filtro, filtroDe: filtroDe, filtroAte: filtroAte, sortExpression: sortExpression, skip: skip ?? 0, take: take ?? 20);
                r.Data = data;
                r.Status = JsonResponseStatus.Êxito;
                r.Message = String.Format("{0:N0} registro(s) {1:N2} segundos.", data.Count, (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            return new System.Web.Mvc.ContentResult() { Content = r.JsonSerialize(), ContentType = "application/json" };
        }

        /// <summary>
        /// Counts settlements from the three filters alone, again without chaves, sort or paging.
        /// </summary>
        [HttpPost]
        public ActionResult CountLiquidacaoTituloReceber(LiquidacaoTituloReceber filtro = null, LiquidacaoTituloReceber filtroDe = null, LiquidacaoTituloReceber filtroAte = null)
        {
            var r = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var dao = new ralmelio.biz.FaturaReceber() { Credentials = User.GetCredentials() };
                r.Data = dao.TituloReceber.LiquidacaoTituloReceber.Count(filtro: filtro, filtroDe: filtroDe, filtroAte: filtroAte);
                r.Status = JsonResponseStatus.Êxito;
                r.Message = String.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            return new System.Web.Mvc.ContentResult() { Content = r.JsonSerialize(), ContentType = "application/json" };
        }

        /// <summary>
        /// Takes the parent title and hands it positionally to the settlement member's PrepareNew.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewLiquidacaoTituloReceber(TituloReceber titulo)
        { 
            var r = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var dao = new ralmelio.biz.FaturaReceber() { Credentials = User.GetCredentials() };
                r.Data = dao.TituloReceber.LiquidacaoTituloReceber.PrepareNew(titulo);
                r.Status = JsonResponseStatus.Êxito;
                r.Message = String.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            return new System.Web.Mvc.ContentResult() { Content = r.JsonSerialize(), ContentType = "application/json" };
        }

        /// <summary>
        /// Runs a client-edited settlement through the settlement member's Prepare and returns the
        /// result in Data, with the same timing and error handling as the other JSON actions.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareLiquidacaoTituloReceber(LiquidacaoTituloReceber item)
        {
            var r = new JsonResponse();
            try
            {
                var start = DateTime.Now;
                var dao = new ralmelio.biz.FaturaReceber() { Credentials = User.GetCredentials() };
                r.Data = dao.TituloReceber.LiquidacaoTituloReceber.Prepare(item: item);
                r.Status = JsonResponseStatus.Êxito;
                r.Message = String.Format("{0:N2} segundos.", (DateTime.Now - start).TotalSeconds);
            }
            catch (Exception ex)
            {
                r.Status = JsonResponseStatus.Falha;
                r.Message = ex.Message;
                r.Exception = ex;
            }
            return new System.Web.Mvc.ContentResult() { Content = r.JsonSerialize(), ContentType = "application/json" };
        }

    }
}
