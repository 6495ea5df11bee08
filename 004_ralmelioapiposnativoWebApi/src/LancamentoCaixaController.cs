/*
 * Exposes cash-register entries over HTTP for a sync client. GetTakeAsync hands out a batch of
 * pending entries. SaveAsync stores a posted entry after turning its codes into IDs.
 * SaveStatusAsync records one item's sync state, and DeleteAsync removes one entry. Get, save and
 * delete each build a fresh business object with the caller's credentials, while the pending list
 * is read and marked through the CoreSync field. Save, status and delete report failures inside
 * the returned item with HTTP 200 and an error status, so the client reads the outcome from the
 * body.
 */
using ralmelio.apiposnativo.Models.Security;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.data.infra;
using ralmelio.entities;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using LancamentoCaixa = ralmelio.entities.LancamentoCaixa;

namespace ralmelio.apiposnativo.WebApi
{
    [RoutePrefix("LancamentoCaixa")]
    [Authorize]
    public class LancamentoCaixaController : ApiController
    {
        /// <summary>
        /// Created per controller instance; GetTakeAsync and SaveStatusAsync both pass it the same
        /// class key, CashRegisterEntry.
        /// </summary>
        private readonly CoreSync<LancamentoCaixa> _bizCoresSync;

        public LancamentoCaixaController()
        {
            _bizCoresSync = new CoreSync<LancamentoCaixa>();
        }

        [Route("GetTakeAsync")]
		[HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigem sync)
        {
            try
            {
                var biz = new ralmelio.biz.LancamentoCaixa() { Credentials = User.GetCredentials() };
                // The batch size passed is RegistrosPacote, or 100 when the request leaves it
                // null.
                var lstEntities = await Task.Run(() => _bizCoresSync.GetItensToSync(Classe.Get("CashRegisterEntry"), sync.RegistrosPacote ?? 100));
                // Entity is filled from the business layer by EntityID, one awaited call per item
                // in order, so a batch of 100 means 100 sequential loads before the list is
                // converted for the response.
                foreach (var item in lstEntities)
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, lstEntities.ToSync());
            }
            catch (Exception ex)
            {
                // Unlike the other actions, a failure here returns HTTP 500 with just the
                // exception message instead of an item.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

		[Route("SaveAsync")]
		[HttpPost]
		public async Task<HttpResponseMessage> SalveAsync(ItemChange<LancamentoCaixa> item)
        {
            try
            {
                var biz = new ralmelio.biz.LancamentoCaixa() { Credentials = User.GetCredentials() };

                // Client codes are translated to database IDs. The business unit is resolved first
                // because the terminal lookup two lines down is scoped to that business unit's ID.
                item.Entity.Filial.Empresa.ID = Utils.GetIdByCodeIsNull(item.Entity.Filial.Empresa.Codigo, "BusinessUnit", Classe.Get("BusinessUnit"));
                item.Entity.Tipo.ID = Utils.GetIdByCodeIsNull(item.Entity.Tipo.Codigo, "CashRegisterEntryType", Classe.Get("CashRegisterEntryType"));
                Guid? idTerminal = Utils.GetIdByCodeAndBusinessPartner(item.Entity.Terminal.Codigo, "CashRegister", item.Entity.Filial.Empresa.ID);
                item.Entity.OperadorCaixa.Contato.ID = Utils.GetIdByCodeIsNull(item.Entity.OperadorCaixa.Contato.Codigo, "Contact", Classe.Get("Contact")); 
                item.Entity.Terminal.ID = idTerminal.ToGuid();

                // Any reference still holding Guid.Empty after lookup is cleared, so the entry is
                // saved without that link rather than pointing at an empty ID.
                if (item.Entity.Filial.Empresa?.ID == Guid.Empty) item.Entity.Filial.Empresa = null;
                if (item.Entity.Tipo?.ID == Guid.Empty) item.Entity.Tipo = null;
                if (item.Entity.OperadorCaixa?.Contato.ID == Guid.Empty) item.Entity.OperadorCaixa.Contato = null;
                if (item.Entity.Terminal?.ID == Guid.Empty) item.Entity.Terminal = null;

                // Saves by external key, and the result replaces the posted entity so the client
                // gets back what was stored.
                var lc = await Task.Run(() => biz.SaveByExternalKey(item.Entity));

                item.Entity = lc;
                // Stamped with the same class key GetTakeAsync reads from.
                item.ClassID = Classe.Get("CashRegisterEntry");

                return Request.CreateResponse(HttpStatusCode.OK, item);
			}
			catch (BusinessException bex)
			{
				// Business rule failures are returned as SystemError with HTTP 200, carrying
				// message and stack trace in the item.
				item.StatusProcess = StatusProcess.SystemError;
				item.ErrorMessage = bex.Message;
				item.StackTrace = bex.StackTrace;
				return Request.CreateResponse(HttpStatusCode.OK, item);
			}
			catch (Exception ex)
			{
                // Other failures whose message mentions FOREIGN KEY are also SystemError; anything
                // else is InternalError.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") == true ? StatusProcess.SystemError : StatusProcess.InternalError;
				item.ErrorMessage = ex.Message;
				item.StackTrace = ex.StackTrace;
				return Request.CreateResponse(HttpStatusCode.OK, item);
			}
		}

        [Route("SaveStatusAsync")]
        [HttpPost]        
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<LancamentoCaixa> item)
        {
            try
            {
                await Task.Run(() => {
	                // Passes EntityID, the class key and ChangeKind to SetSincronize; no entity is
	                // loaded or saved here.
	                _bizCoresSync.SetSincronize(item.EntityID, Classe.Get("CashRegisterEntry"), item.ChangeKind);
                });
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException bex)
            {
                item.StatusProcess = StatusProcess.SystemError;
                item.ErrorMessage = bex.Message;
                item.StackTrace = bex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Here every non-business exception is InternalError, with no message check.
                item.StatusProcess = StatusProcess.InternalError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

		[Route("DeleteAsync")]
		[HttpPost]        
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<LancamentoCaixa> item)
        {
            try
            {
				var biz = new ralmelio.biz.LancamentoCaixa() { Credentials = User.GetCredentials() };
				await Task.Run(() => {
                    // Deletes by EntityID only; the posted entity body is not used.
                    biz.Delete(item.EntityID);
                });
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException bex)
            {
                item.StatusProcess = StatusProcess.SystemError;
                item.ErrorMessage = bex.Message;
                item.StackTrace = bex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A message containing REFERENCE marks the failure as SystemError, otherwise
                // InternalError.
                item.StatusProcess = ex.Message.Contains("REFERENCE") == true ? StatusProcess.SystemError : StatusProcess.InternalError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

    }
}
