/*
 * Serves Empresa records to a sync client over HTTP. One endpoint returns pending BusinessPartner
 * sync items with their entities loaded, and the others save incoming entities, record sync
 * status, or delete an entity. Before an entity is saved, its billing (EnderecoCobranca), delivery
 * (EnderecoEntrega) and Principal addresses are matched against those already stored, and
 * referenced codes are resolved to IDs. All address work goes through the shared _bizEndereco
 * instance. New address IDs go into ListEndereco, which SaveAsyncList clears for each item and
 * which its two private helpers read to delete addresses when an item's save fails. Every endpoint
 * except GetTakeAsync reports errors inside the returned item, with HTTP 200.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using ralmelio.api.Models.Security;
using ralmelio.data;
using ralmelio.data.infra;
using ralmelio.entities;
using Biz = ralmelio.biz;
using Endereco = ralmelio.data.Endereco;
using ComissaoEspecial = ralmelio.data.ComissaoEspecial;
using Empresa = ralmelio.entities.Empresa;

namespace ralmelio.api.WebApi
{
    /// <summary>
    /// Every route is under the Empresa prefix and needs an authenticated user. Each action passes
    /// that user's credentials to the Empresa, Endereco and ComissaoEspecial objects it creates.
    /// </summary>
    [RoutePrefix("Empresa")]
    [Authorize]
    public class EmpresaController : ApiController
    {
        /// <summary>
        /// Address business object. Each save method recreates it with the caller's credentials,
        /// and the two rollback helpers later reuse it to delete addresses recorded during that
        /// save.
        /// </summary>
        private Endereco _bizEndereco;
        /// <summary>
        /// Sync-tracking object, created once in the constructor and without user credentials. It
        /// lists the items that are pending sync and marks items as synchronized.
        /// </summary>
        private readonly Biz.CoreSync<Empresa> _bizCoresSync;
        /// <summary>
        /// IDs of the addresses that the current save created as new records. SaveAsyncList clears
        /// it before each item, so a rollback covers only that item. SaveAsync adds to it but never
        /// clears or reads it.
        /// </summary>
        private List<Guid> ListEndereco { get; } = new List<Guid>();

        public EmpresaController()
        {
            _bizCoresSync = new Biz.CoreSync<Empresa>();
        }

        /// <summary>
        /// Lists the pending BusinessPartner sync items for the given sync argument, attaches each
        /// item's Empresa, and returns them converted with ToSync. Any exception gives HTTP 500
        /// with only the exception message, unlike the save endpoints.
        /// </summary>
        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync)
        {
            try
            {
                    var biz = new Biz.Empresa { Credentials = User.GetCredentials() };
                    // Task.Run moves the synchronous sync query onto a thread-pool thread so the
                    // request thread is not blocked while it runs.
                    var ItensSyncEmpresa =await Task.Run(() => _bizCoresSync.GetItensToSync(sync, Classe.Get("BusinessPartner")));
                    foreach (var item in ItensSyncEmpresa)
                    {
                        // Entities are loaded one at a time, with one awaited Get per item. An
                        // empty pending list returns an empty result without calling Get at all.
                        var empresa =await  Task.Run(() => biz.Get(item.EntityID));
                        item.Entity = empresa;
                    }

                return Request.CreateResponse(HttpStatusCode.OK, ItensSyncEmpresa.ToSync());

            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        /// <summary>
        /// Saves one incoming Empresa through SaveIntegracao after three steps. First its addresses
        /// are matched with stored ones. Then its representative, carrier and tax-group codes are
        /// turned into IDs. Errors are written into the item and returned with HTTP 200;
        /// StatusProcess tells the caller whether the save succeeded.
        /// </summary>
        [LogRequestAndResponseHandler]
        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<Empresa> item)
        {
            try
            {
                var biz = new Biz.Empresa {Credentials = User.GetCredentials()};
                _bizEndereco = new Endereco {Credentials = User.GetCredentials()};
                // Stored addresses are fetched by the incoming entity's ID. The first stored
                // address of each type decides the path: if none exists, the incoming address is
                // saved as a new record; if one exists, the incoming values are copied onto it.
                var enderecosPessoa = _bizEndereco.GetAll("", null, null, item.Entity.ID);
                var enderecoCobranca = enderecosPessoa.FirstOrDefault(a => a.Tipo == EnderecoTipo.Empresa);
                // Each terminal's ID is looked up from its code under "cashregister", scoped to
                // this entity's ID. Nothing happens if there is no Filial or it has no terminals.
                if (item.Entity.Filial?.Terminais!=null)  foreach (var terminal in item.Entity.Filial?.Terminais)
                    terminal.ID = terminal.Codigo.GetIdByCodeAndBusinessUnit("cashregister", item.Entity.ID);
                // Example: with no stored address of type Empresa, an incoming EnderecoCobranca
                // with an ID and Linha1 is saved as new with Empresa.ID set to Guid.Empty, and its
                // ID is recorded. If Linha1 is null, nothing is saved.
                if (enderecoCobranca == null)
                {
                    if (item.Entity.EnderecoCobranca?.ID != null && item.Entity.EnderecoCobranca.Linha1!=null)
                    {
                        item.Entity.EnderecoCobranca.ModificadoPorID = item.Entity.ModificadoPor.ID;
                        item.Entity.EnderecoCobranca.Empresa.ID = Guid.Empty;
                        _bizEndereco.Save(item.Entity.EnderecoCobranca);
                        ListEndereco.Add(item.Entity.EnderecoCobranca.ID);
                    }
                }
                else
                {

                    // A stored address exists. Its Bairro, Cep, city name, state Sigla and three
                    // lines are overwritten from the incoming address and saved under the stored
                    // ID. This needs the incoming Cidade and Estado to be non-null.
                    if (item.Entity.EnderecoCobranca?.ID != null)
                    {
                        enderecoCobranca.Bairro = item.Entity.EnderecoCobranca.Bairro;
                        enderecoCobranca.Cep = item.Entity.EnderecoCobranca.Cep;
                        enderecoCobranca.Cidade.Nome = item.Entity.EnderecoCobranca.Cidade.Nome;
                        enderecoCobranca.Estado.Sigla = item.Entity.EnderecoCobranca.Estado.Sigla;
                        enderecoCobranca.Linha1 = item.Entity.EnderecoCobranca.Linha1;
                        enderecoCobranca.Linha2 = item.Entity.EnderecoCobranca.Linha2;
                        enderecoCobranca.Linha3 = item.Entity.EnderecoCobranca.Linha3;
                        enderecoCobranca.ModificadoPorID = item.Entity.ModificadoPor.ID;
                        _bizEndereco.Save(enderecoCobranca);
                        ListEndereco.Add(item.Entity.EnderecoCobranca.ID);
                    }

                    // The incoming billing reference is replaced by the stored record even when
                    // the client sent no billing address. The stored one then travels with the
                    // entity.
                    item.Entity.EnderecoCobranca = enderecoCobranca;
                }
                // The delivery address follows the same create-or-copy rule, using type Entrega.
                var enderecoEntrega = enderecosPessoa.FirstOrDefault(a => a.Tipo == EnderecoTipo.Entrega);
                if (enderecoEntrega == null)
                {
                    
                    if (item.Entity.EnderecoEntrega?.ID != null && item.Entity.EnderecoEntrega.Linha1!=null)
                    {
                        item.Entity.EnderecoEntrega.ModificadoPorID = item.Entity.ModificadoPor.ID;
                        item.Entity.EnderecoEntrega.Empresa.ID = Guid.Empty;
                        _bizEndereco.Save(item.Entity.EnderecoEntrega);
                        if (item.Entity.EnderecoCobranca!=null)ListEndereco.Add(item.Entity.EnderecoCobranca.ID);
                    }
                }
                else
                {
                    if (item.Entity.EnderecoEntrega?.ID != null)
                    {

                        enderecoEntrega.Bairro = item.Entity.EnderecoEntrega.Bairro;
                        enderecoEntrega.Cep = item.Entity.EnderecoEntrega.Cep;
                        enderecoEntrega.Cidade.Nome = item.Entity.EnderecoEntrega.Cidade.Nome;
                        enderecoEntrega.Estado.Sigla = item.Entity.EnderecoEntrega.Estado.Sigla;
                        enderecoEntrega.Linha1 = item.Entity.EnderecoEntrega.Linha1;
                        enderecoEntrega.Linha2 = item.Entity.EnderecoEntrega.Linha2;
                        enderecoEntrega.Linha3 = item.Entity.EnderecoEntrega.Linha3;
                        enderecoEntrega.ModificadoPorID = item.Entity.ModificadoPor.ID;
                        _bizEndereco.Save(enderecoEntrega);
                        if (item.Entity.EnderecoCobranca!=null)ListEndereco.Add(item.Entity.EnderecoCobranca.ID);
                    }

                    item.Entity.EnderecoEntrega = enderecoEntrega;
                }
                
                // Principal address. If none is stored, every incoming address in Enderecos is
                // saved as new, whatever its type. If one is stored, the first incoming Principal
                // is copied onto it, all incoming Principals are removed, and the stored record is
                // appended.
                var enderecoPrincipal =enderecosPessoa.FirstOrDefault(a => a.Tipo == EnderecoTipo.Principal);
                if (enderecoPrincipal == null)
                {

                    if (item.Entity.Enderecos != null)
                    foreach (var endereco in item.Entity.Enderecos)
                    {
                        endereco.ModificadoPorID = item.Entity.ModificadoPor.ID;
                        endereco.Empresa.ID = Guid.Empty;
                        _bizEndereco.Save(endereco);
                    }
                }
                else
                {
                    // Example: incoming Enderecos [Principal A, Entrega B] with stored Principal S
                    // becomes [B, S], where S holds A's values. The address object does not save S
                    // here.
                    if (item.Entity.Enderecos != null && item.Entity.Enderecos.Any(a => a.Tipo == EnderecoTipo.Principal))
                    {
                        var endc = item.Entity.Enderecos.FirstOrDefault(a => a.Tipo == EnderecoTipo.Principal);
                        enderecoPrincipal.Bairro = endc.Bairro;
                        enderecoPrincipal.Cep = endc.Cep;
                        enderecoPrincipal.Cidade.Nome = endc.Cidade.Nome;
                        enderecoPrincipal.Estado.Sigla = endc.Estado.Sigla;
                        enderecoPrincipal.Linha1 = endc.Linha1;
                        enderecoPrincipal.Linha2 = endc.Linha2;
                        enderecoPrincipal.Linha3 = endc.Linha3;
                        enderecoPrincipal.ModificadoPorID = item.Entity.ModificadoPor.ID;
                        item.Entity.Enderecos.RemoveAll(a => a.Tipo == EnderecoTipo.Principal);
                    }

                    // If no incoming Principal was sent, the stored record is appended unchanged.
                    // The list then holds exactly one Principal, carrying the stored ID.
                    item.Entity.Enderecos.Add(enderecoPrincipal);
                }

                // Codes are resolved only when Cliente.Ativo has a value and the client's
                // representative has an Empresa. A quiet lookup that returns Guid.Empty counts as
                // not found, and the reference is cleared so no empty ID is saved.
                if(item.Entity.Cliente.Ativo.HasValue && item.Entity.Cliente.Representante?.Empresa!=null)
                {
                    item.Entity.Cliente.Representante.Empresa.ID =
                        item.Entity.Cliente.Representante.Empresa.Codigo.GetIdByCodeQuiet(
                            "businesspartner");
                    // The entity's own representative is resolved only inside this block, so it
                    // stays untouched when the client condition fails.
                    if (item.Entity.Representante?.Empresa != null)
                        item.Entity.Representante.Empresa.ID =
                            item.Entity.Representante.Empresa.Codigo.GetIdByCodeQuiet(
                                "businesspartner");
                    if (item.Entity.Cliente.Representante.Empresa.ID == Guid.Empty) item.Entity.Cliente.Representante.Empresa = null;
                    // The carrier is looked up under "Contact". This line expects
                    // Cliente.Transportadora.Empresa to be present whenever the block runs.
                    item.Entity.Cliente.Transportadora.Empresa.ID = item.Entity.Cliente.Transportadora.Empresa.Codigo.GetIdByCodeQuiet("Contact");
                    if (item.Entity.Cliente.Transportadora.Empresa.ID == Guid.Empty) item.Entity.Cliente.Transportadora.Empresa = null;
                }
                
                
                // An unknown tax-group code gives Guid.Empty and drops the reference. The
                // composition group takes whatever GetEntityIdByCode returns, with no empty check.
                item.Entity.Fisco.GrupoFiscalEmpresa.ID =
                    item.Entity.Fisco.GrupoFiscalEmpresa.Codigo.GetIdByCodeQuiet("TaxGroupOfPartner");
                if (item.Entity.Fisco.GrupoFiscalEmpresa.ID == Guid.Empty) item.Entity.Fisco.GrupoFiscalEmpresa = null;
                item.Entity.Fisco.GrupoComposicaoImposto.ID =
                    item.Entity.Fisco.GrupoComposicaoImposto.Codigo.GetEntityIdByCode(
                        "TaxCompositionGroup");
                // The entity returned by SaveIntegracao replaces the incoming one in the response,
                // and ClassID is set to the BusinessPartner class.
                var baseEmpresa = await Task.Run(() => biz.SaveIntegracao(item.Entity));
                item.Entity = baseEmpresa;
                item.ClassID = Classe.Get("BusinessPartner");
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                // A BusinessException marks the item ErrorBusiness and keeps the message and stack
                // trace, so the client reads the failure from the item.
                item.StatusProcess = StatusProcess.ErrorBusiness;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {

                // Any other exception whose message contains "FOREIGN KEY" is also classed as a
                // business error; everything else is Error. On this path no address recorded in
                // ListEndereco is deleted.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY")
                    ? StatusProcess.ErrorBusiness
                    : StatusProcess.Error;
                item.ErrorMessage =ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
     }

        /// <summary>
        /// Marks one item as synchronized through CoreSync. A BusinessException sets ErrorBusiness,
        /// any other exception sets Error, and the item is always returned with HTTP 200.
        /// </summary>
        [Route("SaveStatusAsync")]
        [HttpPost]
        public  async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<Empresa> item)
        {
            try
            {

               await Task.Run(() => _bizCoresSync.SetSincronize(item));
               return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.ErrorBusiness;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            }

        
        /// <summary>
        /// Marks each item in the list as synchronized, one at a time. A failure is written into
        /// that item and the loop moves on. The response holds every item, succeeded or failed, in
        /// input order; an empty list returns an empty list.
        /// </summary>
        [Route("SaveListStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsyncList( List<ItemChange<Empresa>> lst)
        {
            foreach (var item in lst)
                try
                {

                    await Task.Run(() => _bizCoresSync.SetSincronize(item));
                    continue;
                }
                catch (BusinessException ex)
                {
                    item.StatusProcess = StatusProcess.ErrorBusiness;
                    item.ErrorMessage = ex.Message;
                    item.StackTrace = ex.StackTrace;
                }
                catch (Exception ex)
                {
                    item.StatusProcess = StatusProcess.Error;
                    item.ErrorMessage = ex.Message;
                    item.StackTrace = ex.StackTrace;
                }

            return Request.CreateResponse(HttpStatusCode.OK, lst);
        }

        /// <summary>
        /// Saves each listed Empresa on its own, using the same address matching as SaveAsync.
        /// After biz.Save it links the addresses to the entity and saves them again, then saves the
        /// client's special commissions. If an item fails, the addresses it created are deleted and
        /// the loop goes on to the next item.
        /// </summary>
        [LogRequestAndResponseHandler]
        [Route("SaveAsyncList")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsyncList(List<ItemChange<Empresa>> lst)
        {
            foreach (var item in lst)
                try
                {
                    // Clearing first means a failed item's rollback cannot delete addresses
                    // created for earlier items that already succeeded.
                    ListEndereco.Clear();
                    var biz = new Biz.Empresa {Credentials = User.GetCredentials()};
                    // The address object is rebuilt for each item, and the rollback helpers use
                    // this instance if the item fails.
                    _bizEndereco = new Endereco {Credentials = User.GetCredentials()};
                    var enderecosPessoa = _bizEndereco.GetAll("", null, null, item.Entity.ID);
                    var enderecoCobranca = enderecosPessoa.FirstOrDefault(a => a.Tipo == EnderecoTipo.Empresa);
                    if (item.Entity.Filial?.Terminais != null)
                        foreach (var terminal in item.Entity.Filial?.Terminais)
                            terminal.ID = terminal.Codigo.GetIdByCodeAndBusinessUnit("cashregister",
                                item.Entity.ID);
                    if (enderecoCobranca == null)
                    {
                        if (item.Entity.EnderecoCobranca?.ID != null && item.Entity.EnderecoCobranca.Linha1 != null)
                        {
                            item.Entity.EnderecoCobranca.ModificadoPorID = item.Entity.ModificadoPor.ID;
                            item.Entity.EnderecoCobranca.Empresa.ID = Guid.Empty;
                            _bizEndereco.Save(item.Entity.EnderecoCobranca);
                            ListEndereco.Add(item.Entity.EnderecoCobranca.ID);
                        }
                    }
                    else
                    {
                        // An updated stored address is not recorded in ListEndereco, so a rollback
                        // never deletes an address that existed before this call.
                        if (item.Entity.EnderecoCobranca?.ID != null)
                        {
                            enderecoCobranca.Bairro = item.Entity.EnderecoCobranca.Bairro;
                            enderecoCobranca.Cep = item.Entity.EnderecoCobranca.Cep;
                            enderecoCobranca.Cidade.Nome = item.Entity.EnderecoCobranca.Cidade.Nome;
                            enderecoCobranca.Estado.Sigla = item.Entity.EnderecoCobranca.Estado.Sigla;
                            enderecoCobranca.Linha1 = item.Entity.EnderecoCobranca.Linha1;
                            enderecoCobranca.Linha2 = item.Entity.EnderecoCobranca.Linha2;
                            enderecoCobranca.Linha3 = item.Entity.EnderecoCobranca.Linha3;
                            enderecoCobranca.ModificadoPorID = item.Entity.ModificadoPor.ID;
                            _bizEndereco.Save(enderecoCobranca);
                        }

                        item.Entity.EnderecoCobranca = enderecoCobranca;
                    }

                    var enderecoEntrega = enderecosPessoa.FirstOrDefault(a => a.Tipo == EnderecoTipo.Entrega);
                    if (enderecoEntrega == null)
                    {
                        if (item.Entity.EnderecoEntrega?.ID != null && item.Entity.EnderecoEntrega.Linha1 != null)
                        {
                            item.Entity.EnderecoEntrega.ModificadoPorID = item.Entity.ModificadoPor.ID;
                            item.Entity.EnderecoEntrega.Empresa.ID = Guid.Empty;
                            _bizEndereco.Save(item.Entity.EnderecoEntrega);
                            // The new delivery address ID is recorded next to the billing one.
                            // Both are deleted if this item later fails.
                            if (item.Entity.EnderecoEntrega != null)
                                ListEndereco.Add(item.Entity.EnderecoEntrega.ID);
                        }
                    }
                    else
                    {
                        if (item.Entity.EnderecoEntrega?.ID != null)
                        {
                            enderecoEntrega.Bairro = item.Entity.EnderecoEntrega.Bairro;
                            enderecoEntrega.Cep = item.Entity.EnderecoEntrega.Cep;
                            enderecoEntrega.Cidade.Nome = item.Entity.EnderecoEntrega.Cidade.Nome;
                            enderecoEntrega.Estado.Sigla = item.Entity.EnderecoEntrega.Estado.Sigla;
                            enderecoEntrega.Linha1 = item.Entity.EnderecoEntrega.Linha1;
                            enderecoEntrega.Linha2 = item.Entity.EnderecoEntrega.Linha2;
                            enderecoEntrega.Linha3 = item.Entity.EnderecoEntrega.Linha3;
                            enderecoEntrega.ModificadoPorID = item.Entity.ModificadoPor.ID;
                            _bizEndereco.Save(enderecoEntrega);
                        }

                        item.Entity.EnderecoEntrega = enderecoEntrega;
                    }

                    var enderecoPrincipal = enderecosPessoa.FirstOrDefault(a => a.Tipo == EnderecoTipo.Principal);
                    if (enderecoPrincipal == null)
                    {
                        // Addresses created on this path are not recorded, so a rollback leaves
                        // them in place.
                        if (item.Entity.Enderecos != null)
                        foreach (var endereco in item.Entity.Enderecos)
                        {
                            endereco.ModificadoPorID = item.Entity.ModificadoPor.ID;
                            endereco.Empresa.ID = Guid.Empty;
                            _bizEndereco.Save(endereco);
                        }
                    }
                    else
                    {
                        if (item.Entity.Enderecos != null && item.Entity.Enderecos.Any(a => a.Tipo == EnderecoTipo.Principal))
                        {
                            var endc = item.Entity.Enderecos.FirstOrDefault(a => a.Tipo == EnderecoTipo.Principal);
                            enderecoPrincipal.Bairro = endc.Bairro;
                            enderecoPrincipal.Cep = endc.Cep;
                            enderecoPrincipal.Cidade.Nome = endc.Cidade.Nome;
                            enderecoPrincipal.Estado.Sigla = endc.Estado.Sigla;
                            enderecoPrincipal.Linha1 = endc.Linha1;
                            enderecoPrincipal.Linha2 = endc.Linha2;
                            enderecoPrincipal.Linha3 = endc.Linha3;
                            enderecoPrincipal.ModificadoPorID = item.Entity.ModificadoPor.ID;
                            item.Entity.Enderecos.RemoveAll(a => a.Tipo == EnderecoTipo.Principal);
                        }

                        item.Entity.Enderecos.Add(enderecoPrincipal);
                    }

                    if (item.Entity.Cliente.Ativo.HasValue && item.Entity.Cliente.Representante?.Empresa != null)
                    {
                        item.Entity.Cliente.Representante.Empresa.ID =
                            item.Entity.Cliente.Representante.Empresa.Codigo.GetIdByCodeQuiet(
                                "businesspartner");
                        if (item.Entity.Representante?.Empresa != null)
                            item.Entity.Representante.Empresa.ID =
                                item.Entity.Representante.Empresa.Codigo.GetIdByCodeQuiet(
                                    "businesspartner");
                        if (item.Entity.Cliente.Representante.Empresa.ID == Guid.Empty)
                            item.Entity.Cliente.Representante.Empresa = null;
                        item.Entity.Cliente.Transportadora.Empresa.ID =
                            item.Entity.Cliente.Transportadora.Empresa.Codigo.GetIdByCodeQuiet(
                                "Contact");
                        if (item.Entity.Cliente.Transportadora.Empresa.ID == Guid.Empty)
                            item.Entity.Cliente.Transportadora.Empresa = null;
                    }


                    // This path uses GetEntityIdByCodeQuiet for the tax group and GetIdByCode for
                    // the composition group, which are different lookups from SaveAsync.
                    item.Entity.Fisco.GrupoFiscalEmpresa.ID =
                        item.Entity.Fisco.GrupoFiscalEmpresa.Codigo.GetEntityIdByCodeQuiet(
                            "TaxGroupOfPartner");
                    if (item.Entity.Fisco.GrupoFiscalEmpresa.ID == Guid.Empty)
                        item.Entity.Fisco.GrupoFiscalEmpresa = null;
                    item.Entity.Fisco.GrupoComposicaoImposto.ID =
                        item.Entity.Fisco.GrupoComposicaoImposto.Codigo.GetIdByCode(
                            "TaxCompositionGroup");
                    // biz.Save runs before any address is linked to the entity, so a failed entity
                    // save leaves the new addresses unlinked and recorded for deletion.
                    var baseEmpresa = await Task.Run(() => biz.Save(item.Entity));
                    // Each address that carries an Empresa reference is pointed at item.EntityID
                    // and saved again. Example: a new delivery address first saved with Empresa.ID
                    // set to Guid.Empty becomes linked here. The billing lines expect
                    // EnderecoCobranca to be non-null.
                    if (item.Entity.EnderecoEntrega?.Empresa != null) item.Entity.EnderecoEntrega.Empresa.ID = item.EntityID;
                    if (item.Entity.EnderecoCobranca.Empresa != null) item.Entity.EnderecoCobranca.Empresa.ID = item.EntityID;
                    var x = item.Entity.Enderecos?.FirstOrDefault(a => a.Tipo == EnderecoTipo.Principal);
                    if (x != null) x.Empresa.ID = item.EntityID;
                    if (item.Entity.EnderecoCobranca.Empresa != null) _bizEndereco.Save(item.Entity.EnderecoCobranca);
                    if (item.Entity.EnderecoEntrega?.Empresa != null) _bizEndereco.Save(item.Entity.EnderecoEntrega);
                    if (x != null) _bizEndereco.Save(x);
                    // Special commissions are saved only when Cliente.Ativo has a value. Each one
                    // takes the ID returned by the save (baseEmpresa.ID), not item.EntityID, and
                    // ComissoesEspeciais is expected to be non-null.
                    if ( item.Entity.Cliente.Ativo.HasValue)
                    {
                        var comissaoEspecial = new ComissaoEspecial {Credentials = User.GetCredentials()};
                        foreach (var comission in item.Entity.Cliente.ComissoesEspeciais)
                        {
                            comission.Cliente.Empresa.ID = baseEmpresa.ID;
                            comissaoEspecial.Save(comission);   
                        }
                    }
                    
                    // On success the item carries the saved entity and the BusinessPartner class
                    // ID. The continue skips the error handling below.
                    item.Entity = baseEmpresa;
                    item.ClassID = Classe.Get("BusinessPartner");
                    continue;
                }
                catch (BusinessException ex)
                {
                    // A business failure records the error, then ResponseTryResponse deletes this
                    // item's recorded addresses. Its returned response is discarded; only its
                    // changes to the item count.
                    item.StatusProcess = StatusProcess.ErrorBusiness;
                    item.ErrorMessage = ex.Message;
                    item.StackTrace = ex.StackTrace;
                    ResponseTryResponse(item, ex);
                }
                catch (Exception ex)
                {
                    // Any other failure is classed as in SaveAsync, then
                    // ResponseTrtResponseCritical deletes the recorded addresses and rewrites the
                    // item's status, message and stack trace itself.
                    item.StatusProcess = ex.Message.Contains("FOREIGN KEY")
                        ? StatusProcess.ErrorBusiness
                        : StatusProcess.Error;
                    item.ErrorMessage = ex.Message;
                    item.StackTrace = ex.StackTrace;
                    ResponseTrtResponseCritical(item, ex);
                }

            // Always HTTP 200 with the whole list; each item's StatusProcess holds its own
            // outcome.
            return Request.CreateResponse(HttpStatusCode.OK, lst);
        }

        /// <summary>
        /// Deletes every recorded address ID for the current item, then marks the item Error. If
        /// Delete throws an AggregateException, both messages and both stack traces are joined into
        /// the item. Other exceptions from Delete are not caught here, and deletion stops at the
        /// first failing ID.
        /// </summary>
        private HttpResponseMessage ResponseTrtResponseCritical(ItemChange<Empresa> item, Exception ex)
        {
            try
            {
                foreach (var id in ListEndereco)
                    _bizEndereco.Delete(id);
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (AggregateException ae)
            {
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = ex.Message + ae.Message;
                item.StackTrace = ex.StackTrace + ae.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        /// <summary>
        /// Works like the helper above but skips Guid.Empty IDs and marks the item ErrorBusiness.
        /// An item that failed before any address was recorded deletes nothing.
        /// </summary>
        private HttpResponseMessage ResponseTryResponse(ItemChange<Empresa> item, BusinessException ex)
        {
            try
            {
                foreach (var id in ListEndereco.Where(obj => obj != Guid.Empty))
                    _bizEndereco.Delete(id);
                item.StatusProcess = StatusProcess.ErrorBusiness;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (AggregateException ae)
            {
                item.StatusProcess = StatusProcess.ErrorBusiness;
                item.ErrorMessage = ex.Message + ae.Message;
                item.StackTrace = ex.StackTrace + ae.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        /// <summary>
        /// Deletes the entity named by item.EntityID. A BusinessException, or any exception whose
        /// message contains "REFERENCE", gives ErrorBusiness; anything else gives Error. The item
        /// is always returned with HTTP 200.
        /// </summary>
        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<Empresa> item)
        {
            try
            {
                var biz = new Biz.Empresa {Credentials = User.GetCredentials()};
                await Task.Run(() => biz.Delete(item.EntityID));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.ErrorBusiness;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                item.StatusProcess = ex.Message.Contains("REFERENCE")
                    ? StatusProcess.ErrorBusiness
                    : StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
