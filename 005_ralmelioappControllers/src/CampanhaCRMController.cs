/*
 * Serves campaign records to authenticated clients. Four GET actions return partial views for the
 * list, detail, add and edit screens. Five POST actions each create a new biz.CampanhaCRM, call
 * one of its methods and wrap the outcome in a Helper.JsonResponse, so requests share no state.
 * Every POST action reports success as Êxito or failure as Falha in Status, and serializes the
 * wrapper to a JSON string in either case. Clients should check Status before using Data.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// Because [Authorize] is on the class, it covers every action, so any view or JSON endpoint
    /// here is reached only by authenticated requests.
    /// </summary>
    [Authorize]
    public class CampanhaCRMController : Controller
    {
        /// <summary>
        /// PartialView() without a name renders the view that matches the action name and uses no
        /// layout. Detail, Add and Edit below follow the same pattern.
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
        /// Returns one record by id as Data. On success, Message holds the elapsed seconds. On any
        /// exception, Message holds the exception text, Exception holds the exception, and Data is
        /// left unset.
        /// </summary>
        [HttpPost]
        public ActionResult Get(Guid id)
        {
            Helper.JsonResponse response = new Helper.JsonResponse();
            string output;

            try
            {
                // The clock starts after model binding and stops before serialization, so the
                // seconds cover only the business call. {0:N2} gives two decimals, so 0.1234 s
                // shows as 0.12, with separators from the current culture.
                DateTime startExcecution = System.DateTime.Now;

                var propuestaBz = new biz.CampanhaCRM();
                response.Data = propuestaBz.Get(id);
                response.Status = Helper.JsonResponseStatus.Êxito;
                response.Message = string.Format("{0:N2} segundos.", (DateTime.Now - startExcecution).TotalSeconds);
            }
            catch (Exception ex)
            {
                response.Status = Helper.JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            // Serialization sits outside the try, so an exception thrown by JsonSerialize does not
            // become a Falha response and propagates to MVC instead.
            output = response.JsonSerialize();
            // ContentResult writes the already serialized string as it is, labelled as JSON, so
            // the wrapper is not serialized a second time.
            return new ContentResult { Content = output, ContentType = "application/json" };
        }

        /// <summary>
        /// All ten filter objects are bound from the posted data and forwarded unchanged. Because
        /// skip and take are nullable, an absent value binds as null and falls back to the
        /// defaults. A first request that sends neither is forwarded as skip 0, take 20.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(string chaves, entities.CampanhaCRM filtro, entities.FaixaDatas faixaInicio, entities.FaixaDatas faixaTermino, entities.FaixaPercentuais faixaValorNivel1, entities.FaixaPercentuais faixaValorNivel2, entities.FaixaPercentuais faixaValorNivel3, entities.FaixaPercentuais faixaValorNivel4, entities.FaixaPercentuais faixaValorNivel5, entities.FaixaDatas faixaNotificacao, string sortExpression, int? skip, int? take)
        {
            Helper.JsonResponse response = new Helper.JsonResponse();
            string output;

            try
            {
                DateTime startExcecution = System.DateTime.Now;

                var propuestaBz = new biz.CampanhaCRM();
                var data = propuestaBz.GetAll(chaves, filtro, faixaInicio, faixaTermino, faixaValorNivel1, faixaValorNivel2, faixaValorNivel3, faixaValorNivel4, faixaValorNivel5, faixaNotificacao, sortExpression, skip ?? 0, take ?? 20);
                response.Data = data;
                response.Status = Helper.JsonResponseStatus.Êxito;
                // {0:N0} is the number of items returned by this call, not a total across pages.
                // If GetAll returned null, data.Count would throw, and the response would be
                // marked Falha even though Data was already assigned.
                response.Message = string.Format("{0:N0} registro(s) {1:N2} segundos.", data.Count, (DateTime.Now - startExcecution).TotalSeconds);
            }
            catch (Exception ex)
            {
                response.Status = Helper.JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            output = response.JsonSerialize();
            return new ContentResult { Content = output, ContentType = "application/json" };
        }

        /// <summary>
        /// Takes the same filters as GetAll but no sort or paging. A client can send identical
        /// filters to both calls to show a total beside a page.
        /// </summary>
        [HttpPost]
        public ActionResult Count(string chaves, entities.CampanhaCRM filtro, entities.FaixaDatas faixaInicio, entities.FaixaDatas faixaTermino, entities.FaixaPercentuais faixaValorNivel1, entities.FaixaPercentuais faixaValorNivel2, entities.FaixaPercentuais faixaValorNivel3, entities.FaixaPercentuais faixaValorNivel4, entities.FaixaPercentuais faixaValorNivel5, entities.FaixaDatas faixaNotificacao)
        {
            Helper.JsonResponse response = new Helper.JsonResponse();
            string output;

            try
            {
                DateTime startExcecution = System.DateTime.Now;

                var propuestaBz = new biz.CampanhaCRM();
                response.Data = propuestaBz.Count(chaves, filtro, faixaInicio, faixaTermino, faixaValorNivel1, faixaValorNivel2, faixaValorNivel3, faixaValorNivel4, faixaValorNivel5, faixaNotificacao);
                response.Status = Helper.JsonResponseStatus.Êxito;
                response.Message = string.Format("{0:N2} segundos.", (DateTime.Now - startExcecution).TotalSeconds);
            }
            catch (Exception ex)
            {
                response.Status = Helper.JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            output = response.JsonSerialize();
            return new ContentResult { Content = output, ContentType = "application/json" };
        }

        /// <summary>
        /// The bound item is passed straight to the business layer with no checks in the
        /// controller. Data carries whatever Save returns.
        /// </summary>
        [HttpPost]
        public ActionResult Save(ralmelio.entities.CampanhaCRM item)
        {
            Helper.JsonResponse response = new Helper.JsonResponse();
            string output;

            try
            {
                DateTime startExcecution = System.DateTime.Now;

                var propuestaBz = new biz.CampanhaCRM();
                response.Data = propuestaBz.Save(item);
                response.Status = Helper.JsonResponseStatus.Êxito;
                response.Message = string.Format("{0:N2} segundos.", (DateTime.Now - startExcecution).TotalSeconds);
            }
            catch (Exception ex)
            {
                response.Status = Helper.JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            output = response.JsonSerialize();
            return new ContentResult { Content = output, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Delete(Guid id)
        {
            Helper.JsonResponse response = new Helper.JsonResponse();
            string output;

            try
            {
                DateTime startExcecution = System.DateTime.Now;

                var propuestaBz = new biz.CampanhaCRM();
                // No Data is set, so a successful response carries only Status and the timing
                // Message.
                propuestaBz.Delete(id);
                response.Status = Helper.JsonResponseStatus.Êxito;
                response.Message = string.Format("{0:N2} segundos.", (DateTime.Now - startExcecution).TotalSeconds);
            }
            catch (Exception ex)
            {
                response.Status = Helper.JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            output = response.JsonSerialize();
            return new ContentResult { Content = output, ContentType = "application/json" };
        }
    }
}
