/*
 * An MVC controller for tax-classification records, open only to authenticated users, that serves
 * two partial views and four POST endpoints. Each endpoint creates its own business object, hands
 * the posted values to it and wraps the outcome in a JsonResponse. That response is serialized to
 * a JSON string and returned as a ContentResult. No state is shared between actions. Exceptions
 * are caught and reported as a Falha status inside the JSON, so the HTTP response itself never
 * signals the error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ralmelio.analytics;
using ralmelio.biz;
using ralmelio.entities;
using ralmelio.app.Helper;

namespace ralmelio.app.Controllers
{
    /// <summary>
    /// The attribute sits on the class, so it covers the views as well as the Ajax actions.
    /// </summary>
    [Authorize]
    public class ClassificacaoTributariaIBSCBSController : Controller
    {
        #region Views

        public ActionResult Index() { return PartialView(); }

        public ActionResult Detail() { return PartialView(); }

        #endregion

        #region Ajax Methods

        [HttpPost]
        public ActionResult ImportarCSV(HttpPostedFileBase file)
        {
            JsonResponse jsonResponse = new JsonResponse();

            // A missing or zero-length upload is rejected before any business object is created,
            // and it returns the same JSON shape as the other outcomes.
            if (file == null || file.ContentLength == 0)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = "Selecione um arquivo valido!";
                var jsonError = jsonResponse.JsonSerialize();
                return new ContentResult { Content = jsonError, ContentType = "application/json" };
            }
            
            ralmelio.biz.ClassificacaoTributariaIBSCBS biz = new ralmelio.biz.ClassificacaoTributariaIBSCBS();

            try
            {
                // The whole upload is decoded as UTF-8 into one string before parsing, and
                // disposing the reader also closes the upload stream.
                using (var reader = new System.IO.StreamReader(file.InputStream, System.Text.Encoding.UTF8))
                {
                    var csv = reader.ReadToEnd();
                    var listaItens = biz.ConverterCsvParaLista(csv);

                    // Items are saved one at a time. An exception from any Save ends the loop and
                    // jumps to the catch, and this method does not undo the items already saved.
                    foreach (var item in listaItens)
                    {
                        biz.Save(item);
                    }
                }

                // A successful import sets only the status and leaves Message unset.
                jsonResponse.Status = JsonResponseStatus.Êxito;

            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                // The exception object is attached as well as its message, so the serialized
                // response carries its details.
                jsonResponse.Exception = ex;
            }

            var json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };

        }


        [HttpPost]
        public ActionResult Get(Guid id)
        {
            JsonResponse jsonResponse = new JsonResponse();

            try
            {
                // Elapsed time is measured with the clock from before the business object is
                // built, so construction time is included in the reported seconds.
                DateTime inicio = DateTime.Now;
                ralmelio.biz.ClassificacaoTributariaIBSCBS biz = new ralmelio.biz.ClassificacaoTributariaIBSCBS();

                jsonResponse.Data = biz.Get(id);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }


            var json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult GetAll(String chaves, ralmelio.entities.ClassificacaoTributariaIBSCBS filtro, ralmelio.entities.ClassificacaoTributariaIBSCBS filtroDe, ralmelio.entities.ClassificacaoTributariaIBSCBS filtroAte, List<ralmelio.entities.ClassificacaoTributariaIBSCBS> filtroEm, String sortExpression, int? skip, int? take)
        {
            JsonResponse jsonResponse = new JsonResponse();

            try
            {
                DateTime inicio = DateTime.Now;
                ralmelio.biz.ClassificacaoTributariaIBSCBS biz = new ralmelio.biz.ClassificacaoTributariaIBSCBS();

                // Paging defaults apply when the values are not posted. A request that sends only
                // skip=40 passes skip 40 and take 20 to the business layer.
                var itens = biz.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip ?? 0, take ?? 20);
                jsonResponse.Data = itens;

                jsonResponse.Status = JsonResponseStatus.Êxito;
                // itens.Count is the size of the returned page, not the total number of matches.
                // The Count action supplies the total.
                jsonResponse.Message = String.Format("{0:N0} registro(s) {1:N2} segundos.", itens.Count, (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }

            var json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        [HttpPost]
        public ActionResult Count(String chaves, ralmelio.entities.ClassificacaoTributariaIBSCBS filtro, ralmelio.entities.ClassificacaoTributariaIBSCBS filtroDe, ralmelio.entities.ClassificacaoTributariaIBSCBS filtroAte, List<ralmelio.entities.ClassificacaoTributariaIBSCBS> filtroEm)
        {
            JsonResponse jsonResponse = new JsonResponse();

            try
            {
                DateTime inicio = DateTime.Now;
                ralmelio.biz.ClassificacaoTributariaIBSCBS biz = new ralmelio.biz.ClassificacaoTributariaIBSCBS();

                // This uses the same filter parameters as GetAll but without sorting or paging, so
                // a client can pair the two to show one page alongside the overall total.
                jsonResponse.Data = biz.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);
                jsonResponse.Status = JsonResponseStatus.Êxito;
                jsonResponse.Message = String.Format("{0:N2} segundos.", (DateTime.Now - inicio).TotalSeconds);
            }
            catch (Exception ex)
            {
                jsonResponse.Status = JsonResponseStatus.Falha;
                jsonResponse.Message = ex.Message;
                jsonResponse.Exception = ex;
            }
           
            var json = jsonResponse.JsonSerialize();
            return new ContentResult { Content = json, ContentType = "application/json" };
        }

        #endregion
    }
}
