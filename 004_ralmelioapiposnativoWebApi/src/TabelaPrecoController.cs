/*
 * Exposes price-table records to an authorized sync client over HTTP, with plain Add and Delete
 * calls and a set of sync endpoints. GetTakeAsync reads a batch of pending changes from the
 * CoreSync helper for the "PriceTable" class and fills in each entity. SaveAsync and DeleteAsync
 * apply changes sent by the client, and SaveStatusAsync records that a change was synchronized.
 * Those three return HTTP 200 even on failure, so the caller reads StatusProcess in the echoed
 * ItemChange rather than the status code. Each action builds its own biz.TabelaPreco with the
 * caller's credentials, while the change helper is held per controller instance.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using ralmelio.entities;

namespace ralmelio.apiposnativo.WebApi
{
    [RoutePrefix("TabelaPreco")]
    [Authorize]
    public class TabelaPrecoController : ApiController
    {
        /// <summary>
        /// Change-tracking helper built in the constructor and used only by GetTakeAsync and
        /// SaveStatusAsync; unlike the per-action biz objects, it is never given credentials.
        /// </summary>
        private readonly biz.CoreSync<TabelaPreco> _bizCoresSync;


        public TabelaPrecoController()
        {
            _bizCoresSync = new biz.CoreSync<TabelaPreco>();
        }

        [HttpPost]
        public HttpResponseMessage Add(TabelaPreco item)
        {
            try
            {
                // A fresh business object per request, with Credentials taken from the
                // authenticated User before Save runs, so the save is made with the caller's
                // credentials.
                var biz = new biz.TabelaPreco();
                biz.Credentials = Models.Security.AppExtentions.GetCredentials(User);
                var insertItem = biz.Save(item);
                return Request.CreateResponse(HttpStatusCode.OK, insertItem);
            }
            catch (Exception er)
            {
                // Any failure becomes a 500 whose body is only the exception message.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, er.Message);
            }
        }


        /// <summary>
        /// Answers both POST and DELETE, and on success echoes the id back instead of an entity.
        /// </summary>
        [AcceptVerbs("POST", "DELETE")]
        public HttpResponseMessage Delete(Guid id)
        {
            try
            {
                var biz = new biz.TabelaPreco();
                biz.Credentials = Models.Security.AppExtentions.GetCredentials(User);
                biz.Delete(id);
                return Request.CreateResponse(HttpStatusCode.OK, id);
            }
            catch (Exception er)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, er.Message);
            }
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigem sync)
        {
            try
            {
                var biz = new biz.TabelaPreco();
                biz.Credentials = Models.Security.AppExtentions.GetCredentials(User);
                // The batch size falls back to 100 when RegistrosPacote is null; a client sending
                // 20 passes 20 instead.
                var itens = await Task.Run(() => _bizCoresSync.GetItensToSync(data.Classe.Get("PriceTable"), sync.RegistrosPacote ?? 100));
                // Each change gets the current entity from its own biz.Get call, awaited one after
                // another, so a batch of 100 changes means 100 sequential lookups.
                foreach (var item in itens)
                {
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));
                }

                return Request.CreateResponse(HttpStatusCode.OK, itens.ToSync());
            }
            catch (Exception er)
            {
                // Errors here come back as HTTP 300 with the message, not 500 as in Add and
                // Delete.
                return Request.CreateResponse(HttpStatusCode.MultipleChoices, er.Message);
            }
        }

        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<TabelaPreco> item)
        {
            try
            {
                var biz = new biz.TabelaPreco();
                biz.Credentials = Models.Security.AppExtentions.GetCredentials(User);
                // Save's result replaces the entity the client sent, so the response carries what
                // Save returned, stamped with the PriceTable ClassID.
                var insertItem = await Task.Run(() => biz.Save(item.Entity));
                item.Entity = insertItem;
                item.ClassID = data.Classe.Get("PriceTable");
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException exBusiness)
            {
                // The business-rule clause must precede the general catch to be reached; such
                // failures are flagged MessageToUser and, like every failure below, returned with
                // HTTP 200.
                item.StatusProcess = StatusProcess.MessageToUser;
                item.ErrorMessage = exBusiness.Message;
                item.StackTrace = exBusiness.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception er)
            {
                // A message containing "FOREIGN KEY" is treated as something the user can act on;
                // any other exception is marked as an internal server error.
                item.StatusProcess = er.Message.Contains("FOREIGN KEY") ? StatusProcess.MessageToUser : StatusProcess.ErroInternalServer;
                item.ErrorMessage = er.Message;
                item.StackTrace = er.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }

        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<TabelaPreco> item)
        {
            try
            {
                // Marks the item's ChangeKind as synchronized for this EntityID under PriceTable;
                // no biz object or credentials take part.
                await Task.Run(() => _bizCoresSync.SetSincronize(item.EntityID, data.Classe.Get("PriceTable"), item.ChangeKind));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException exBusiness)
            {
                item.StatusProcess = StatusProcess.MessageToUser;
                item.ErrorMessage = exBusiness.Message;
                item.StackTrace = exBusiness.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception er)
            {
                // Unlike SaveAsync, no message text is inspected here, so every non-business
                // failure is an internal error.
                item.StatusProcess = StatusProcess.ErroInternalServer;
                item.ErrorMessage = er.Message;
                item.StackTrace = er.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }

        }


        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<TabelaPreco> item)
        {
            try
            {
                var biz = new biz.TabelaPreco();
                biz.Credentials = Models.Security.AppExtentions.GetCredentials(User);
                // Only EntityID is used; the Entity sent with the change plays no part in the
                // delete.
                await Task.Run(() => biz.Delete(item.EntityID));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException exBusiness)
            {
                item.StatusProcess = StatusProcess.MessageToUser;
                item.ErrorMessage = exBusiness.Message;
                item.StackTrace = exBusiness.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception er)
            {
                // The marker here is "REFERENCE" rather than "FOREIGN KEY", so a delete blocked by
                // a referencing row reaches the user while other errors stay internal.
                item.StatusProcess = er.Message.Contains("REFERENCE") ? StatusProcess.MessageToUser : StatusProcess.ErroInternalServer;
                item.ErrorMessage = er.Message;
                item.StackTrace = er.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
