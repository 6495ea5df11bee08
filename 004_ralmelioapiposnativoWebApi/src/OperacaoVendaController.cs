/*
 * Exposes sale preset synchronization over HTTP POST for authenticated callers. The flow has four
 * steps: a batched pull of pending changes with each preset loaded by ID, save, delete, and
 * confirmation of processed changes. Calls to the business object and the sync queue run through
 * Task.Run with the caller's credentials. Save and delete return 200 with the outcome recorded in
 * the change. They class business exceptions, and messages naming FOREIGN KEY or REFERENCE, as
 * business errors. Pull and confirm return 500 with the message on failure.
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
using System.Web;
using System.Web.Http;
using Newtonsoft.Json;
using data = ralmelio.data;
using Classe = ralmelio.data.Classe;
using OperacaoVenda = ralmelio.entities.OperacaoVenda;

namespace ralmelio.apiposnativo.WebApi
{
    [RoutePrefix("OperacaoVenda")]
    [Authorize]
    public class OperacaoVendaController : ApiController
    {
        #region propriedades

        /// <summary>
        /// Sync queue for sale presets; all of its calls here use the SalePreset class.
        /// </summary>
        private readonly CoreSync<OperacaoVenda> _bizCoresSync;

        #endregion

        #region construtor

        public OperacaoVendaController()
        {
            this._bizCoresSync = new CoreSync<OperacaoVenda>();
        }

        #endregion

        #region metodos

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigem sync)
        {
            try
            {
                var biz = new ralmelio.biz.OperacaoVenda() { Credentials = User.GetCredentials() };

                // Batch size defaults to 100 when RegistrosPacote is null. Each pending change
                // then has its preset loaded by EntityID in turn.
                var result = await Task.Run(() => _bizCoresSync.GetItensToSync(Classe.Get("SalePreset"), sync.RegistrosPacote ?? 100));

                foreach (var item in result)
                {
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));
                }

                return Request.CreateResponse(HttpStatusCode.OK, result.ToSync());
            }
            catch (Exception e)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, e.Message);
            }
        }

        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<OperacaoVenda> item)
        {
            try
            {
                // The price table is the only relation resolved from a code before saving.
                item.Entity.TabelaPreco.ID = Utils.GetIdByCode(item.Entity.TabelaPreco.Codigo, "PriceTable",
                    Classe.Get("PriceTable"));

                var biz = new ralmelio.biz.OperacaoVenda() { Credentials = User.GetCredentials() };

                // Saves by ID, not by alternate key. Entity is replaced by the saved preset, while
                // EntityID is left as the client sent it.
                var r = await Task.Run(() => biz.Save(item.Entity));

                item.Entity = r;
                // ClassID is taken from the class list by the name SalePreset, the same name used
                // for the sync queue.
                item.ClassID = Classe.All.FirstOrDefault(a => a.Nome == "SalePreset").ID;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception e)
            {
                if (e is BusinessException)
                {
                    item.StatusProcess = StatusProcess.ErroDeNegocio;
                    item.ErrorMessage = e.Message;
                    item.StackTrace = e.StackTrace;
                    //retorno OK, pois eh erro de negócio e nao deve reenviar, apenas deve mostrar a mensagem.
                    return Request.CreateResponse(HttpStatusCode.OK, item);
                }

                // No failure gives a non-200 reply here. The status field tells the client whether
                // the error is technical or a business error to show, and FOREIGN KEY messages
                // count as business errors.
                item.StatusProcess = e.Message.Contains("FOREIGN KEY") ? StatusProcess.ErroDeNegocio : StatusProcess.ErroTecnico;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<OperacaoVenda> item)
        {
            try
            {
                // Confirms the change twice: first by EntityID, class and ChangeKind, then through
                // the overload that takes the whole change.
                await Task.Run(() => _bizCoresSync.SetSincronize(item.EntityID, Classe.Get("SalePreset"), item.ChangeKind));
                await Task.Run(() => _bizCoresSync.SetSincronize(item));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception e)
            {
                item.StatusProcess = StatusProcess.ErroTecnico;
                return Request.CreateResponse(HttpStatusCode.InternalServerError, e.Message);
            }

        }

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<ralmelio.entities.Colecao> item)
        {
            try
            {
                var biz = new ralmelio.biz.OperacaoVenda() { Credentials = User.GetCredentials() };
                // Only EntityID is used, so the payload type of the incoming change does not
                // affect which preset is deleted.
                await Task.Run(() => biz.Delete(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception e)
            {
                if (e is BusinessException)
                {
                    item.StatusProcess = StatusProcess.ErroDeNegocio;
                    item.ErrorMessage = e.Message;
                    item.StackTrace = e.StackTrace;
                    //retorno OK, pois eh erro de negócio e nao deve reenviar, apenas deve mostrar a mensagem.
                    return Request.CreateResponse(HttpStatusCode.OK, item);
                }

                // REFERENCE in the message marks a delete blocked by related data as a business
                // error, returned with status 200 like every other failure here.
                item.StatusProcess = e.Message.Contains("REFERENCE") ? StatusProcess.ErroDeNegocio : StatusProcess.ErroTecnico;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        #endregion

        #region Métodos públicos e internos

        #endregion
    }

}
