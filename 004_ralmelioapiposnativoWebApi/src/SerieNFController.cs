/*
 * Serves invoice series ("InvoiceSerie") to a sync client through four POST actions. GetTakeAsync
 * takes a batch of queued changes and loads each series. SaveAsync maps the species code to a
 * local ID before saving, SaveStatusAsync marks a queue entry done, and DeleteAsync removes a
 * series. Business calls run through Task.Run with the caller's credentials. Errors in the item
 * actions return HTTP 200 with status, message and stack trace written into the ItemChange; only
 * GetTakeAsync answers with HTTP 500.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using ralmelio.apiposnativo.Models.Security;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.data.infra;
using ralmelio.entities;
using SerieNF = ralmelio.entities.SerieNF;

namespace ralmelio.apiposnativo.WebApi
{
    [RoutePrefix("SerieNF")]
    [Authorize]
    public class SerieNFController : ApiController
    {
        /// <summary>
        /// Queue accessor for SerieNF, used both to read pending changes and to mark them
        /// synchronized.
        /// </summary>
        private readonly CoreSync<SerieNF> _bizCoresSync;
        
        public SerieNFController()
        {
            _bizCoresSync = new CoreSync<SerieNF>();
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigem sync)
        {
            try
            {
                var biz = new ralmelio.biz.SerieNF();
                biz.Credentials = User.GetCredentials();

                // Batch size falls back to 100 when RegistrosPacote is null.
                var list = await Task.Run(() => _bizCoresSync.GetItensToSync(Classe.Get("InvoiceSerie"), sync.RegistrosPacote ?? 100));

                foreach (var item in list)
                {
                    // Each series is fetched sequentially by EntityID and attached to its queue
                    // entry before the list is converted with ToSync.
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));
                }

                return Request.CreateResponse(HttpStatusCode.OK, list.ToSync());
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<SerieNF> item)
        {
            try
            {
                var biz = new ralmelio.biz.SerieNF();
                biz.Credentials = User.GetCredentials();

                // A series cannot be saved without a species; the incoming code is translated to
                // the local species ID looked up under "KindSerie".
                if (!string.IsNullOrWhiteSpace(item.Entity.Especie.Codigo))
                {
                    item.Entity.Especie.ID = Utils.GetIdByCode(item.Entity.Especie.Codigo, "KindSerie", Classe.Get("KindSerie"));
                }
                else
                {
                    // This is a plain Exception, not a BusinessException, so it lands in the
                    // general catch; its message has no "FOREIGN KEY", so the client sees
                    // StatusProcess.Exception.
                    throw new Exception("Não é possivel sincronizar serie nf sem uma especie configurada!");
                }

                var serie = await Task.Run(() => biz.Save(item.Entity));

                item.Entity = serie;

                // Tags the returned item with the series class ID so the client knows which queue
                // it belongs to.
                item.ClassID = Classe.Get("InvoiceSerie");

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException business)
            {
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = business.Message;
                item.StackTrace = business.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Foreign-key violations are reported as Error; every other unexpected failure is
                // reported as Exception.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.Error : StatusProcess.Exception;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<SerieNF> item)
        {
            try
            {
                // Records the entity and change kind as synchronized in the queue.
                await Task.Run(() => _bizCoresSync.SetSincronize(item.EntityID, Classe.Get("InvoiceSerie"), item.ChangeKind));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException business)
            {
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = business.Message;
                item.StackTrace = business.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Unlike SaveAsync and DeleteAsync, no message test is made here: any non-business
                // failure becomes Exception.
                item.StatusProcess = StatusProcess.Exception;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<SerieNF> item)
        {
            try
            {
                var biz = new ralmelio.biz.SerieNF();
                biz.Credentials = User.GetCredentials();

                await Task.Run(() => biz.Delete(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException business)
            {
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = business.Message;
                item.StackTrace = business.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Messages mentioning "REFERENCE" count as Error, others as Exception, while the
                // response stays HTTP 200.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.Error : StatusProcess.Exception;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
