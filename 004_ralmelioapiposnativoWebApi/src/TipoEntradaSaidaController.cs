/*
 * Serves sync endpoints for TipoEntradaSaida records under the "MovementType" class id, all
 * requiring authorization. A client pulls pending changes with GetTakeAsync, each filled with its
 * current entity. It pushes edits or removals through SaveAsync or DeleteAsync, then confirms each
 * handled change with SaveStatusAsync so the sync tracker marks it. Failures on the write
 * endpoints come back as HTTP 200 with the item's StatusProcess, ErrorMessage and StackTrace set,
 * so callers must inspect the item rather than the status code.
 */
using ralmelio.entities;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using System.Linq;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.data.infra;
using ralmelio.apiposnativo.Models.Security;

namespace ralmelio.apiposnativo.WebApi
{
    [RoutePrefix("TipoEntradaSaida")]
    [Authorize]
    public class TipoEntradaSaidaController : ApiController
    {
        /// <summary>
        /// Sync tracker shared by GetTakeAsync and SaveStatusAsync: it lists pending changes and
        /// records them as synchronized.
        /// </summary>
        private readonly CoreSync<ralmelio.entities.TipoEntradaSaida> _bizCoresSync;

        public TipoEntradaSaidaController()
        {
            _bizCoresSync = new CoreSync<ralmelio.entities.TipoEntradaSaida>();
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigem sync)
        {
            try
            {
                // A new business object per request, so its Credentials come from the caller's
                // authenticated User.
                var biz = new ralmelio.biz.TipoEntradaSaida { Credentials = AppExtentions.GetCredentials(User) };

                var list = await Task.Run(() =>
                {
                    // Batch size falls back to 100 when RegistrosPacote is null; RegistrosPacote =
                    // 25 asks for up to 25 pending changes.
                    return _bizCoresSync.GetItensToSync(Classe.Get("MovementType"), sync.RegistrosPacote ?? 100);
                });

                // Entities load one at a time, each awaited before the next, so a batch of 100
                // means 100 sequential Get calls.
                foreach (var item in list)
                {
                    item.Entity = await Task.Run(() =>
                    {
                        return biz.Get(item.EntityID);
                    });
                }

                // Unlike the write endpoints, any failure here answers HTTP 500 with only the
                // exception message.
                return Request.CreateResponse(HttpStatusCode.OK, list.ToSync());
            }
            catch (Exception e)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, e.Message);
            }
        }

        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<ralmelio.entities.TipoEntradaSaida> item)
        {
            try
            {
                var biz = new ralmelio.biz.TipoEntradaSaida { Credentials = AppExtentions.GetCredentials(User) };

                //busca do codigo do cfop para trasnferir para o id 
                if (!string.IsNullOrWhiteSpace(item.Entity.NaturezaOperacaoEstadual.Codigo))
                    item.Entity.NaturezaOperacaoEstadual.ID = Utils.GetIdByCode(item.Entity.NaturezaOperacaoEstadual.Codigo, "TaxOperation", Classe.Get("TaxOperation"));

                // Same code-to-ID lookup for the interstate operation; a blank Codigo leaves the
                // ID sent by the client unchanged.
                if (!string.IsNullOrWhiteSpace(item.Entity.NaturezaOperacaoInterEstadual.Codigo))
                    item.Entity.NaturezaOperacaoInterEstadual.ID = Utils.GetIdByCode(item.Entity.NaturezaOperacaoInterEstadual.Codigo, "TaxOperation", Classe.Get("TaxOperation"));


                var result = await Task.Run(() =>
                {
                    return biz.Save(item.Entity);
                });

                // The response carries what Save returned instead of the incoming entity, tagged
                // with the MovementType class id.
                item.Entity = result;
                item.ClassID = Classe.Get("MovementType");

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException be)
            {
                // Business-rule failures are reported as Alert, not Error.
                item.StatusProcess = StatusProcess.Alert;
                item.ErrorMessage = be.Message;
                item.StackTrace = be.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception e)
            {
                // In this controller every other save failure is an Error, with no check of the
                // message.
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }



        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<ralmelio.entities.TipoEntradaSaida> item)
        {
            try
            {

                await Task.Run(() =>
                {
                    // Marks the change identified by EntityID and ChangeKind as synchronized for
                    // the MovementType class.
                    _bizCoresSync.SetSincronize(item.EntityID, Classe.Get("MovementType"), item.ChangeKind);
                });

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException be)
            {
                item.StatusProcess = StatusProcess.Alert;
                item.ErrorMessage = be.Message;
                item.StackTrace = be.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception e)
            {
                // A message mentioning FOREIGN KEY is downgraded to Alert; any other exception is
                // an Error.
                item.StatusProcess = e.Message.Contains("FOREIGN KEY") ? StatusProcess.Alert : StatusProcess.Error;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<ralmelio.entities.TipoEntradaSaida> item)
        {
            try
            {
                var biz = new ralmelio.biz.TipoEntradaSaida { Credentials = AppExtentions.GetCredentials(User) };

                await Task.Run(() =>
                {
                    // Only EntityID is used; the entity body sent with the item plays no part in
                    // the delete.
                    biz.Delete(item.EntityID);
                });

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException be)
            {
                item.StatusProcess = StatusProcess.Alert;
                item.ErrorMessage = be.Message;
                item.StackTrace = be.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception e)
            {
                // A message containing REFERENCE is treated as Alert, anything else as Error; the
                // item is echoed back either way.
                item.StatusProcess = e.Message.Contains("REFERENCE") ? StatusProcess.Alert : StatusProcess.Error;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }



    }
}
