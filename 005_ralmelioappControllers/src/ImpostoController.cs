/*
 * Offers authenticated, read-only JSON access to biz.Imposto, plus Index and Detail actions that
 * return model-less partial views. GetAll and Count receive filters as separate request values.
 * They repack three of them into an entities.Imposto and pass faixaAliquotaPadrao alongside it.
 * Every POST action creates its own business object, reports Êxito with elapsed seconds, or Falha
 * with the exception on failure. It returns the envelope as application/json.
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
    [Authorize]
    public class ImpostoController : Controller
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
                var d = DateTime.Now;
                // biz.Imposto is written in full because entities.Imposto, also imported, shares
                // the name.
                var bo = new biz.Imposto();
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

            var content = response.JsonSerialize();
            return new ContentResult { Content = content, ContentType = "application/json" };
        }

        /// <summary>
        /// ativo, incidencia and aliquotaFixa are nullable, so leaving any one out of the request
        /// sends null for that criterion. faixaAliquotaPadrao is a separate bound object.
        /// </summary>
        [HttpPost]
        public ActionResult GetAll(string chaves, bool? ativo, ImpostoIncidencia? incidencia, FaixaPercentuais faixaAliquotaPadrao, bool? aliquotaFixa, string sortExpression, int? skip, int? take)
        {
            var response = new JsonResponse { };
            try
            {
                var d = DateTime.Now;
                var bo = new biz.Imposto();
                // Only Ativo, Incidencia and AliquotaFixa are set. Every other property of the
                // filter entity keeps its default value.
                var filtro = new entities.Imposto 
                { 
                    Ativo = ativo, 
                    Incidencia = incidencia, 
                    AliquotaFixa = aliquotaFixa 
                };
                // faixaAliquotaPadrao is passed beside the filter entity, not inside it. Omitted
                // skip and take default to 0 and 20.
                var data = bo.GetAll(chaves, filtro, faixaAliquotaPadrao, sortExpression, skip ?? 0, take ?? 20);
                response.Data = data;
                response.Status = JsonResponseStatus.Êxito;
                // Example message: 3 rows in 0.05 s read "3 registro(s) 0.05 segundos." under
                // en-US.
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
        public ActionResult Count(string chaves, bool? ativo, ImpostoIncidencia? incidencia, FaixaPercentuais faixaAliquotaPadrao, bool? aliquotaFixa)
        {
            var response = new JsonResponse { };
            try
            {
                var d = DateTime.Now;
                var bo = new biz.Imposto();
                // Built exactly as in GetAll, so one request's criteria reach Count and GetAll in
                // the same shape. A change to one method needs the same change in the other.
                var filtro = new entities.Imposto 
                { 
                    Ativo = ativo, 
                    Incidencia = incidencia, 
                    AliquotaFixa = aliquotaFixa 
                };
                // No sorting or paging applies to the count.
                response.Data = bo.Count(chaves, filtro, faixaAliquotaPadrao);
                response.Status = JsonResponseStatus.Êxito;
                response.Message = $"{(DateTime.Now - d).TotalSeconds:N2} segundos.";
            }
            catch (Exception ex)
            {
                response.Status = JsonResponseStatus.Falha;
                response.Message = ex.Message;
                response.Exception = ex;
            }

            // Serialized outside the try block, so a failure still returns JSON with the default
            // HTTP status.
            var content = response.JsonSerialize();
            return new ContentResult { Content = content, ContentType = "application/json" };
        }
    }
}
