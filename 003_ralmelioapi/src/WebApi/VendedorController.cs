/*
 * Exposes authorized HTTP POST endpoints under the "Vendedor" route prefix for exchanging seller
 * contact changes with an external sync client. GetTakeAsync asks CoreSync for pending items of
 * the "Seller" class and fills each one with its full contact. SaveAsync merges the incoming
 * commercial address with the stored one, saves the contact, and then sets the seller password.
 * SaveStatusAsync records the sync outcome. DeleteAsync removes a contact. The save, status and
 * delete endpoints report failures inside the returned item with HTTP 200, so the client reads
 * each item's outcome from StatusProcess.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.data.infra;
using ralmelio.entities;
using ralmelio.api.Models.Security;
using Contato = ralmelio.entities.Contato;
using Endereco = ralmelio.data.Endereco;

namespace ralmelio.api.WebApi
{
    [RoutePrefix("Vendedor")]
    [Authorize]
    public class VendedorController : ApiController
    {
        /// <summary>
        /// Shared by GetTakeAsync and SaveStatusAsync, and created once for each controller
        /// instance by the constructor.
        /// </summary>
        private readonly CoreSync<Contato> _bizCoresSync;
        public VendedorController()
        {
            _bizCoresSync = new CoreSync<Contato>();
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                var biz = new ralmelio.biz.Contato { Credentials = User.GetCredentials() };
                // Each listed item gets its own awaited biz.Get call, one after another, so five
                // pending items mean five lookups before the response is built.
                var list = await Task.Run(() => _bizCoresSync.GetItensToSync(sync, Classe.Get("Seller")));
                foreach (var item in list)
                {
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));
                }
                // The list is converted with ToSync only after every entity has been filled.
                return Request.CreateResponse(HttpStatusCode.OK, list.ToSync());
            }
            catch (Exception ex)
            {
                // Unlike the other endpoints, a failure here returns status 500 with only the
                // exception message, not an item.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [LogRequestAndResponseHandler]
        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<Contato> item)
        {
            try
            {
                // With a null Entity nothing is saved and the item is echoed back unchanged with
                // 200.
                if (item.Entity != null)
                {
                    var biz = new ralmelio.biz.Contato { Credentials = User.GetCredentials() };
                    // A company that arrives with a Codigo gets its ID resolved by code against
                    // "BusinessPartner" before saving.
                    if ((item.Entity.Empresa?.Codigo).ToHasValue())
                        item.Entity.Empresa.ID = Utils.GetIdByCode(item.Entity.Empresa.Codigo, "BusinessPartner");

                    //endereco
                    var bizEndereco = new Endereco();
                    // Loads the addresses already stored for this contact, and the first Comercial
                    // one among them is treated as the existing principal address.
                    var enderecos = bizEndereco.GetAll("", null, null, item.Entity.ID);
                    var endPrincipal = enderecos.FirstOrDefault(a => a.Tipo == EnderecoTipo.Comercial);
                    // With no stored commercial address, each incoming address is saved directly
                    // with its contact ID cleared and its modifier set, and a null list saves
                    // nothing.
                    if (endPrincipal == null)
                    {
                        foreach (var endereco in item.Entity.Enderecos ?? Enumerable.Empty<ralmelio.entities.Endereco>())
                        {
                            endereco.ModificadoPorID = item.Entity.ModificadoPor.ID;
                            endereco.Contato.ID = Guid.Empty;
                            bizEndereco.Save(endereco);
                        }
                    }
                    else
                    {
                        // When an incoming commercial address exists, its fields are copied onto
                        // the stored record so the stored record keeps its identity, and the
                        // incoming commercial entries are then removed.
                        if (item.Entity.Enderecos != null &&
                            item.Entity.Enderecos.Any(a => a.Tipo == EnderecoTipo.Comercial))
                        {
                            var newEndPrincipal = item.Entity.Enderecos.FirstOrDefault(a => a.Tipo == EnderecoTipo.Comercial);
                            if (newEndPrincipal != null)
                            {
                                endPrincipal.Bairro = newEndPrincipal.Bairro;
                                endPrincipal.Cep = newEndPrincipal.Cep;
                                endPrincipal.Cidade.Nome = newEndPrincipal.Cidade.Nome;
                                endPrincipal.Estado.Sigla = newEndPrincipal.Estado.Sigla;
                                endPrincipal.Linha1 = newEndPrincipal.Linha1;
                                endPrincipal.Linha2 = newEndPrincipal.Linha2;
                                endPrincipal.Linha3 = newEndPrincipal.Linha3;
                            }
                            // The modifier is updated only when the incoming list carried a
                            // commercial address.
                            endPrincipal.ModificadoPorID = item.Entity.ModificadoPor.ID;
                            item.Entity.Enderecos.RemoveAll(a => a.Tipo == EnderecoTipo.Comercial);
                        }

                        //restored comunication address and allowed it to insert again
                        item.Entity.Enderecos?.Add(endPrincipal);
                    }

                    //save
                    var pass = item.Entity.Vendedor.Senha;
                    // SaveIntegracao runs before SetSenhaVendedor, which takes item.Entity.ID, and
                    // the password is read beforehand so it can be set separately after the save.
                    var entity = await Task.Run(() => biz.SaveIntegracao(item.Entity));
                    await Task.Run(() => biz.SetSenhaVendedor(item.Entity.ID,pass));

                    // After the contact is saved, the commercial address in the list (the stored
                    // record in the else branch) is saved against item.EntityID.
                    var endprincipal = item.Entity.Enderecos?.FirstOrDefault(a => a.Tipo == EnderecoTipo.Comercial);
                    if (endprincipal != null)
                    {
                        endprincipal.Contato.ID = item.EntityID;
                        bizEndereco.Save(endprincipal);

                    }
                    // The response carries the entity returned by SaveIntegracao, tagged with the
                    // "Seller" class.
                    item.Entity = entity;
                    item.ClassID = Classe.Get("Seller");
                }
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException exb)
            {
                // A BusinessException marks the item SincronizadoComErro, while any other
                // exception marks it ErroServidor. Both return 200 with the message and stack
                // trace set on the item.
                item.StatusProcess = StatusProcess.SincronizadoComErro;
                item.ErrorMessage = exb.Message;
                item.StackTrace = exb.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                item.StatusProcess = StatusProcess.ErroServidor;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<Contato> item)
        {
            try
            {
                // Only the sync status is recorded here; the contact itself is not touched.
                await Task.Run(() => _bizCoresSync.SetSincronize(item));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException exb)
            {
                item.StatusProcess = StatusProcess.SincronizadoComErro;
                item.ErrorMessage = exb.Message;
                item.StackTrace = exb.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A message containing "FOREIGN KEY" counts as a sync error rather than a server
                // error, so a constraint violation reports SincronizadoComErro and a timeout
                // reports ErroServidor.
                item.StatusProcess = (ex.Message.Contains("FOREIGN KEY")) ? StatusProcess.SincronizadoComErro : StatusProcess.ErroServidor;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<Contato> item)
        {
            try
            {
                var biz = new ralmelio.biz.Contato { Credentials = User.GetCredentials() };
                // Deletion uses only item.EntityID, so Entity may be null.
                await Task.Run(() => biz.Delete(item.EntityID));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException exb)
            {
                item.StatusProcess = StatusProcess.SincronizadoComErro;
                item.ErrorMessage = exb.Message;
                item.StackTrace = exb.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Here a message containing "REFERENCE" is what turns a non-business failure into
                // SincronizadoComErro.
                item.StatusProcess = (ex.Message.Contains("REFERENCE")) ? StatusProcess.SincronizadoComErro : StatusProcess.ErroServidor;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
