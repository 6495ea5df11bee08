/*
 * Exposes only read actions for biz.CodigoFiscalOperacao to authenticated users, plus two actions
 * that return partial views with no model. Each POST action creates a new business object per
 * request, puts its result in Data, sets Status to Êxito and writes the elapsed seconds to
 * Message. Any exception instead sets Falha, the exception message and the exception object, and
 * the response is still returned as application/json.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using ralmelio.app.Helper;
using System.Web.Hosting;
using ralmelio.biz;
using ralmelio.entities;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// [Authorize] on the class makes MVC reject unauthenticated requests before any action here
    /// runs.
    /// </summary>
    [Authorize]
    public class CodigoFiscalOperacaoController : Controller
    {
        public ActionResult Index()
        {
            return PartialView();
        }

        public ActionResult Detail()
        {
            return PartialView();
        }

        [HttpPost]
        public ActionResult Get(Guid id)
        {
            var response = new JsonResponse { };
            try
            {
                // Wall-clock start time. Message shows the difference with two decimals in the
                // current culture, so 0.347 s prints as 0.35.
                var d = DateTime.Now;
                var bo = new biz.CodigoFiscalOperacao();
                response.Data = bo.Get(id);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = $"{(DateTime.Now - d).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            // Runs on both paths. No HTTP status is set here, so callers must read Status in the
            // body to tell success from failure.
            var content = response.JsonSerialize();
            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult GetAll(string chaves, bool? ativo, IndicadorTipoMovimentacao? tipoMovimentacao, string sortExpression, int? skip, int? take)
        {
            var response = new JsonResponse { };
            try
            {
                var d = DateTime.Now;
                var bo = new biz.CodigoFiscalOperacao();
                // Missing paging values become skip 0 and take 20. An explicit take of 0 is passed
                // through unchanged.
                var data = bo.GetAll(chaves, ativo, tipoMovimentacao, sortExpression, skip ?? 0, take ?? 20);
                response.Data = data;
                response.Status = JsonResponseStatus.Êxito;
                // N0 groups digits, so 1234 rows under en-US read "1,234 registro(s) 0.12
                // segundos.".
                response.Message = $"{data.Count:N0} registro(s) {(DateTime.Now - d).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            var content = response.JsonSerialize();
            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Count(string chaves, bool? ativo, IndicadorTipoMovimentacao? tipoMovimentacao)
        {
            var response = new JsonResponse { };
            try
            {
                var d = DateTime.Now;
                var bo = new biz.CodigoFiscalOperacao();
                // Takes the same filters as GetAll but no sorting or paging.
                response.Data = bo.Count(chaves, ativo, tipoMovimentacao);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = $"{(DateTime.Now - d).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            var content = response.JsonSerialize();
            return new ContentResult { Content = content, ContentType = "application/json" };
        }
    }
}
