/*
 * Exposes cash register entries to a sync client over four authorized POST actions that follow the
 * same pattern as the stock controller. GetTakeAsync reads pending changes for the
 * "CashRegisterEntry" class from a CoreSync helper and loads each entity. SaveAsync resolves the
 * business unit, entry type, terminal and operator contact from their codes, then sets to null any
 * of those references whose ID is still a zero Guid. SaveStatusAsync records the sync outcome, and
 * DeleteAsync removes an entry. Except in GetTakeAsync, failures return HTTP 200 with the outcome
 * in the item's StatusProcess, ErrorMessage and StackTrace.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using ralmelio.api.Models.Security;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.data.infra;
using ralmelio.entities;
using LancamentoCaixa = ralmelio.entities.LancamentoCaixa;

namespace ralmelio.api.WebApi
{
    /// <summary>
    /// Every action needs an authenticated user, and the save, load and delete actions pass that
    /// user's credentials to the business object.
    /// </summary>
    [RoutePrefix("LancamentoCaixa")]
    [Authorize]
    public class LancamentoCaixaController : ApiController
    {
        /// <summary>
        /// Sync helper typed to cash register entries; GetTakeAsync reads the pending queue from it
        /// and SaveStatusAsync writes results back through it.
        /// </summary>
        private readonly CoreSync<LancamentoCaixa> _bizCoresSync;

        public LancamentoCaixaController()
        {
            _bizCoresSync = new CoreSync<LancamentoCaixa>();
        }
        
        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                var biz = new ralmelio.biz.LancamentoCaixa { Credentials = User.GetCredentials() };
                // Change records are fetched first, then each Entity is filled by EntityID, one
                // awaited call at a time.
                var list = await Task.Run(() => _bizCoresSync.GetItensToSync(sync, Classe.Get("CashRegisterEntry")));

                foreach (var item in list)
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, list.ToSync());
            }
            catch (Exception ex)
            {
                // Returns HTTP 500 with only the message, because no item exists yet to carry a
                // status.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [LogRequestAndResponseHandler]
        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SalveAsync(ItemChange<LancamentoCaixa> item)
        {
            try
            {
                var biz = new ralmelio.biz.LancamentoCaixa { Credentials = User.GetCredentials() };

                //incliu os id da ligaçao na tabela
                item.Entity.Filial.Empresa.ID = item.Entity.Filial.Empresa.Codigo.GetIdByCodeQuiet("BusinessUnit");
                // The entry type and, below, the operator contact use the Quiet form of the
                // lookup, while the terminal uses a lookup scoped to a business unit.
                item.Entity.Tipo.ID = item.Entity.Tipo.Codigo.GetIdByCodeQuiet("CashRegisterEntryType");
                // The terminal is resolved within the business unit whose ID was set two lines
                // above, so that assignment must come first.
                var terminalId = item.Entity.Terminal.Codigo.GetIdByCodeAndBusinessUnit("CashRegister", item.Entity.Filial.Empresa.ID);
                item.Entity.OperadorCaixa.Contato.ID = item.Entity.OperadorCaixa.Contato.Codigo.GetIdByCodeQuiet("Contact");
                // The terminal ID is replaced only when the lookup produced a value; otherwise the
                // ID sent by the client is kept and checked again below.
                if (terminalId.ToHasValue())
                    item.Entity.Terminal.ID = terminalId;

                //altera o id para null caso do dispositivo
                if (item.Entity.Filial.Empresa?.ID == Guid.Empty)
                    item.Entity.Filial.Empresa = null;
                // These checks run after all the lookups, so any reference still holding a zero
                // Guid is dropped to null and saved without that link. This covers IDs sent that
                // way and IDs a lookup set that way.
                if (item.Entity.Tipo?.ID == Guid.Empty)
                    item.Entity.Tipo = null;
                // Only the contact is cleared; the OperadorCaixa object itself stays on the
                // entity.
                if (item.Entity.OperadorCaixa?.Contato.ID == Guid.Empty)
                    item.Entity.OperadorCaixa.Contato = null;
                if (item.Entity.Terminal?.ID == Guid.Empty)
                    item.Entity.Terminal = null;

                // The saved entity replaces the one that was sent, and ClassID is set so the item
                // is tagged as "CashRegisterEntry".
                var entity = await Task.Run(() => biz.Save(item.Entity));
                item.Entity = entity;
                item.ClassID = Classe.Get("CashRegisterEntry");

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                // Business failures are returned as HTTP 200 with status Erro, so callers must
                // check the item rather than the HTTP status.
                item.StatusProcess = StatusProcess.Erro;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A "FOREIGN KEY" message counts as Erro; any other exception counts as Falha.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.Erro : StatusProcess.Falha;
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
                // Same classification as the save action, but every non-business exception here
                // becomes Falha with no message check.
                await Task.Run(() => _bizCoresSync.SetSincronize(item));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Erro;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                item.StatusProcess = StatusProcess.Falha;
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
                var biz = new ralmelio.biz.LancamentoCaixa { Credentials = User.GetCredentials() };

                // Deletes by EntityID alone and returns the item unchanged on success.
                await Task.Run(() => biz.Delete(item.EntityID));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Erro;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // "REFERENCE" in the message selects Erro here, in place of the "FOREIGN KEY"
                // check used when saving.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.Erro : StatusProcess.Falha;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
