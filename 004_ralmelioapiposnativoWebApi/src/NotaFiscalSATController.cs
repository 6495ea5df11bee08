/*
 * Serves authorized POST endpoints that sync invoice records, with the same pull, save, confirm
 * and delete flow as the other sync controllers. Saving does the most work. It gives a new invoice
 * an ID and resolves every related record sent by code (issuer, series, consumer or recipient, tax
 * operation and each line item's taxes) into local IDs. It then saves by alternate key and echoes
 * the stored invoice back. Save and delete failures come back as 200 OK with status and error
 * details, while failures in the batch pull or status confirmation return HTTP 500 with only the
 * message text.
 */
using System.Linq;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.data.infra;
using ralmelio.entities;
using ralmelio.apiposnativo.Models.Security;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using NotaFiscal = ralmelio.entities.NotaFiscal;
using Classe = ralmelio.data.Classe;

namespace ralmelio.apiposnativo.WebApi
{
    [RoutePrefix("NotaFiscalSat")]
    [Authorize]
    public class NotaFiscalSATController : ApiController
    {
        /// <summary>
        /// Sync tracker created once per controller; GetTakeAsync and SaveStatusAsync read and
        /// update pending "Invoice" entries through it.
        /// </summary>
        private readonly CoreSync<NotaFiscal> _bizCoresSync;

        public NotaFiscalSATController()
        {
            _bizCoresSync = new CoreSync<NotaFiscal>();
        }

        [Route("GetTakeAsync"), HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigem sync)
        {
            try
            {
                var biz = new ralmelio.biz.NotaFiscal { Credentials = User.GetCredentials() };

                // A null RegistrosPacote falls back to 100 entries per batch.
                var list = await Task.Run(() => _bizCoresSync.GetItensToSync(Classe.Get("Invoice"), sync.RegistrosPacote ?? 100));

                foreach (var item in list)
                {
                    // Entities load sequentially, one awaited Get per entry.
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));
                }

                return Request.CreateResponse(HttpStatusCode.OK, list.ToSync());
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [Route("SaveAsync"), HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<NotaFiscal> item)
        {
            try
            {
                // An empty ID is replaced with a fresh Guid before saving, while any ID the client
                // sent is kept; the final ID is taken from the saved entity below.
                item.Entity.ID = item.Entity.ID == Guid.Empty ? Guid.NewGuid() : item.Entity.ID;

                var biz = new ralmelio.biz.NotaFiscal { Credentials = User.GetCredentials() };

                // Issuer and series are resolved by code, with the class ID passed as a third
                // argument, unlike the tax lookup further down.
                var idEmitente = Utils.GetIdByCode(item.Entity.Emitente.Codigo, "BusinessPartner", Classe.Get("BusinessPartner"));
                var idSerie = Utils.GetIdByCode(item.Entity.Serie.Codigo, "InvoiceSerie", Classe.Get("InvoiceSerie"));

                // A consumer code that is not blank selects a consumer sale, resolved under
                // "Contact", and the recipient is then left unresolved; a null, empty or
                // whitespace code resolves the recipient under "BusinessPartner" instead.
                if (!string.IsNullOrWhiteSpace(item.Entity.Consumidor.Codigo))
                {
                    item.Entity.Consumidor.ID = Utils.GetIdByCode(item.Entity.Consumidor.Codigo, "Contact", Classe.Get("Contact"));
                }
                else
                {
                    item.Entity.Destinatario.ID = Utils.GetIdByCode(item.Entity.Destinatario.Codigo, "BusinessPartner", Classe.Get("BusinessPartner"));
                }

                item.Entity.Serie.ID = idSerie;
                item.Entity.Emitente.ID = idEmitente;
                item.Entity.NaturezaOperacao.ID = Utils.GetIdByCode(item.Entity.NaturezaOperacao.Codigo, "TaxOperation", Classe.Get("TaxOperation"));

                // Every tax on every line item is resolved from its code under "Tax"; a null Itens
                // or Impostos collection throws and ends as Error.
                foreach (var itemNf in item.Entity.Itens)
                {
                    foreach (var imposto in itemNf.Impostos)
                    {
                        imposto.Imposto.ID = Utils.GetIdByCode(imposto.Imposto.Codigo, "Tax");
                    }
                }

                // Saving by alternate key can return a record whose ID differs from the one
                // assigned above, so EntityID is refreshed from the result.
                var notaFiscal = await Task.Run(() => biz.SaveByAlternateKey(item.Entity));

                item.Entity = notaFiscal;
                item.EntityID = notaFiscal.ID;
                // The class ID is found by scanning Classe.All for the name "Invoice"; a missing
                // entry makes FirstOrDefault return null and the ID read throws.
                item.ClassID = Classe.All.FirstOrDefault(a => a.Nome == "Invoice").ID;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Send;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A "FOREIGN KEY" message, such as a related record not yet present locally, is
                // marked Send; any other error is marked Error.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.Send : StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync"), HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<NotaFiscal> item)
        {
            try
            {
                // This endpoint has no BusinessException branch, so every failure takes the 500
                // path below with only the message text.
                await Task.Run(() => _bizCoresSync.SetSincronize(item.EntityID, Classe.Get("Invoice"), item.ChangeKind));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                item.StatusProcess = StatusProcess.Error;
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [Route("DeleteAsync"), HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<NotaFiscal> item)
        {
            try
            {
                var biz = new ralmelio.biz.NotaFiscal { Credentials = User.GetCredentials() };

                await Task.Run(() => biz.Delete(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Send;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A "REFERENCE" message gives Send, and any other failure gives Error.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.Send : StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
