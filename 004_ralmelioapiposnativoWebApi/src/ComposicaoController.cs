/*
 * Exposes authorized POST endpoints through which a sync client pulls pending composition changes,
 * pushes saves and deletes, and confirms processed changes. GetTakeAsync takes a batch from the
 * shared CoreSync and attaches the current entity for each item. SaveStatusAsync reports an item
 * back to that same CoreSync as synchronized. SaveAsync cuts text fields to fixed lengths before
 * saving. Apart from GetTakeAsync, every failure is written into the returned item's
 * StatusProcess, ErrorMessage and StackTrace, with HTTP 200.
 */
using System;
using System.Linq;
using System.Net;
using System.Web.Http;
using ralmelio.apiposnativo.Models.Security;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.entities;
using System.Net.Http;
using System.Threading.Tasks;
using Composicao = ralmelio.entities.Composicao;

namespace ralmelio.apiposnativo.WebApi
{
    [RoutePrefix("Composicao")]
    [Authorize]
    public class ComposicaoController : ApiController
    {
        /// <summary>
        /// Shared by GetTakeAsync and SaveStatusAsync within one controller instance; the other
        /// endpoints create their own business object per request.
        /// </summary>
        private readonly CoreSync<Composicao> _bizCoresSync;
        
        public ComposicaoController() { _bizCoresSync = new CoreSync<Composicao>(); }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigem sync)
        {
            try
            {
                var biz = new ralmelio.biz.Composicao {Credentials = User.GetCredentials()};
                // A null RegistrosPacote means a batch size of 100 is requested.
                var syncList = await Task.Run(() => _bizCoresSync.GetItensToSync(Classe.Get("CompositionOfProduct"), sync.RegistrosPacote ?? 100));
                foreach (var item in syncList)
                {
                    var entity = item;
                    // Each entity is fetched in turn with the caller's credentials and assigned
                    // back onto its sync item before the list is converted by ToSync.
                    entity.Entity = await Task.Run(() => biz.Get(item.EntityID));
                }
                // Here any exception yields HTTP 500 with just the message, not a status-bearing
                // item.
                return Request.CreateResponse(HttpStatusCode.OK, syncList.ToSync());
            }
            catch (Exception e) { return Request.CreateResponse(HttpStatusCode.InternalServerError, e.Message); }
        }

        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<Composicao> item)
        {
            try
            {
                // Descriptions longer than 255 characters are cut to their first 255, e.g. a
                // 300-character text keeps characters 0 to 254; a null Descricao throws here and
                // falls to the general catch.
                item.Entity.Descricao = item.Entity.Descricao.Length > 255 ? item.Entity.Descricao.Substring(0, 255) : item.Entity.Descricao;
                // Nome is capped the same way at 128 characters, so a 130-character name loses its
                // last 2.
                item.Entity.Nome = item.Entity.Nome.Length > 128 ? item.Entity.Nome.Substring(0, 128) : item.Entity.Nome;
                var biz = new ralmelio.biz.Composicao {Credentials = User.GetCredentials()};
                // The truncated entity is what gets saved, and the saved result replaces it in the
                // response.
                item.Entity = await Task.Run(() => biz.Save(item.Entity));
                // Set only when the save succeeds; the catch blocks leave the client's ClassID in
                // place.
                item.ClassID = Classe.Get("CompositionOfProduct");
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException e)
            {
                item.StatusProcess = StatusProcess.Recusado;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception e)
            {
                // A "FOREIGN KEY" message marks the item Recusado; all other errors, including a
                // failed truncation above, are classified by this same text check.
                item.StatusProcess = e.Message.Contains("FOREIGN KEY") ? StatusProcess.Recusado : StatusProcess.Erro;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<Composicao> item)
        {
            try
            {
                // On success the item is returned exactly as received, with no status fields
                // changed.
                await Task.Run(() => _bizCoresSync.SetSincronize(item.EntityID, Classe.Get("CompositionOfProduct"), item.ChangeKind));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException e)
            {
                item.StatusProcess = StatusProcess.Recusado;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception e)
            {
                // Every non-business failure is Erro here, with no check of the message text.
                item.StatusProcess = StatusProcess.Erro;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<Composicao> item)
        {
            try
            {
                var biz = new ralmelio.biz.Composicao {Credentials = User.GetCredentials()};
                await Task.Run(() => biz.Delete(item.EntityID));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException e)
            {
                item.StatusProcess = StatusProcess.Recusado;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception e)
            {
                // A message containing "REFERENCE" marks the delete as Recusado; anything else is
                // Erro.
                item.StatusProcess = e.Message.Contains("REFERENCE") ? StatusProcess.Recusado : StatusProcess.Erro;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
