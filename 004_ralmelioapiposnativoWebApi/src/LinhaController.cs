/*
 * Serves product lines through the same sync actions as the cash-register controller. GetTakeAsync
 * returns a batch of pending lines filled from the business layer. SaveAsync stores a posted line
 * as sent, SaveStatusAsync records an item's sync state, and DeleteAsync removes a line by ID. All
 * four key the class as LineOfProduct. Save, status and delete failures come back with HTTP 200
 * inside the item, while a failed fetch returns HTTP 500 with the message.
 */
using ralmelio.apiposnativo.Models.Security;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.entities;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using Linha = ralmelio.entities.Linha;

namespace ralmelio.apiposnativo.WebApi
{
    [RoutePrefix("Linha")]
    [Authorize]
    public class LinhaController : ApiController
    {
        /// <summary>
        /// Sync helper shared by GetTakeAsync and SaveStatusAsync within one controller instance.
        /// </summary>
        private readonly CoreSync<Linha> _bizCoresSync;

        public LinhaController()
        {
            _bizCoresSync = new CoreSync<Linha>();
        }

        [Route("GetTakeAsync")]
		[HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigem sync)
        {
            try
            {
                var biz = new ralmelio.biz.Linha() { Credentials = User.GetCredentials() };
                // Batch size is RegistrosPacote, or 100 when null. Each pending item's entity is
                // then loaded by EntityID, with one sequential awaited call per item.
                var lstEntities = await Task.Run(() => _bizCoresSync.GetItensToSync(Classe.Get("LineOfProduct"), sync.RegistrosPacote ?? 100));
                foreach (var item in lstEntities)
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, lstEntities.ToSync());
            }
            catch (Exception ex)
            {
                // A fetch failure returns HTTP 500 and only the message.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

		[Route("SaveAsync")]
		[HttpPost]
		public async Task<HttpResponseMessage> SaveAsync(ItemChange<Linha> item)
    	{
            try
            {
                var biz = new ralmelio.biz.Linha() { Credentials = User.GetCredentials() };
				// Saved with plain Save and no code-to-ID translation, unlike cash-register
				// entries; the returned entity replaces the posted one.
				var ret = await Task.Run(() => biz.Save(item.Entity));
                item.Entity = ret;
                // ClassID matches the key GetTakeAsync uses.
                item.ClassID = Classe.Get("LineOfProduct");
                return Request.CreateResponse(HttpStatusCode.OK, item);
			}
			catch (BusinessException bex)
			{
				// Business rule failures come back as SystemError with HTTP 200 and their details
				// in the item.
				item.StatusProcess = StatusProcess.SystemError;
				item.ErrorMessage = bex.Message;
				item.StackTrace = bex.StackTrace;
				return Request.CreateResponse(HttpStatusCode.OK, item);
			}
			catch (Exception ex)
			{
                // In this save every other exception is InternalError; the FOREIGN KEY check
                // appears in SaveStatusAsync instead.
                item.StatusProcess = StatusProcess.InternalError;
				item.ErrorMessage = ex.Message;
				item.StackTrace = ex.StackTrace;
				return Request.CreateResponse(HttpStatusCode.OK, item);
			}
        }

        [Route("SaveStatusAsync")]
        [HttpPost]        
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<Linha> item)
        {
            try
            {
                await Task.Run(() => {
	                // Passes EntityID, the class key and ChangeKind to SetSincronize; no entity is
	                // read or written.
	                _bizCoresSync.SetSincronize(item.EntityID, Classe.Get("LineOfProduct"), item.ChangeKind);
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
                // A message containing FOREIGN KEY makes this SystemError, anything else
                // InternalError.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") == true ? StatusProcess.SystemError : StatusProcess.InternalError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

		[Route("DeleteAsync")]
		[HttpPost]        
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<Linha> item)
        {
            try
            {
				var biz = new ralmelio.biz.Linha() { Credentials = User.GetCredentials() };
				await Task.Run(() => {
                    // Only EntityID is used; the posted entity is ignored.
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
                // REFERENCE in the message gives SystemError, otherwise InternalError.
                item.StatusProcess = ex.Message.Contains("REFERENCE") == true ? StatusProcess.SystemError : StatusProcess.InternalError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

	}
}
