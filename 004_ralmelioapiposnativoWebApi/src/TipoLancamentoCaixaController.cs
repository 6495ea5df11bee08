/*
 * Serves sync endpoints for TipoLancamentoCaixa records under the "CashRegisterEntryType" class
 * id, behind authorization. GetTakeAsync hands out a batch of pending changes with their current
 * entities. SaveAsync and DeleteAsync apply client changes, and SaveStatusAsync marks a change as
 * synchronized in the tracker. Write failures return HTTP 200 with StatusProcess, ErrorMessage and
 * StackTrace filled on the echoed item, so callers must check the item.
 */
using ralmelio.biz;
using ralmelio.entities;
using ralmelio.data;
using ralmelio.apiposnativo.Models.Security;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;

namespace ralmelio.apiposnativo.WebApi
{
    [RoutePrefix("TipoLancamentoCaixa")]
    [Authorize]
    public class TipoLancamentoCaixaController : ApiController
    {
        /// <summary>
        /// Tracker used to list pending changes and to record them as synchronized; built once per
        /// controller instance.
        /// </summary>
        private readonly CoreSync<ralmelio.entities.TipoLancamentoCaixa> _bizCoresSync;

        public TipoLancamentoCaixaController()
        {
            _bizCoresSync = new CoreSync<ralmelio.entities.TipoLancamentoCaixa>();
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigem sync)
        {
            try
            {
                // Built per request so Credentials reflect the current authenticated User.
                var biz = new ralmelio.biz.TipoLancamentoCaixa { Credentials = AppExtentions.GetCredentials(User) };

                var list = await Task.Run(() =>
                {
                    // A null RegistrosPacote means batches of 100; a value of 10 limits the batch
                    // to 10 pending changes.
                    return _bizCoresSync.GetItensToSync(Classe.Get("CashRegisterEntryType"), sync.RegistrosPacote ?? 100);
                });

                // Each Get is awaited before the next starts, so load time grows with batch size.
                foreach (var item in list)
                {
                    item.Entity = await Task.Run(() =>
                    {
                        return biz.Get(item.EntityID);
                    });
                }

                return Request.CreateResponse(HttpStatusCode.OK, list.ToSync());
            }
            catch (Exception e)
            {
                // Failures here return HTTP 500 with the message only, unlike the write endpoints.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, e.Message);
            }
        }

        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<ralmelio.entities.TipoLancamentoCaixa> item)
        {
            try
            {
                var biz = new ralmelio.biz.TipoLancamentoCaixa { Credentials = AppExtentions.GetCredentials(User) };

                var result = await Task.Run(() =>
                {
                    return biz.Save(item.Entity);
                });

                // The response carries the entity returned by Save, not the one received.
                item.Entity = result;
                item.ClassID = Classe.Get("CashRegisterEntryType");

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException be)
            {
                // Business-rule failures map to Alert, still with HTTP 200.
                item.StatusProcess = StatusProcess.Alert;
                item.ErrorMessage = be.Message;
                item.StackTrace = be.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception e)
            {
                // In this controller the FOREIGN KEY check applies on save: such messages become
                // Alert, all others Error.
                item.StatusProcess = e.Message.Contains("FOREIGN KEY") ? StatusProcess.Alert : StatusProcess.Error;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }



        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<ralmelio.entities.TipoLancamentoCaixa> item)
        {
            try
            {

                await Task.Run(() =>
                {
                    // Records the change identified by EntityID and ChangeKind as synchronized for
                    // the CashRegisterEntryType class.
                    _bizCoresSync.SetSincronize(item.EntityID, Classe.Get("CashRegisterEntryType"), item.ChangeKind);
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
                // Any non-business failure while updating status is an Error here, with no check
                // of the message.
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<ralmelio.entities.TipoLancamentoCaixa> item)
        {
            try
            {
                var biz = new ralmelio.biz.TipoLancamentoCaixa { Credentials = AppExtentions.GetCredentials(User) };

                await Task.Run(() =>
                {
                    // Deletion uses only EntityID from the item.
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
