/*
 * Exposes the "Variant" sync class over authenticated POST endpoints that a point-of-sale
 * integration uses to pull pending changes and to push creates, deletes and status
 * acknowledgements. GetTakeAsync asks the shared sync component for pending change records and
 * fills each one with its entity from the business layer. SaveAsync and DeleteAsync apply changes,
 * and SaveStatusAsync marks a change as synchronized. Failures in the three write endpoints still
 * answer HTTP 200, with the echoed item carrying StatusProcess, ErrorMessage and StackTrace.
 */
using ralmelio.apiposnativo.Models.Security;
using ralmelio.biz;
using ralmelio.entities;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using VarianteBasica = ralmelio.entities.VarianteBasica;
using TipoVariante = ralmelio.entities.TipoVariante;

namespace ralmelio.apiposnativo.WebApi
{
    [RoutePrefix("VarianteBasica")]
    [Authorize]
    public class VarianteBasicaController : ApiController
    {
        /// <summary>
        /// Built once per controller instance and used by GetTakeAsync and SaveStatusAsync, both
        /// with the "Variant" class id.
        /// </summary>
        private readonly CoreSync<VarianteBasica> _bizCoresSync;

        public VarianteBasicaController()
        {
            _bizCoresSync = new CoreSync<VarianteBasica>();
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigem sync)
        {
            try
            {
                // The business object takes the caller's credentials from the authenticated user,
                // so reads and writes run under that identity.
                ralmelio.biz.VarianteBasica biz = new ralmelio.biz.VarianteBasica() { Credentials = User.GetCredentials() };
                
                // Batch size comes from the request, and a null RegistrosPacote falls back to 100
                // records.
                var list = await Task.Run(() => _bizCoresSync.GetItensToSync(ralmelio.data.Classe.Get("Variant"), sync.RegistrosPacote ?? 100));
                
                // Entities are loaded one at a time, each awaited before the next, so a batch of
                // 100 means 100 sequential Get calls.
                foreach (ItemChange<VarianteBasica> item in list)
                    item.Entity = await Task.Run(() => { return biz.Get(item.EntityID); });

                return Request.CreateResponse(HttpStatusCode.OK, list.ToSync());
            }
            catch (Exception ex)
            {
                // Only this endpoint reports failure through the HTTP status; the write endpoints
                // encode it in the returned item instead.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }
        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<VarianteBasica> item)
        {
            try
            {
                // The incoming Tipo is replaced by one holding only the ID looked up from its
                // Codigo, and a null Tipo passes a null code to the lookup.
                item.Entity.Tipo = new TipoVariante() { ID = ralmelio.data.infra.Utils.GetIdByName(item.Entity.Tipo?.Codigo, "Variant", ralmelio.data.Classe.Get("Variant")) };
                // Each single quote is doubled, so "O'Neil" becomes "O''Neil"; a null Nome or
                // Descricao throws here and ends up with status Erro.
                item.Entity.Nome = item.Entity.Nome.Replace("'", "''");
                item.Entity.Descricao = item.Entity.Descricao.Replace("'", "''");

                ralmelio.biz.VarianteBasica biz = new ralmelio.biz.VarianteBasica() { Credentials = User.GetCredentials() };

                var entity = await Task.Run(() => { return biz.Save(item.Entity); });
                
                // The saved entity returned by the business layer replaces the request's copy and
                // ClassID is set, so the caller gets back the stored state.
                item.Entity = entity;
                item.ClassID = ralmelio.data.Classe.Get("Variant");

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                // Business rule violations are reported as Negado, while the HTTP status stays
                // 200.
                item.StatusProcess = StatusProcess.Negado;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;                

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A message containing "FOREIGN KEY" is treated as a refusal (Negado), and any
                // other unexpected failure as Erro.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.Negado : StatusProcess.Erro;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            
        }
        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<VarianteBasica> item)
        {
            try
            {
                // Records the change kind for this entity as synchronized, so it should not come
                // back in later GetTakeAsync batches.
                await Task.Run(() => _bizCoresSync.SetSincronize(item.EntityID, ralmelio.data.Classe.Get("Variant"), item.ChangeKind));
                
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Negado;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Unlike SaveAsync, no message inspection is done here, and every non-business
                // failure is Erro.
                item.StatusProcess = StatusProcess.Erro;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<VarianteBasica> item)
        {
            try
            {
                ralmelio.biz.VarianteBasica biz = new ralmelio.biz.VarianteBasica() { Credentials = User.GetCredentials() };

                await Task.Run(() => biz.Delete(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Negado;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Deletes refused because of a message containing "REFERENCE" become Negado, and
                // anything else becomes Erro.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.Negado : StatusProcess.Erro;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
