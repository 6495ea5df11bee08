/*
 * Moves product grid records between the GridOfProduct sync queue and callers over authenticated
 * POST endpoints. These pull pending changes with their entities, save an incoming grid after
 * resolving its type, confirm a synced change, or delete by ID. Save, status and delete answer 200
 * OK even on failure and report the outcome in the echoed change's StatusProcess, ErrorMessage and
 * StackTrace.
 */
using ralmelio.apiposnativo.Models.Security;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.entities;

namespace ralmelio.apiposnativo.WebApi
{
    [RoutePrefix("Grade")]
    [Authorize]
    public class GradeController : ApiController
    {
        /// <summary>
        /// Sync queue for the GridOfProduct class, used by the pull and by the status confirmation.
        /// </summary>
        private readonly CoreSync<ralmelio.entities.Grade> _bizCoresSync;
        public GradeController()
        {
            _bizCoresSync = new CoreSync<ralmelio.entities.Grade>();
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigem sync)
        {
            try
            {

                var biz = new ralmelio.biz.Grade();
                biz.Credentials = User.GetCredentials();
                // The batch size is RegistrosPacote, or 100 when it is null.
                var items = await Task.Run(() => _bizCoresSync.GetItensToSync(Classe.Get("GridOfProduct"), sync.RegistrosPacote ?? 100));

                foreach (var item in items)
                {
                    // Entities are loaded one at a time, and a null result stays on the change as
                    // is.
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));
                }

                return Request.CreateResponse(HttpStatusCode.OK, items.ToSync());

            }
            catch (Exception ex)
            {
                // A failure here returns 500 with only the exception message.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<ralmelio.entities.Grade> item)
        {
            try
            {
                // The incoming Tipo is replaced by a new TipoVariante that holds only the resolved
                // ID. Its Codigo is looked up by name under GridOfProductType, and a null Tipo
                // passes a null code to the lookup.
                item.Entity.Tipo = new ralmelio.entities.TipoVariante { ID = data.infra.Utils.GetIdByName(item.Entity.Tipo?.Codigo, "GridOfProductType", Classe.Get("GridOfProductType")) };

                var biz = new ralmelio.biz.Grade();
                biz.Credentials = User.GetCredentials();
                // The saved entity returned by Save replaces the incoming one in the response.
                var entity = await Task.Run(() => biz.Save(item.Entity));
                var cl = entity;
                item.Entity = cl;

                item.ClassID = Classe.Get("GridOfProduct");
                return Request.CreateResponse(HttpStatusCode.OK, item);


            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.BusinessError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Any message containing "FOREIGN KEY" is classed as a business error, and
                // everything else as a process error.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.BusinessError : StatusProcess.ProcessError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }


        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<ralmelio.entities.Grade> item)
        {
            try
            {
                // Marks this EntityID as synchronized for GridOfProduct, using the change's
                // ChangeKind.
                await Task.Run(() => _bizCoresSync.SetSincronize(item.EntityID, Classe.Get("GridOfProduct"), item.ChangeKind));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.BusinessError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                item.StatusProcess = StatusProcess.ProcessError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }


        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<ralmelio.entities.Grade> item)
        {
            try
            {
                var biz = new ralmelio.biz.Grade();
                biz.Credentials = User.GetCredentials();
                await Task.Run(() => biz.Delete(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.BusinessError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A message containing "REFERENCE" becomes a business error; any other failure
                // becomes a process error.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.BusinessError : StatusProcess.ProcessError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

    }
}
