/*
 * Serves a partial view plus JSON endpoints that each build a fresh Financeiro business object
 * carrying the caller's credentials. Every data action wraps its business call in try/catch and
 * serializes a JsonResponse into a ContentResult, so errors reach the client as a Falha status in
 * the body rather than as an HTTP error. GetAnoBase turns the min/max year pair returned by
 * GetBase into a list of year entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using ralmelio.app.Helper;
using ralmelio.analytics;
using ralmelio.biz;
using ralmelio.entities;
namespace ralmelio.app.Controllers
{
    [Authorize]
    public class DREController : Controller
    {
        // GET: DRE
        public ActionResult Index()
        {
            return PartialView();
        }

        /// <summary>
        /// Passes regime, ano and filial to GetAllDRE unchanged, including a null regime, and
        /// returns its list of dictionaries as Data.
        /// </summary>
        public ActionResult GetAll(Regime? regime, int ano, Filial filial)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                Financeiro biz = new Financeiro { Credentials = this.User.GetCredentials() };

                List<Dictionary<string, object>> lista = biz.GetAllDRE(regime, ano, filial);
                response.Data = lista;
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            // The ContentResult keeps the default HTTP status, so callers must read Status in the
            // JSON to tell a failure from a success.
            var output = response.JsonSerialize();
            return new ContentResult { Content = output, ContentType = "application/json" };
        }



        [Obsolete]
        public ActionResult GetReportPagar(string ano, Filial filial,Regime? regime)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                Financeiro biz = new Financeiro { Credentials = this.User.GetCredentials() };

                // Here ano arrives as a string, unlike the int taken by GetAll, and is forwarded
                // to GetDREPagar as received.
                List<Dictionary<string, object>> lista = biz.GetDREPagar(ano, filial);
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

        [Obsolete]
        public ActionResult GetReportReceber(string ano, Filial filial, Regime? regime)
        {
            JsonResponse response = new JsonResponse();

            try
            {
                Financeiro biz = new Financeiro { Credentials = this.User.GetCredentials() };

                List<Dictionary<string, object>> lista = biz.GetDREReceber(ano, filial);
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

        /// <summary>
        /// Builds one entry per year from minAno to maxAno inclusive, each an object with a single
        /// Text property; for minAno 2019 and maxAno 2021 Data is three entries, "2019", "2020" and
        /// "2021". If maxAno is below minAno the list is empty.
        /// </summary>
        public ActionResult GetAnoBase()
        {
            JsonResponse response = new JsonResponse();

            try
            {
                Financeiro biz = new Financeiro { Credentials = this.User.GetCredentials() };
                // Only the first row of GetBase is read. An empty list makes FirstOrDefault return
                // null and the indexer throw, and a result that is not a list of dictionaries
                // fails the cast; the catch reports both as Falha.
                Dictionary<string, object> newGeneric = ((List<Dictionary<string, object>>)biz.GetBase()).FirstOrDefault();
                var listaAnos = new List<object>();
                int minAno = newGeneric["minAno"].ToInt32(0);
                int maxAno = newGeneric["maxAno"].ToInt32(0);
                for (var i = minAno; i <= maxAno; i++)
                {
                    listaAnos.Add(new
                    {
                        Text = i.ToString()
                    });
                }

                response.Data = listaAnos;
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
