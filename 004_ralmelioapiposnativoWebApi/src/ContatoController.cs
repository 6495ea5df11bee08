/*
 * Serves authenticated POST endpoints that synchronise contacts between an external origin and the
 * local store. GetTakeAsync reads a batch of pending sync items and fills each with its stored
 * contact. SaveAsync first saves the contact's addresses as contact-type addresses, then the
 * contact, then links the contact-type address to it. It records each saved address ID so the
 * error helpers can delete them if the save fails. SaveStatusAsync and DeleteAsync mark or remove
 * a single item. Apart from GetTakeAsync, failures come back as HTTP 200 with the item's
 * StatusProcess, ErrorMessage and StackTrace set.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Web;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.data.infra;
using ralmelio.entities;
using ralmelio.apiposnativo.Models.Security;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Threading.Tasks;
using Contato = ralmelio.entities.Contato;
using Endereco = ralmelio.entities.Endereco;

namespace ralmelio.apiposnativo.WebApi
{
    /// <summary>
    /// Every route sits under "Contato" and needs an authenticated caller; the caller's credentials
    /// are passed to each contact business object.
    /// </summary>
    [RoutePrefix("Contato")]
    [System.Web.Http.Authorize]
    public class ContatoController : ApiController
    {
        /// <summary>
        /// Built in the constructor and used both to read pending sync items and to mark them as
        /// synchronised.
        /// </summary>
        private readonly CoreSync<Contato> _bizCoresSync;

        #region Enderecos
        /// <summary>
        /// Address IDs saved during SaveAsync; both error helpers delete every ID listed here to
        /// undo those writes when the contact save fails.
        /// </summary>
        private List<Guid> ListEndereco { get; } = new List<Guid>();

        /// <summary>
        /// Assigned only inside SaveAsync. If an error occurs before that, ListEndereco is still
        /// empty, so the helpers never call Delete on it.
        /// </summary>
        private ralmelio.data.Endereco _bizEndereco;
        #endregion
        public ContatoController() => _bizCoresSync = new CoreSync<Contato>();

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigem sync)
        {
            try
            {
                var biz = new ralmelio.biz.Contato { Credentials = AppExtentions.GetCredentials(User) };
                // A null RegistrosPacote defaults the batch size to 100.
                var _takes =await Task.Run(() => _bizCoresSync.GetItensToSync(Classe.Default.Contato.ID, sync.RegistrosPacote ?? 100));

                // Entities load one at a time, each awaited before the next, so a batch of 100
                // makes 100 sequential Get calls.
                foreach (var item  in _takes)
                    item.Entity =await Task.Run(() => biz.Get(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, _takes.ToSync());
            }
            catch (Exception ex)
            {
                // Unlike the other endpoints, a failure here returns HTTP 500 with only the
                // exception message.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [Route("SaveAsync"), HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<Contato> item)
        {
            try
            {
                var biz = new ralmelio.biz.Contato { Credentials = AppExtentions.GetCredentials(User) };


                // A new contact gets its ID here, before any address work, so the stored-address
                // lookup below has a key to query.
                item.Entity.ID = item.Entity.ID == Guid.Empty ? Guid.NewGuid() : item.Entity.ID;


                _bizEndereco = new ralmelio.data.Endereco();

                // Loads the addresses already stored for this contact ID; this decides below
                // whether a contact-type address must be created or updated.
                var currentAddress = _bizEndereco.GetAll("", null, item.Entity.ID, null);

                // Merges the billing address into Enderecos unless an entry with the same ID is
                // already there. For example, with Enderecos null and a billing ID X, the list
                // becomes [X].
                if (item.Entity.EnderecoCobranca != null && item.Entity?.EnderecoCobranca.ID != Guid.Empty)
                {
                    if (item.Entity?.Enderecos == null)
                        item.Entity.Enderecos = new List<Endereco>() { item.Entity.EnderecoCobranca };
                    else
                    {
                        var existAddress =item.Entity?.Enderecos?.FirstOrDefault(obj => obj.ID == item.Entity.EnderecoCobranca.ID);
                        if (existAddress == null)
                            item.Entity.Enderecos.Add(item.Entity.EnderecoCobranca);
                    }
                }

                // Same merge for the delivery address, so both can end up in the list without
                // duplicates.
                if (item.Entity.EnderecoEntrega != null && item.Entity?.EnderecoEntrega.ID != Guid.Empty)
                {
                    if (item.Entity?.Enderecos == null)
                        item.Entity.Enderecos = new List<Endereco>() { item.Entity.EnderecoEntrega };
                    else
                    {
                        var existAddress =item.Entity?.Enderecos.FirstOrDefault(obj => obj.ID == item.Entity.EnderecoEntrega.ID);
                        if (existAddress == null)
                            item.Entity.Enderecos.Add(item.Entity.EnderecoEntrega);
                    }
                }

                if ((item.Entity.EnderecoEntrega != null && item.Entity.EnderecoEntrega.ID != Guid.Empty))
                {
                    var address = item.Entity.Enderecos.FirstOrDefault(obj => obj.ID == item.Entity.EnderecoEntrega.ID);

                    if (address == null)
                    {
                        item.Entity.Enderecos.Add(address);
                    }
                }

                // The first stored contact-type address, if any, is treated as the single one to
                // keep and update.
                var current = currentAddress.FirstOrDefault(a => a.Tipo == EnderecoTipo.Contatos);

                // Guarantees a list for both branches below and for the lookup after the contact
                // save.
                if (item.Entity.Enderecos == null)
                    item.Entity.Enderecos = new List<Endereco>();

                // With no stored contact-type address, every incoming address is saved as a
                // contact-type address and its ID recorded for rollback. This path needs
                // Entity.ModificadoPor to be non-null.
                if (current == null)
                {
                    foreach (var end in item.Entity.Enderecos)
                    {
                        end.ModificadoPorID = item.Entity.ModificadoPor.ID;
                        if (end.Contato == null) { end.Contato = new Contato(); }
                        // The contact link stays empty at this point; it is filled in after the
                        // contact itself is saved.
                        end.Contato.ID = Guid.Empty;
                        end.Tipo = EnderecoTipo.Contatos;
                        _bizEndereco.Save(end);
                        ListEndereco.Add(end.ID);
                    }

                }
                else
                {
                    // With a stored contact-type address, its fields are overwritten from the
                    // first incoming contact-type address. Cidade and Estado must be non-null on
                    // both sides. The stored address is not written here; that happens after the
                    // contact save.
                    if (item.Entity.Enderecos != null)
                    {
                        if (item.Entity.Enderecos.Any(a => a.Tipo == EnderecoTipo.Contatos))
                        {
                            var ADDRESS = item.Entity.Enderecos.FirstOrDefault(a => a.Tipo == EnderecoTipo.Contatos);
                            if (ADDRESS != null)
                            {
                                current.Bairro = ADDRESS.Bairro;
                                current.Cep = ADDRESS.Cep;
                                current.Cidade.Nome = ADDRESS.Cidade.Nome;
                                current.Estado.Sigla = ADDRESS.Estado.Sigla;
                                current.Linha1 = ADDRESS.Linha1;
                                current.Linha2 = ADDRESS.Linha2;
                                current.Linha3 = ADDRESS.Linha3;
                            }
                            current.ModificadoPorID = item.Entity.ModificadoPor.ID;
                        }
                    }
                    // Removing all contact-type entries and then adding the stored one leaves
                    // exactly one contact-type address in the list.
                    item.Entity.Enderecos.RemoveAll(a => a.Tipo == EnderecoTipo.Contatos);
                    item.Entity.Enderecos?.Add(current);
                }


                // A company code on the client's store is turned into a local ID through a code
                // lookup under the "BusinessPartner" class; an empty code skips it.
                if (!string.IsNullOrEmpty(item.Entity.Cliente?.Loja?.Empresa?.Codigo))
                    item.Entity.Cliente.Loja.Empresa.ID = Utils.GetIdByCodeIgnore(item.Entity.Cliente.Loja.Empresa.Codigo, "BusinessPartner", Classe.Default.Empresa.ID, true);



                if (!string.IsNullOrEmpty(item.Entity?.Empresa?.Codigo))
                    item.Entity.Empresa.ID = Utils.GetIdByCodeIgnore(item.Entity.Empresa.Codigo, "BusinessPartner", Classe.Default.Empresa.ID, true);

                // The value returned by the contact save becomes the entity sent back in the
                // response.
                var GetResult = await Task.Run(() => biz.Save(item.Entity));


                // After the contact exists, the contact-type address is linked to item.EntityID
                // and saved again. For a newly created address, this second save fills in the
                // empty contact link written earlier.
                var add = item.Entity.Enderecos.FirstOrDefault(a => a.Tipo == EnderecoTipo.Contatos);
                if (add != null)
                {
                    add.Contato.ID = item.EntityID;
                    _bizEndereco.Save(add);
                    ListEndereco.Add(add.ID);
                }

                item.Entity = GetResult;
                item.ClassID = Classe.Default.Contato.ID;

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Alert;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return ResponseTryResponse(item, ex);
            }
            catch (Exception ex)
            {
                // Database errors whose message contains "FOREIGN KEY" are downgraded to Alert;
                // any other error is Critical.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.Alert : StatusProcess.Critical;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return ResponseTrtResponseCritical(item, ex);
            }
        }

        /// <summary>
        /// Deletes every recorded address, then returns HTTP 200 with the status set. If a delete
        /// throws an AggregateException, the messages and stack traces of both errors are joined.
        /// Other exception types from Delete propagate out of this method.
        /// </summary>
        private HttpResponseMessage ResponseTrtResponseCritical(ItemChange<Contato> item, Exception ex)
        {
            try
            {
                foreach (var end in ListEndereco)
                    _bizEndereco.Delete(end);

                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.Alert : StatusProcess.Critical;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (AggregateException sex)
            {
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.Alert : StatusProcess.Critical;
                item.ErrorMessage = ex.Message + sex.Message;
                item.StackTrace = ex.StackTrace + sex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
        /// <summary>
        /// Same rollback as the critical helper, but the status is always Alert because the cause
        /// is a business rule.
        /// </summary>
        private HttpResponseMessage ResponseTryResponse(ItemChange<Contato> item, BusinessException ex)
        {
            try
            {

                foreach (var end in ListEndereco)
                    _bizEndereco.Delete(end);

                item.StatusProcess = StatusProcess.Alert;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (AggregateException sex)
            {
                item.StatusProcess = StatusProcess.Alert;
                item.ErrorMessage = ex.Message + sex.Message;
                item.StackTrace = ex.StackTrace + sex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        /// <summary>
        /// Records that the item has been synchronised for its ChangeKind, so GetItensToSync can
        /// leave it out of later batches.
        /// </summary>
        [Route("SaveStatusAsync"), HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<Contato> item)
        {
            try
            {
                await Task.Run(() => _bizCoresSync.SetSincronize(item.EntityID, Classe.Default.Contato.ID, item.ChangeKind));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Alert;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                item.StatusProcess = StatusProcess.Critical;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        /// <summary>
        /// Deletes the contact by EntityID. Errors come back in the body with HTTP 200 rather than
        /// as an error status.
        /// </summary>
        [Route("DeleteAsync"), HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<Contato> item)
        {
            try
            {
                var biz = new ralmelio.biz.Contato { Credentials = AppExtentions.GetCredentials(User) };
                await Task.Run(() => biz.Delete(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.Alert;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A message containing "REFERENCE" marks the failure as Alert; any other
                // unexpected error is Critical.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.Alert : StatusProcess.Critical;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
    }
}
