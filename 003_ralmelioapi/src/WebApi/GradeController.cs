/*
 * Serves product grids to a sync client through authorized POST routes under Grade, following the
 * same pull, save, status and delete actions as the other sync controllers. GetTakeAsync gathers
 * the pending grid items and loads each entity. Before saving, SaveAsync rewrites the grid's type
 * as a reference built from a lookup of its code. Save, status and delete failures return HTTP 200
 * with StatusProcess, ErrorMessage and StackTrace on the item, while a failed pull returns HTTP
 * 500 with the message. The aliases at the top pin Classe and TipoVariante to specific namespaces,
 * since both namespaces are also imported whole.
 */
using ralmelio.api.Models.Security;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.entities;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using Biz = ralmelio.biz;
using Entities = ralmelio.entities;
using Infra = ralmelio.data.infra;
using Classe = ralmelio.data.Classe;
using TipoVariante = ralmelio.entities.TipoVariante;

namespace ralmelio.api.WebApi
{
    [RoutePrefix("Grade"), Authorize]
    public class GradeController : ApiController
    {
        /// <summary>
        /// Created in the constructor and used by GetTakeAsync and SaveStatusAsync to read and
        /// record grid sync state.
        /// </summary>
        private readonly CoreSync<Entities.Grade> _bizCoresSync;

        [Route("GetTakeAsync"), HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                var biz = new Biz.Grade() { Credentials = User.GetCredentials() };
                // Pending items for the origin/destination pair, restricted to the class ID that
                // "GridOfProduct" resolves to.
                var list = await Task.Run(() => _bizCoresSync.GetItensToSync(sync, Classe.Get("GridOfProduct")));

                // Loaded sequentially, so n pending items mean n awaited Get calls.
                foreach (var item in list)
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));

                // ToSync shapes the loaded list for the response.
                return Request.CreateResponse(HttpStatusCode.OK, list.ToSync());
            }
            catch (Exception ex)
            {
                // The body carries only the exception message.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [LogRequestAndResponseHandler()]
        [Route("SaveAsync"), HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<Entities.Grade> item)
        {
            try
            {
                // The client sends the type by code; only the ID found for that code under
                // "GridOfProductType" is kept, and every other field of the incoming Tipo is
                // discarded. A null Tipo passes a null code to the lookup instead of throwing
                // here.
                item.Entity.Tipo = new TipoVariante() { ID = Infra.Utils.GetIdByName(item.Entity.Tipo?.Codigo, "GridOfProductType") };
                var biz = new Biz.Grade();
                var entity = await Task.Run(() => biz.Save(item.Entity));
                // The saved entity replaces the incoming one in the response.
                item.Entity = entity;
                // ClassID is stamped so the returned item identifies its class.
                item.ClassID = Classe.Get("GridOfProduct");
                return Request.CreateResponse(HttpStatusCode.OK, item);

            }
            catch (BusinessException ex)
            {
                item.StatusProcess = Entities.StatusProcess.ERRO_DE_NEGOCIO;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A "FOREIGN KEY" message, for example from a type ID with no matching row, is
                // classed as a business error, and other failures as ERRO_DESCONHECIDO.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? Entities.StatusProcess.ERRO_DE_NEGOCIO : Entities.StatusProcess.ERRO_DESCONHECIDO;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync"), HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<Entities.Grade> item)
        {
            try
            {
                // The item is echoed back unchanged when the status is recorded.
                await Task.Run(() => _bizCoresSync.SetSincronize(item));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = Entities.StatusProcess.ERRO_DE_NEGOCIO;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Any non-business failure while recording status is reported as unknown, with no
                // message inspection.
                item.StatusProcess = Entities.StatusProcess.ERRO_DESCONHECIDO;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("DeleteAsync"), HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<Entities.Grade> item)
        {
            try
            {
                var biz = new Biz.Grade() { Credentials = User.GetCredentials() };

                await Task.Run(() => biz.Delete(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = Entities.StatusProcess.ERRO_DE_NEGOCIO;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A "REFERENCE" conflict on delete, meaning the grid is still referenced, counts
                // as a business error.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? Entities.StatusProcess.ERRO_DE_NEGOCIO : Entities.StatusProcess.ERRO_DESCONHECIDO;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        public GradeController()
        {
            // One CoreSync per controller instance.
            _bizCoresSync = new CoreSync<Entities.Grade>();
        }
    }
}
