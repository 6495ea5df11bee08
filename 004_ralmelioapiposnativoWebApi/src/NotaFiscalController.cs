/*
 * Exposes invoice synchronization over HTTP POST for authenticated callers. A client pulls pending
 * invoice changes in batches, pushes invoices to save or delete, and then confirms each processed
 * change in the sync queue. Every action builds a business object from the caller's credentials
 * and runs blocking business or queue calls through Task.Run. Save and delete report failures
 * inside the returned change with status 200, and mark business errors so the client shows the
 * message instead of resending. Pull and confirm return 500 with only the exception message.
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
using NotaFiscal = ralmelio.entities.NotaFiscal;

namespace ralmelio.apiposnativo.WebApi
{
    [RoutePrefix("NotaFiscal")]
    [Authorize]
    public class NotaFiscalController : ApiController
    {
        #region propriedades

        /// <summary>
        /// Sync queue for invoices, created once per controller instance. It is used both to list
        /// pending changes and to confirm them.
        /// </summary>
        private readonly CoreSync<NotaFiscal> _bizCoresSync;

        #endregion

        #region construtor

        public NotaFiscalController()
        {
            this._bizCoresSync = new CoreSync<NotaFiscal>();
        }

        #endregion

        #region metodos

        /// <summary>
        /// Pulls up to RegistrosPacote pending invoice changes, or 100 when the caller sends none.
        /// It then fills each change's Entity by loading the invoice by its EntityID, awaiting one
        /// load at a time, so a batch of 100 means 100 sequential loads.
        /// </summary>
        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigem sync)
        {
            try
            {
                var biz = new ralmelio.biz.NotaFiscal() {Credentials = User.GetCredentials() };

                var result = await Task.Run(() => _bizCoresSync.GetItensToSync(Classe.Get("Invoice"), sync.RegistrosPacote ?? 100));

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
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<NotaFiscal> item)
        {
            try
            {
                // Keeps a client-supplied ID and generates a new one only when the ID is
                // Guid.Empty, so a resent invoice keeps the same key.
                item.Entity.ID = item.Entity.ID == Guid.Empty ? Guid.NewGuid() : item.Entity.ID;
                var biz = new ralmelio.biz.NotaFiscal() { Credentials = User.GetCredentials() };

                #region relacionamento

                // Codes sent by the client are turned into server IDs here, before the save, so
                // each related record is linked by its ID rather than its code.
                var idPessoa = Utils.GetIdByCode(item.Entity.Emitente.Codigo, "BusinessPartner",
                    Classe.Get("BusinessPartner"));

                var idSerie = Utils.GetIdByCode(item.Entity.Serie.Codigo, "InvoiceSerie", Classe.Get("InvoiceSerie"));
                //se veio código do consumidor, busca a entidade
                if (!string.IsNullOrWhiteSpace(item.Entity.Consumidor.Codigo))
                {
                    item.Entity.Consumidor.ID = Utils.GetIdByCode(item.Entity.Consumidor.Codigo, "Contact",
                        Classe.Get("Contact"));
                }
                else
                {
                    // Only one recipient is resolved. With a non-blank consumer code, the Contact
                    // is looked up and Destinatario keeps whatever ID it arrived with. With a
                    // null, empty or whitespace consumer code, Destinatario is looked up as a
                    // BusinessPartner instead.
                    item.Entity.Destinatario.ID = Utils.GetIdByCode(item.Entity.Destinatario.Codigo, "BusinessPartner",
                        Classe.Get("BusinessPartner")); ;
                }
                item.Entity.Serie.ID = idSerie;

                item.Entity.Emitente.ID = idPessoa;

                item.Entity.NaturezaOperacao.ID = Utils.GetIdByCode(item.Entity.NaturezaOperacao.Codigo, "TaxOperation",
                    Classe.Get("TaxOperation"));

                foreach (var itemNotaFiscal in item.Entity.Itens)
                {
                    foreach (var impostoItemNotaFiscal in itemNotaFiscal.Impostos)
                    {
                        // The tax lookup uses the two-argument GetIdByCode, unlike the other
                        // lookups, which also pass a class.
                        impostoItemNotaFiscal.Imposto.ID = Utils.GetIdByCode(impostoItemNotaFiscal.Imposto.Codigo, "Tax");
                    }
                }

                #endregion

                // Saves by alternate key rather than by ID. The returned invoice then replaces the
                // sent one, and its ID becomes EntityID, so the client receives the server's
                // values.
                var r = await Task.Run(() => biz.SaveByAlternateKey(item.Entity));

                item.Entity = r;
                item.EntityID = r.ID;
                item.ClassID = Classe.All.FirstOrDefault(a => a.Nome == "Invoice").ID;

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

                // A message mentioning a FOREIGN KEY conflict is classed as a business error, and
                // anything else as technical. Either way the reply is 200, with the status,
                // message and stack trace carried inside the change.
                item.StatusProcess = e.Message.Contains("FOREIGN KEY") ? StatusProcess.ErroDeNegocio : StatusProcess.ErroTecnico;
                item.ErrorMessage = e.Message;
                item.StackTrace = e.StackTrace;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<NotaFiscal> item)
        {
            try
            {
                // Confirms the change in the sync queue for this EntityID and ChangeKind under the
                // Invoice class, after the client has processed it.
                await Task.Run(() => _bizCoresSync.SetSincronize(item.EntityID, Classe.Get("Invoice"), item.ChangeKind));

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
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<NotaFiscal> item)
        {
            try
            {
                var biz = new ralmelio.biz.NotaFiscal() { Credentials = User.GetCredentials() };
                // Deletes by EntityID alone; the Entity payload is not read.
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

                // A message containing REFERENCE counts as a business error, so a delete blocked
                // by related records is reported for display rather than flagged for resending.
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
