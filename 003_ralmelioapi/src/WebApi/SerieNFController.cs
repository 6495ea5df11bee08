/*
 * Synchronization endpoints for invoice series of the "InvoiceSerie" class, with the same
 * GetTakeAsync, SaveAsync, SaveStatusAsync and DeleteAsync cycle as the other sync controllers.
 * Before saving, SaveAsync resolves the series' Especie ID from its code through Utils.GetIdByCode
 * with "KindSerie", and it rejects a series without a code. GetTakeAsync uses the shared CoreSync
 * helper to list pending items and then loads each series, and SaveStatusAsync passes the client's
 * outcome back to that helper. Save, status and delete errors return HTTP 200 with the status in
 * the item; only GetTakeAsync answers 500.
 */
using ralmelio.biz;
using ralmelio.data;
using ralmelio.data.infra;
using ralmelio.entities;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;

namespace ralmelio.api.WebApi
{
    [RoutePrefix("SerieNF")]
    [Authorize]
    public class SerieNFController : ApiController
    {
        /// <summary>
        /// Created once per controller instance and shared by GetTakeAsync and SaveStatusAsync.
        /// </summary>
        private readonly biz.CoreSync<entities.SerieNF> _bizCoresSync;

        public SerieNFController()
        {
            this._bizCoresSync = new biz.CoreSync<entities.SerieNF>();
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(entities.ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                var biz = new biz.SerieNF { Credentials = User.GetCredentials() };

                // Runs the blocking lookup of pending "InvoiceSerie" items on a thread-pool
                // thread.
                var itens = await Task.Run(() => this._bizCoresSync.GetItensToSync(sync, ralmelio.data.Classe.Get("InvoiceSerie")));

                // Each series is fetched one after another by its EntityID; one failing Get fails
                // the whole batch with 500.
                foreach (var item in itens)
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, itens.ToSync());
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [Models.Security.LogRequestAndResponseHandler]
        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(entities.ItemChange<entities.SerieNF> item)
        {
            try
            {
                // Next, a null, empty or whitespace Especie.Codigo throws a plain Exception. Its
                // fixed message has no "FOREIGN KEY", so the general catch marks the item Error,
                // not Warning. A null Especie throws NullReferenceException, which likewise ends
                // as Error.
                var biz = new biz.SerieNF { Credentials = User.GetCredentials() };

                //Pesquisa o ID da especie para cadastro 
                if (!string.IsNullOrWhiteSpace(item.Entity.Especie.Codigo))
                    item.Entity.Especie.ID = data.infra.Utils.GetIdByCode(item.Entity.Especie.Codigo, "KindSerie");
                else
                    throw new Exception("Não é possivel sincronizar serie nf sem uma especie configurada!");


                // Save runs only after Especie.ID holds the value resolved from the code, so any
                // Especie ID the client sent is discarded.
                item.Entity = await Task.Run(() => biz.Save(item.Entity));
                // ClassID is set only on a successful save.
                item.ClassID = data.Classe.Get("InvoiceSerie");

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException bizEx)
            {
                // não precisa realizar log no server central pois este tipo de erro eh esperado, pois já validado em outros pontos.
                item.StatusProcess = entities.StatusProcess.Warning;
                // Business failures come back as Warning with HTTP 200, message and stack trace
                // included.
                item.ErrorMessage = bizEx.Message;
                item.StackTrace = bizEx.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // if error eh de relacionamento, reenviar para o servidor depois de um tempo.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? entities.StatusProcess.Warning : entities.StatusProcess.Error;
                // For other failures, "FOREIGN KEY" in the message gives Warning and anything else
                // gives Error. This includes a failed GetIdByCode lookup, which lands here too.
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(entities.ItemChange<entities.SerieNF> item)
        {
            try
            {
                // SetSincronize receives the item as posted, including the client's StatusProcess
                // and error text.
                await Task.Run(() => this._bizCoresSync.SetSincronize(item));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException bizEx)
            {
                // não precisa realizar log no server central pois este tipo de erro eh esperado, pois já validado em outros pontos.
                item.StatusProcess = entities.StatusProcess.Warning;
                item.ErrorMessage = bizEx.Message;
                item.StackTrace = bizEx.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Non-business failures are marked Error without inspecting the message, and the
                // item still returns with HTTP 200.
                item.StatusProcess = entities.StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(entities.ItemChange<entities.SerieNF> item)
        {
            try
            {
                var biz = new biz.SerieNF { Credentials = User.GetCredentials() };

                // The delete uses only EntityID and ignores the Entity payload.
                await Task.Run(() => biz.Delete(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException bizEx)
            {
                // não precisa realizar log no server central pois este tipo de erro eh esperado, pois já validado em outros pontos.
                item.StatusProcess = entities.StatusProcess.Warning;
                item.ErrorMessage = bizEx.Message;
                item.StackTrace = bizEx.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // if error eh de relacionamento, reenviar para o servidor depois de um tempo.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? entities.StatusProcess.Warning : entities.StatusProcess.Error;
                // Delete checks for "REFERENCE" instead of "FOREIGN KEY": a match gives Warning,
                // anything else Error.
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
