/*
 * Serves a partial view and one JSON endpoint that returns the rows of GetAllFluxoCaixa from a
 * Financeiro object built with the caller's credentials, reporting any error inside the JSON body.
 */
using ralmelio.analytics;
using ralmelio.app.Helper;
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Web.Mvc;

namespace ralmelio.app.Controllers
{
    [Authorize]
    public class FluxoCaixaController : Controller
    {
        public ActionResult Index()
        {
            return PartialView();
        }

        public ActionResult GetAll(int ano, Filial filial)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                Financeiro biz = new Financeiro { Credentials = this.User.GetCredentials() };

                // The result is cast to a list of dictionaries; any other runtime type throws
                // InvalidCastException, which the catch turns into a Falha response.
                List<Dictionary<string, object>> lista = (List<Dictionary<string, object>>)biz.GetAllFluxoCaixa(ano, filial);
                response.Data = lista;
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
