/*
 * Handles payment-condition screens for authenticated users. Four model-less partial views come
 * first, then eight POST actions. Each POST action creates its own ralmelio.biz.CondicaoPagamento,
 * calls one method and returns a JSON envelope with status, data and elapsed time. The three
 * Prepare actions set Credentials from the current user before calling the biz layer; the other
 * POST actions create the biz object without credentials. Exceptions from any biz call are caught
 * and returned as a Falha envelope with HTTP 200, so clients read the Status field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ralmelio.app.Helper;
using ralmelio.entities;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// The bare attribute lets any authenticated user reach every action below and blocks anonymous
    /// requests before the action body.
    /// </summary>
    [Authorize()]
    public class CondicaoPagamentoController : Controller
    {
        /// <summary>
        /// No verb restriction; the view named after the action is rendered as a partial without a
        /// model.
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
        /// The Guid comes from model binding; if it is absent or unparseable, MVC throws before the
        /// try, outside the JSON envelope.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            JsonResponse arJsonResponse = new JsonResponse();
            string strResponse;
            try
            {
                DateTime initialTime = System.DateTime.Now;
                ralmelio.biz.CondicaoPagamento biz = new ralmelio.biz.CondicaoPagamento();

                arJsonResponse.Data = biz.Get(id);

                arJsonResponse.Status = JsonResponseStatus.Êxito;
                // Elapsed wall-clock seconds for the biz call only, N2-formatted: 0.047 s shows as
                // "0.05 segundos."
                arJsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - initialTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                // HTTP status stays 200 on failure, and the caught exception is attached alongside
                // its message.
                arJsonResponse.Status = JsonResponseStatus.Falha;
                arJsonResponse.Message = ex.Message;
                arJsonResponse.Exception = ex;
            }

            strResponse = arJsonResponse.JsonSerialize();

            return new ContentResult()
            {
                Content = strResponse,
                ContentType = "application/json"
            };
        }

        /// <summary>
        /// Besides chaves, ativo and mercado, this takes two De/Ate pairs, one for
        /// percentualDesconto and one for valorMinimo. Each bound is nullable and forwarded exactly
        /// as posted; nothing here checks that both ends of a pair are set or that they are in
        /// order.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(string chaves, bool? ativo, Mercado? mercado, double? percentualDescontoDe, double? percentualDescontoAte,
                                   decimal? valorMinimoDe, decimal? valorMinimoAte, string sortExpression, int? skip, int? take)
        {

            JsonResponse arJsonResponse = new JsonResponse();
            string strResponse;
            try
            {
                DateTime initialTime = System.DateTime.Now;
                ralmelio.biz.CondicaoPagamento biz = new ralmelio.biz.CondicaoPagamento();

                List<ralmelio.entities.CondicaoPagamento> data;

                // Paging is the only thing defaulted here: skip=null gives 0 and take=null gives
                // 20. For example, skip=20 with take omitted requests rows 21 to 40 from the biz
                // layer's ordering.
                data = biz.GetAll(chaves, ativo, mercado, percentualDescontoDe, percentualDescontoAte, valorMinimoDe, valorMinimoAte, sortExpression, skip.GetValueOrDefault(), take ?? 20);

                arJsonResponse.Data = data;

                arJsonResponse.Status = JsonResponseStatus.Êxito;
                // The reported count is the length of this page; the total for the same filters
                // comes from the Count action.
                arJsonResponse.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", data.Count, (System.DateTime.Now - initialTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                arJsonResponse.Status = JsonResponseStatus.Falha;
                arJsonResponse.Message = ex.Message;
                arJsonResponse.Exception = ex;
            }

            strResponse = arJsonResponse.JsonSerialize();

            return new ContentResult()
            {
                Content = strResponse,
                ContentType = "application/json"
            };
        }

        /// <summary>
        /// The parameter list is GetAll's without sortExpression, skip and take, so posting the
        /// same filter values yields the total that matches the page query.
        /// </summary>
        [HttpPost]
        public ActionResult Count(string chaves, bool? ativo, Mercado? mercado, double? percentualDescontoDe, double? percentualDescontoAte,
                                   decimal? valorMinimoDe, decimal? valorMinimoAte)
        {
            JsonResponse arJsonResponse = new JsonResponse();
            string strResponse;
            try
            {
                DateTime initialTime = System.DateTime.Now;
                ralmelio.biz.CondicaoPagamento biz = new ralmelio.biz.CondicaoPagamento();

                arJsonResponse.Data = biz.Count(chaves, ativo, mercado, percentualDescontoDe, percentualDescontoAte, valorMinimoDe, valorMinimoAte);

                arJsonResponse.Status = JsonResponseStatus.Êxito;
                arJsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - initialTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                arJsonResponse.Status = JsonResponseStatus.Falha;
                arJsonResponse.Message = ex.Message;
                arJsonResponse.Exception = ex;
            }

            strResponse = arJsonResponse.JsonSerialize();

            return new ContentResult()
            {
                Content = strResponse,
                ContentType = "application/json"
            };
        }

        /// <summary>
        /// The biz object gets the current user's credentials through the object initializer, which
        /// runs before PrepareNew is called. Whatever PrepareNew returns is sent as Data.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNew()
        {
            JsonResponse arJsonResponse = new JsonResponse();
            string strResponse;
            try
            {
                DateTime initialTime = System.DateTime.Now;
                ralmelio.biz.CondicaoPagamento biz = new ralmelio.biz.CondicaoPagamento()
                {
                    Credentials = User.GetCredentials()
                };

                arJsonResponse.Data = biz.PrepareNew();

                arJsonResponse.Status = JsonResponseStatus.Êxito;
                arJsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - initialTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                arJsonResponse.Status = JsonResponseStatus.Falha;
                arJsonResponse.Message = ex.Message;
                arJsonResponse.Exception = ex;
            }

            strResponse = arJsonResponse.JsonSerialize();

            return new ContentResult()
            {
                Content = strResponse,
                ContentType = "application/json"
            };
        }

        /// <summary>
        /// The posted payment condition is bound from the form and handed to biz.PrepareNewParcela
        /// with the user's credentials attached. The biz result, not the input, is what the client
        /// receives.
        /// </summary>
        [HttpPost]
        public ActionResult PrepareNewParcela(ralmelio.entities.CondicaoPagamento item)
        {
            JsonResponse arJsonResponse = new JsonResponse();
            string strResponse;
            try
            {
                DateTime initialTime = System.DateTime.Now;
                ralmelio.biz.CondicaoPagamento biz = new ralmelio.biz.CondicaoPagamento()
                {
                    Credentials = User.GetCredentials()
                };

                arJsonResponse.Data = biz.PrepareNewParcela(item);

                arJsonResponse.Status = JsonResponseStatus.Êxito;
                arJsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - initialTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                arJsonResponse.Status = JsonResponseStatus.Falha;
                arJsonResponse.Message = ex.Message;
                arJsonResponse.Exception = ex;
            }

            strResponse = arJsonResponse.JsonSerialize();

            return new ContentResult()
            {
                Content = strResponse,
                ContentType = "application/json"
            };
        }

        /// <summary>
        /// This is the same credentialed pattern as the two actions above, but it calls biz.Prepare
        /// on the bound entity and returns whatever that call produces.
        /// </summary>
        [HttpPost]
        public ActionResult Prepare(ralmelio.entities.CondicaoPagamento item)
        {
            JsonResponse arJsonResponse = new JsonResponse();
            string strResponse;
            try
            {
                DateTime initialTime = System.DateTime.Now;
                ralmelio.biz.CondicaoPagamento biz = new ralmelio.biz.CondicaoPagamento()
                {
                    Credentials = User.GetCredentials()
                };

                // Credentials were set on this instance just before; a new instance is built per
                // request, so they never leak to other users' calls.
                arJsonResponse.Data = biz.Prepare(item);

                arJsonResponse.Status = JsonResponseStatus.Êxito;
                arJsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - initialTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                arJsonResponse.Status = JsonResponseStatus.Falha;
                arJsonResponse.Message = ex.Message;
                arJsonResponse.Exception = ex;
            }

            strResponse = arJsonResponse.JsonSerialize();

            return new ContentResult()
            {
                Content = strResponse,
                ContentType = "application/json"
            };
        }

        /// <summary>
        /// This builds the biz object without setting Credentials and passes the bound entity
        /// straight to Save; no Prepare call happens in this action.
        /// </summary>
        [HttpPost]
        public ActionResult Save(ralmelio.entities.CondicaoPagamento item)
        {
            JsonResponse arJsonResponse = new JsonResponse();
            string strResponse;
            try
            {
                DateTime initialTime = System.DateTime.Now;
                ralmelio.biz.CondicaoPagamento biz = new ralmelio.biz.CondicaoPagamento();

                arJsonResponse.Data = biz.Save(item);

                arJsonResponse.Status = JsonResponseStatus.Êxito;
                arJsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - initialTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                arJsonResponse.Status = JsonResponseStatus.Falha;
                arJsonResponse.Message = ex.Message;
                arJsonResponse.Exception = ex;
            }

            strResponse = arJsonResponse.JsonSerialize();

            return new ContentResult()
            {
                Content = strResponse,
                ContentType = "application/json"
            };
        }

        /// <summary>
        /// Deletes by id; on success the envelope carries only Status and the timing Message, never
        /// Data.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            JsonResponse arJsonResponse = new JsonResponse();
            string strResponse;
            try
            {
                DateTime initialTime = System.DateTime.Now;
                ralmelio.biz.CondicaoPagamento biz = new ralmelio.biz.CondicaoPagamento();

                biz.Delete(id);

                arJsonResponse.Status = JsonResponseStatus.Êxito;
                arJsonResponse.Message = string.Format("{0:N2} segundos.", (DateTime.Now - initialTime).TotalSeconds);
            }
            catch (Exception ex)
            {
                arJsonResponse.Status = JsonResponseStatus.Falha;
                arJsonResponse.Message = ex.Message;
                arJsonResponse.Exception = ex;
            }

            strResponse = arJsonResponse.JsonSerialize();

            return new ContentResult()
            {
                Content = strResponse,
                ContentType = "application/json"
            };
        }

    }
}
