/*
 * Lets an authorized integration client pull pending NotaFiscal records under the "Invoice" class,
 * push new or changed ones, record their sync status and delete them by id. On save the client
 * sends related records by code, and the controller swaps each code for a database id through
 * Utils before the biz layer saves by alternate key. GetTakeAsync and SaveStatusAsync share one
 * CoreSync instance. Save and delete errors come back as HTTP 200 with the item carrying the
 * status. Read and status errors return 500 with the message.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.data.infra;
using ralmelio.entities;
using NotaFiscal = ralmelio.entities.NotaFiscal;
using Classe = ralmelio.data.Classe;

namespace ralmelio.api.WebApi
{
    [RoutePrefix("NotaFiscalSat")]
    [Authorize]
    public class NotaFiscalSATController : ApiController
    {
        private readonly CoreSync<NotaFiscal> _bizCoresSync;

        public NotaFiscalSATController()
        {
            _bizCoresSync = new CoreSync<NotaFiscal>();
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                var biz = new ralmelio.biz.NotaFiscal { Credentials = User.GetCredentials() };
                // The batch size comes from sync.RegistrosPacote and falls back to 100 when that
                // is null. This overload takes the class and a count instead of the whole sync
                // object.
                var itens =
                    await
                        Task.Run(
                            () =>
                                _bizCoresSync.GetItensToSync(Classe.Get("Invoice"), sync.RegistrosPacote ?? 100));
                foreach (var item in itens)
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));
                return Request.CreateResponse(HttpStatusCode.OK, itens.ToSync());
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<NotaFiscal> item)
        {
            try
            {
                // A missing id (Guid.Empty) gets a fresh Guid so the entity has a key before
                // saving. An id supplied by the client is kept.
                item.Entity.ID = item.Entity.ID == Guid.Empty ? Guid.NewGuid() : item.Entity.ID;
                var biz = new ralmelio.biz.NotaFiscal { Credentials = User.GetCredentials() };

                // Codes are resolved to ids under the named class, for example the emitter's code
                // under "BusinessPartner" and the series code under "InvoiceSerie".
                var idFilial = Utils.GetIdByCode(item.Entity.Emitente.Codigo, "BusinessPartner");
                var idserie = Utils.GetIdByCode(item.Entity.Serie.Codigo, "InvoiceSerie");
                // A Consumidor code that is not blank takes precedence: its id is looked up under
                // "Contact" and Destinatario is left untouched. A null, empty or whitespace-only
                // code resolves Destinatario as a "BusinessPartner" instead.
                if (!string.IsNullOrWhiteSpace(item.Entity.Consumidor.Codigo))
                    item.Entity.Consumidor.ID = Utils.GetIdByCode(item.Entity.Consumidor.Codigo, "Contact");
                else
                    item.Entity.Destinatario.ID = Utils.GetIdByCode(item.Entity.Destinatario.Codigo, "BusinessPartner");

                item.Entity.Serie.ID = idserie;

                item.Entity.ID = item.Entity.ID == Guid.Empty ? Guid.NewGuid() : item.Entity.ID;
                item.Entity.Emitente.ID = idFilial;
                item.Entity.NaturezaOperacao.ID = Utils.GetIdByCode(item.Entity.NaturezaOperacao.Codigo, "TaxOperation");

                foreach (var itemnota in item.Entity.Itens)
                {
                    // Tax ids use GetEntityIdByCode rather than GetIdByCode, called once per tax
                    // line of every item, so 3 items with 2 taxes each make 6 lookups.
                    foreach (var itemimposto in itemnota.Impostos)
                        itemimposto.Imposto.ID = Utils.GetEntityIdByCode(itemimposto.Imposto.Codigo, "Tax");
                }

                // SaveByAlternateKey returns the stored entity. Its ID then replaces the item's
                // EntityID, so a DeleteAsync call with the returned item targets the saved record.
                var entity = await Task.Run(() => biz.SaveByAlternateKey(item.Entity));
                item.Entity = entity;
                item.EntityID = entity.ID;
                // The class id is found by name in Classe.All, matching the "Invoice" class that
                // GetTakeAsync reads from.
                item.ClassID = Classe.All.FirstOrDefault(a => a.Nome == "Invoice").ID;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Business;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A message containing "FOREIGN KEY" is classed as Business. Any other failure is
                // classed as API.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.Business : StatusProcess.API;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<NotaFiscal> item)
        {
            try
            {
                await Task.Run(() => _bizCoresSync.SetSincronize(item));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                item.StatusProcess = StatusProcess.API;
                // Only the exception message is returned, with status 500. The item itself is not
                // sent back.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<NotaFiscal> item)
        {
            try
            {
                var biz = new ralmelio.biz.NotaFiscal { Credentials = User.GetCredentials() };
                // Only EntityID is used. On success the item is echoed back unchanged.
                await Task.Run(() => biz.Delete(item.EntityID));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Business;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // The message text "REFERENCE" decides Business over API.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.Business : StatusProcess.API;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
