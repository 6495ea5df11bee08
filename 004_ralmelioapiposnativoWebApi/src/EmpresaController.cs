/*
 * Serves authorized HTTP POST endpoints that synchronize business partners (Empresa) between a
 * sync queue and the data layer: fetch pending items, save one partner or a batch, record the sync
 * status, and delete. A save loads the partner's stored addresses and merges each incoming
 * billing, delivery and simple address into the stored record, or saves it unlinked when none is
 * stored. It then resolves codes to IDs, saves the partner, and relinks the addresses to the
 * partner ID before saving special commissions. The save methods and the error helpers share
 * _bizEndereco and ListEndereco, so a helper can only run after a save has assigned _bizEndereco.
 * Failures are mostly returned as HTTP 200, with StatusProcess, ErrorMessage and StackTrace
 * written into the item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.data.infra;
using ralmelio.entities;

using Empresa = ralmelio.entities.Empresa;
using Terminal = ralmelio.entities.Terminal;
using ralmelio.apiposnativo.Models.Security;

namespace ralmelio.apiposnativo.WebApi
{
    /// <summary>
    /// Every action builds its business and data objects from scratch with the caller's credentials
    /// from User.GetCredentials(), so no data-layer object except the sync core outlives a single
    /// call.
    /// </summary>
    [RoutePrefix("Empresa")]
    [Authorize]
    public class EmpresaController : ApiController
    {
        /// <summary>
        /// Reassigned at the start of each batch item and of SaveAsync. The four error helpers
        /// delete through it, so calling them before a save method has assigned it would
        /// dereference null.
        /// </summary>
        private ralmelio.data.Endereco _bizEndereco;

        #region Obter Itens sincronizar

        /// <summary>
        /// Returns pending business-partner sync items with their current entity loaded, shaped by
        /// ToSync for the client.
        /// </summary>
        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigem sync)
        {
            try
            {
                var biz = new ralmelio.biz.Empresa()
                {
                    Credentials = User.GetCredentials(),
                };

                // RegistrosPacote is passed as the batch size, and 100 is used when the client
                // sent null.
                var retorno = await Task.Run(() => _bizCoresSync.GetItensToSync(Classe.Get("BusinessPartner"), sync.RegistrosPacote ?? 100));

                foreach (var item in retorno)
                {
                    // Each entity is loaded by its own awaited Get call, one after another, so a
                    // batch of N items makes N sequential lookups.
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));
                }
                // The queue items themselves are mutated by the loop above, so ToSync sees each
                // one with Entity filled in.
                return Request.CreateResponse(HttpStatusCode.OK, retorno.ToSync());
            }
            catch (Exception ex)
            {
                // Unlike the other endpoints, this one reports failure as HTTP 500 whose body is
                // only the exception message, not an item with a status.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        #endregion Obter Itens sincronizar

        #region Salvar itens

        /// <summary>
        /// Processes each item independently: a failure on one item is recorded on that item, and
        /// the loop continues with the next.
        /// </summary>
        [Route("SaveListAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsyncList(List<ItemChange<ralmelio.entities.Empresa>> lst)
        {
            // Collects each processed item, but the response at the end of the method is built
            // from lst, not from this list.
            var itensSync = new List<ItemChange<ralmelio.entities.Empresa>>();
            foreach (var item in lst)
            {
                try
                {
                    var biz = new ralmelio.biz.Empresa()
                    {
                        Credentials = User.GetCredentials(),
                    };
                    _bizEndereco = new ralmelio.data.Endereco()
                    {
                        Credentials = User.GetCredentials(),
                    };

                    // Cleared for each item so that the error helpers delete only the addresses
                    // created for the current partner, not those of partners saved earlier in the
                    // same batch.
                    ListEndereco.Clear();
                    // The partner's ID is passed as the fourth argument, and the lookups below
                    // take the first stored address of each type: Unknow for billing, Entrega for
                    // delivery and Simples for the office address. A null item.Entity throws here
                    // and ends in the generic catch as Error.
                    var lstEndereco = _bizEndereco.GetAll("", null, null, item.Entity.ID).ToList();
                    // A stored Unknow address makes the code below update that record instead of
                    // creating a new billing address.
                    var enderecoRemove = lstEndereco.FirstOrDefault(a => a.Tipo == EnderecoTipo.Unknow);


                    // Terminal IDs are resolved from their code in the "cashregister" scope, keyed
                    // by the partner ID as a string; a null Filial or Terminais yields an empty
                    // sequence and no lookups.
                    foreach (var terminal in item.Entity.Filial?.Terminais ?? Enumerable.Empty<Terminal>())
                    {
                        terminal.ID = Utils.GetIdByCodeIsNull(terminal.Codigo, "cashregister", item.Entity.ID.ToString());
                    }
                    // Trata se foi passado o endereço de cobrança (endereço unknow)
                    if (enderecoRemove == null)
                    {
                        // A new billing address is saved only when one was sent and it has a first
                        // line; otherwise nothing is created and nothing is recorded for deletion.
                        if (item.Entity.EnderecoCobranca?.ID != null && item.Entity.EnderecoCobranca.Linha1 != null)
                        {
                            item.Entity.EnderecoCobranca.ModificadoPorID = item.Entity.ModificadoPor.ID;
                            if (item.Entity.EnderecoCobranca.Empresa == null)
                                item.Entity.EnderecoCobranca.Empresa = new ralmelio.entities.Empresa { ID = Guid.Empty };
                            // The address is first saved unlinked, with Empresa.ID set to
                            // Guid.Empty whatever the client sent. The link is written only after
                            // the partner is saved, where the ID is set to item.EntityID and the
                            // address is saved again.
                            item.Entity.EnderecoCobranca.Empresa.ID = Guid.Empty;
                            _bizEndereco.Save(item.Entity.EnderecoCobranca);
                            // Recorded so that the error handlers can delete addresses created
                            // for this partner.
                            ListEndereco.Add(item.Entity.EnderecoCobranca.ID);
                        }
                    }
                    else
                    {
                        // Only the listed fields are copied onto the stored record, and the stored
                        // record keeps its own ID; Cidade and Estado on both records must be
                        // non-null or the copy throws.
                        if (item.Entity.EnderecoCobranca?.ID != null)
                        {
                            enderecoRemove.Bairro = item.Entity.EnderecoCobranca.Bairro;
                            enderecoRemove.Cep = item.Entity.EnderecoCobranca.Cep;
                            enderecoRemove.Cidade.Nome = item.Entity.EnderecoCobranca.Cidade.Nome;
                            enderecoRemove.Estado.Sigla = item.Entity.EnderecoCobranca.Estado.Sigla;
                            enderecoRemove.Linha1 = item.Entity.EnderecoCobranca.Linha1;
                            enderecoRemove.Linha2 = item.Entity.EnderecoCobranca.Linha2;
                            enderecoRemove.Linha3 = item.Entity.EnderecoCobranca.Linha3;
                            enderecoRemove.ModificadoPorID = item.Entity.ModificadoPor.ID;
                            _bizEndereco.Save(enderecoRemove);
                        }
                        // The stored record replaces the incoming one even when no billing address
                        // was sent, so the relink after the partner save always acts on the stored
                        // record.
                        item.Entity.EnderecoCobranca = enderecoRemove;
                    }

                    // Trata se foi passado o endereço de entrega
                    var enderecoEntregaObj = lstEndereco.FirstOrDefault(a => a.Tipo == EnderecoTipo.Entrega);
                    // Mirrors the billing branch for the delivery address: create it unlinked when
                    // none is stored, otherwise copy the fields onto the stored Entrega record and
                    // use that.
                    if (enderecoEntregaObj == null)
                    {
                        if (item.Entity.EnderecoEntrega?.ID != null && item.Entity.EnderecoEntrega.Linha1 != null)
                        {
                            item.Entity.EnderecoEntrega.ModificadoPorID = item.Entity.ModificadoPor.ID;
                            if (item.Entity.EnderecoEntrega.Empresa == null)
                                item.Entity.EnderecoEntrega.Empresa = new ralmelio.entities.Empresa { ID = Guid.Empty };
                            item.Entity.EnderecoEntrega.Empresa.ID = Guid.Empty;
                            _bizEndereco.Save(item.Entity.EnderecoEntrega);
                            ListEndereco.Add(item.Entity.EnderecoEntrega.ID);
                        }

                    }
                    else
                    {
                        if (item.Entity.EnderecoEntrega?.ID != null)
                        {
                            enderecoEntregaObj.Bairro = item.Entity.EnderecoEntrega.Bairro;
                            enderecoEntregaObj.Cep = item.Entity.EnderecoEntrega.Cep;
                            enderecoEntregaObj.Cidade.Nome = item.Entity.EnderecoEntrega.Cidade.Nome;
                            enderecoEntregaObj.Estado.Sigla = item.Entity.EnderecoEntrega.Estado.Sigla;
                            enderecoEntregaObj.Linha1 = item.Entity.EnderecoEntrega.Linha1;
                            enderecoEntregaObj.Linha2 = item.Entity.EnderecoEntrega.Linha2;
                            enderecoEntregaObj.Linha3 = item.Entity.EnderecoEntrega.Linha3;
                            enderecoEntregaObj.ModificadoPorID = item.Entity.ModificadoPor.ID;
                            _bizEndereco.Save(enderecoEntregaObj);
                        }
                        item.Entity.EnderecoEntrega = enderecoEntregaObj;
                    }

                    // Only one Simples address is kept per partner: an incoming Simples is merged
                    // into the stored one rather than added beside it.
                    var enderecoSimple = lstEndereco.FirstOrDefault(a => a.Tipo == EnderecoTipo.Simples);
                    // Não existe endereço de escritorio no dataabase
                    if (enderecoSimple == null)
                    {
                        // With no stored Simples, every incoming address is saved unlinked,
                        // whatever its type. A null Enderecos list, or an address with a null
                        // Empresa, throws here and the item ends as Error.
                        foreach (var enderecoItem in item.Entity.Enderecos)
                        {
                            enderecoItem.ModificadoPorID = item.Entity.ModificadoPor.ID;
                            enderecoItem.Empresa.ID = Guid.Empty;
                            _bizEndereco.Save(enderecoItem);
                        }
                    }
                    else if (item.Entity.Enderecos != null)
                    {
                        //remove os enderecos simples da lista para prevenir erros de multiplos enderecos
                        if (item.Entity.Enderecos.Any(a => a.Tipo == EnderecoTipo.Simples))
                        {
                            // Only the first incoming Simples address is merged. Example: incoming
                            // [Simples A, Simples B, Entrega C] with stored Simples S copies A's
                            // fields onto S; the RemoveAll below leaves [Entrega C], and S is
                            // appended after it, giving [Entrega C, S].
                            var enderecoSimpleItem = item.Entity.Enderecos.FirstOrDefault(a => a.Tipo == EnderecoTipo.Simples);
                            enderecoSimple.Bairro = enderecoSimpleItem.Bairro;
                            enderecoSimple.Cep = enderecoSimpleItem.Cep;
                            enderecoSimple.Cidade.Nome = enderecoSimpleItem.Cidade.Nome;
                            enderecoSimple.Estado.Sigla = enderecoSimpleItem.Estado.Sigla;
                            enderecoSimple.Linha1 = enderecoSimpleItem.Linha1;
                            enderecoSimple.Linha2 = enderecoSimpleItem.Linha2;
                            enderecoSimple.Linha3 = enderecoSimpleItem.Linha3;
                            enderecoSimple.ModificadoPorID = item.Entity.ModificadoPor.ID;
                            item.Entity.Enderecos.RemoveAll(a => a.Tipo == EnderecoTipo.Simples);
                        }
                    }
                    // The stored Simples record goes back into the list, when one was sent, even
                    // if it carried none, so that it is relinked after the partner is saved.
                    if (enderecoSimple != null)
                        item.Entity.Enderecos?.Add(enderecoSimple);

                    // Representative and carrier lookups and, later, special commissions run only
                    // when Cliente.Ativo is set; a null Cliente throws here.
                    if (item.Entity.Cliente.Ativo != null)
                    {
                        if (item.Entity.Cliente.Representante?.Empresa != null)
                        {
                            // representante
                            item.Entity.Cliente.Representante.Empresa.ID = Utils.GetIdByCodeIsNull(item.Entity.Cliente.Representante.Empresa.Codigo, "businesspartner", Classe.Get("businesspartner"));
                            // The partner's own representative is resolved only inside the block
                            // for the client's representative, so it is skipped when the client
                            // has no representative partner.
                            if (item.Entity.Representante?.Empresa != null)
                                item.Entity.Representante.Empresa.ID = Utils.GetIdByCodeIsNull(item.Entity.Representante.Empresa.Codigo, "businesspartner",
                                    Classe.Get("businesspartner"));

                            // A lookup that returns Guid.Empty drops the reference, so the partner
                            // is saved without that link instead of carrying an empty ID.
                            if (item.Entity.Cliente.Representante.Empresa.ID == Guid.Empty)
                            {
                                item.Entity.Cliente.Representante.Empresa = null;
                            }

                            //transportadora
                            if (item.Entity.Cliente.Transportadora?.Empresa != null)
                            {
                                item.Entity.Cliente.Transportadora.Empresa.ID = Utils.GetIdByCodeIsNull(item.Entity.Cliente.Transportadora.Empresa.Codigo, "Contact",
                                    Classe.Get("Contact"));
                                if (item.Entity.Cliente.Transportadora.Empresa.ID == Guid.Empty)
                                {
                                    item.Entity.Cliente.Transportadora.Empresa = null;
                                }
                            }
                        }
                    }
                    // The partner tax group is resolved with the two-argument lookup and is
                    // dropped when nothing is found.
                    item.Entity.Fisco.GrupoFiscalEmpresa.ID = Utils.GetIdByCodeIsNull(item.Entity.Fisco.GrupoFiscalEmpresa.Codigo, "TaxGroupOfPartner");
                    if (item.Entity.Fisco.GrupoFiscalEmpresa.ID == Guid.Empty)
                    {
                        item.Entity.Fisco.GrupoFiscalEmpresa = null;
                    }

                    // The tax composition group is resolved, but it is kept even when the lookup
                    // returns Guid.Empty.
                    item.Entity.Fisco.GrupoComposicaoImposto.ID = Utils.GetIdByCodeIsNull(item.Entity.Fisco.GrupoComposicaoImposto.Codigo, "TaxCompositionGroup", Classe.Get("TaxCompositionGroup"));

                    // The saved partner returned here becomes the item's entity, and its ID is the
                    // one used to link the commissions.
                    var result = await Task.Run(() => biz.Save(item.Entity));
                    // Addresses are relinked with item.EntityID from the sync envelope, while the
                    // commissions below use result.ID from the save.
                    if (item.Entity.EnderecoEntrega?.Empresa != null) item.Entity.EnderecoEntrega.Empresa.ID = item.EntityID;
                    if (item.Entity.EnderecoCobranca?.Empresa != null) item.Entity.EnderecoCobranca.Empresa.ID = item.EntityID;
                    var enderecoSave = item.Entity.Enderecos?.FirstOrDefault(a => a.Tipo == EnderecoTipo.Simples);
                    // When the list has no Simples address, enderecoSave is null and nothing is
                    // relinked through it.
                    if (enderecoSave != null) enderecoSave.Empresa.ID = item.EntityID;
                    // The billing and delivery addresses are saved a second time, now linked, when
                    // they have an Empresa; the ones created above always do, because it was set
                    // before the first save.
                    if (item.Entity.EnderecoCobranca?.Empresa != null)
                    {
                        _bizEndereco.Save(item.Entity.EnderecoCobranca);
                    }
                    if (item.Entity.EnderecoEntrega?.Empresa != null)
                    {
                        _bizEndereco.Save(item.Entity.EnderecoEntrega);
                    }
                    if (enderecoSave != null) _bizEndereco.Save(enderecoSave);

                    // A null ComissoesEspeciais list is treated as empty. Each commission must
                    // have a Cliente with an Empresa, because its ID is overwritten with the saved
                    // partner's ID before the save.
                    if (item.Entity.Cliente.Ativo != null)
                    {
                        var apiComissao = new ralmelio.data.ComissaoEspecial
                        {
                            Credentials = User.GetCredentials(),
                        };
                        foreach (var comissao in item.Entity?.Cliente?.ComissoesEspeciais ?? new List<ralmelio.entities.ComissaoEspecial>())
                        {
                            comissao.Cliente.Empresa.ID = result.ID;
                            apiComissao.Save(comissao);
                        }
                    }

                    // The saved partner replaces the incoming entity and the class is set, so the
                    // client receives the stored state of the partner.
                    item.Entity = result;
                    item.ClassID = Classe.Get("BusinessPartner");
                    itensSync.Add(item);
                }
                catch (BusinessException bex)
                {
                    // A business rule failure is always Rejected, so the client can tell it apart
                    // from a technical Error.
                    item.StatusProcess = StatusProcess.Rejected;
                    item.ErrorMessage = bex.Message;
                    item.StackTrace = bex.StackTrace;
                    itensSync.Add(item);

                    // The helper deletes every address recorded in ListEndereco for this item,
                    // then writes the rejection fields onto the item again.
                    itensSync.Add(ResponseTryResponseItem(item, bex));
                }
                catch (Exception ex)
                {
                    // The message is matched by substring: any message containing "FOREIGN KEY"
                    // counts as Rejected, and every other exception counts as Error.
                    item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.Rejected : StatusProcess.Error;
                    item.ErrorMessage = ex.Message;
                    item.StackTrace = ex.StackTrace;
                    // This deletes the addresses created for this partner before the failure and
                    // may append a delete error's text to the message.
                    itensSync.Add(ResponseTrtResponseCriticalItem(item, ex));
                }
            }
            // Items in lst were mutated in place, so each one comes back with either its saved
            // entity or its status and error fields.
            return Request.CreateResponse(HttpStatusCode.OK, lst);
        }

        /// <summary>
        /// Saves a single partner with the same address merge as the batch, plus a Prepare step and
        /// fallbacks for the billing and delivery addresses after the save.
        /// </summary>
        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<Empresa> item)
        {
            try
            {
                var biz = new ralmelio.biz.Empresa()
                {
                    Credentials = User.GetCredentials(),
                };
                _bizEndereco = new ralmelio.data.Endereco()
                {
                    Credentials = User.GetCredentials(),
                };
                // ListEndereco is not cleared here, and the catch blocks below set the status
                // directly without calling the address-deleting helpers.
                var lstEndereco = _bizEndereco.GetAll("", null, null, item.Entity.ID).ToList();
                var enderecoRemove = lstEndereco.FirstOrDefault(a => a.Tipo == EnderecoTipo.Unknow);

                // Prepare runs on the entity before any code lookup, and only in this single-item
                // path.
                biz.Prepare(item.Entity);
                if (item.Entity.Filial?.Terminais != null)
                {
                    foreach (var terminal in (item.Entity.Filial?.Terminais))
                    {
                        terminal.ID = Utils.GetIdByCodeIsNull(terminal.Codigo, "cashregister", item.Entity.ID.ToString());
                    }
                }
                // Trata se foi passado o endereço de cobrança (endereço unknow)
                if (enderecoRemove == null)
                {
                    // Unlike the batch path, a billing address without a first line is still
                    // saved, and an existing Empresa on it is kept rather than reset to
                    // Guid.Empty.
                    if (item.Entity.EnderecoCobranca?.ID != null)
                    {
                        item.Entity.EnderecoCobranca.ModificadoPorID = item.Entity.ModificadoPor.ID;
                        if (item.Entity.EnderecoCobranca.Empresa == null)
                            item.Entity.EnderecoCobranca.Empresa = new ralmelio.entities.Empresa { ID = Guid.Empty };
                        _bizEndereco.Save(item.Entity.EnderecoCobranca);
                        ListEndereco.Add(item.Entity.EnderecoCobranca.ID);
                    }
                }
                else
                {
                    if (item.Entity.EnderecoCobranca?.ID != null)
                    {
                        enderecoRemove.Bairro = item.Entity.EnderecoCobranca.Bairro;
                        enderecoRemove.Cep = item.Entity.EnderecoCobranca.Cep;
                        enderecoRemove.Cidade.Nome = item.Entity.EnderecoCobranca.Cidade.Nome;
                        enderecoRemove.Estado.Sigla = item.Entity.EnderecoCobranca.Estado.Sigla;
                        enderecoRemove.Linha1 = item.Entity.EnderecoCobranca.Linha1;
                        enderecoRemove.Linha2 = item.Entity.EnderecoCobranca.Linha2;
                        enderecoRemove.Linha3 = item.Entity.EnderecoCobranca.Linha3;
                        enderecoRemove.ModificadoPorID = item.Entity.ModificadoPor.ID;
                        _bizEndereco.Save(enderecoRemove);
                        ListEndereco.Add(item.Entity.EnderecoCobranca.ID);
                    }
                    item.Entity.EnderecoCobranca = enderecoRemove;
                }

                // Trata se foi passado o endereço de entrega
                var enderecoEntregaObj = lstEndereco.FirstOrDefault(a => a.Tipo == EnderecoTipo.Entrega);
                if (enderecoEntregaObj == null)
                {
                    if (item.Entity.EnderecoEntrega?.ID != null)
                    {
                        item.Entity.EnderecoEntrega.ModificadoPorID = item.Entity.ModificadoPor.ID;
                        // The delivery address always gets a fresh Empresa with Guid.Empty,
                        // replacing any Empresa the client sent.
                        item.Entity.EnderecoEntrega.Empresa = new ralmelio.entities.Empresa { ID = Guid.Empty };
                        _bizEndereco.Save(item.Entity.EnderecoEntrega);
                        if (item.Entity.EnderecoCobranca != null)
                            ListEndereco.Add(item.Entity.EnderecoCobranca.ID);
                    }

                }
                else
                {
                    if (item.Entity.EnderecoEntrega?.ID != null)
                    {
                        enderecoEntregaObj.Bairro = item.Entity.EnderecoEntrega.Bairro;
                        enderecoEntregaObj.Cep = item.Entity.EnderecoEntrega.Cep;
                        enderecoEntregaObj.Cidade.Nome = item.Entity.EnderecoEntrega.Cidade.Nome;
                        enderecoEntregaObj.Estado.Sigla = item.Entity.EnderecoEntrega.Estado.Sigla;
                        enderecoEntregaObj.Linha1 = item.Entity.EnderecoEntrega.Linha1;
                        enderecoEntregaObj.Linha2 = item.Entity.EnderecoEntrega.Linha2;
                        enderecoEntregaObj.Linha3 = item.Entity.EnderecoEntrega.Linha3;
                        enderecoEntregaObj.ModificadoPorID = item.Entity.ModificadoPor.ID;
                        _bizEndereco.Save(enderecoEntregaObj);
                        if (item.Entity.EnderecoCobranca != null)
                            ListEndereco.Add(item.Entity.EnderecoCobranca.ID);
                    }
                    item.Entity.EnderecoEntrega = enderecoEntregaObj;
                }


                var enderecoSimple = lstEndereco.FirstOrDefault(a => a.Tipo == EnderecoTipo.Simples);
                // Não existe endereço de escritorio no dataabase
                if (enderecoSimple == null)
                {
                    foreach (var enderecoItem in item.Entity.Enderecos)
                    {
                        enderecoItem.ModificadoPorID = item.Entity.ModificadoPor.ID;
                        enderecoItem.Empresa.ID = Guid.Empty;
                        _bizEndereco.Save(enderecoItem);
                    }
                }
                else if (item.Entity.Enderecos != null)
                {
                    //remove os enderecos simples da lista para prevenir erros de multiplos enderecos
                    if (item.Entity.Enderecos.Any(a => a.Tipo == EnderecoTipo.Simples))
                    {
                        var enderecoSimpleItem = item.Entity.Enderecos.FirstOrDefault(a => a.Tipo == EnderecoTipo.Simples);
                        enderecoSimple.Bairro = enderecoSimpleItem.Bairro;
                        enderecoSimple.Cep = enderecoSimpleItem.Cep;
                        enderecoSimple.Cidade.Nome = enderecoSimpleItem.Cidade.Nome;
                        enderecoSimple.Estado.Sigla = enderecoSimpleItem.Estado.Sigla;
                        enderecoSimple.Linha1 = enderecoSimpleItem.Linha1;
                        enderecoSimple.Linha2 = enderecoSimpleItem.Linha2;
                        enderecoSimple.Linha3 = enderecoSimpleItem.Linha3;
                        enderecoSimple.ModificadoPorID = item.Entity.ModificadoPor.ID;
                        item.Entity.Enderecos.RemoveAll(a => a.Tipo == EnderecoTipo.Simples);
                    }
                }
                if (enderecoSimple != null)
                    item.Entity.Enderecos?.Add(enderecoSimple);

                if (item.Entity.Cliente.Ativo != null)
                {
                    if (item.Entity.Cliente.Representante?.Empresa != null)
                    {
                        // representante
                        if (item.Entity.Cliente?.Representante?.Empresa != null)
                        {
                            item.Entity.Cliente.Representante.Empresa.ID = Utils.GetIdByCodeIsNull(item.Entity.Cliente.Representante.Empresa.Codigo, "businesspartner", Classe.Get("businesspartner"));
                            if (item.Entity.Cliente.Representante.Empresa.ID == Guid.Empty)
                                item.Entity.Cliente.Representante.Empresa = null;
                        }
                        if (item.Entity.Representante?.Empresa != null)
                        {
                            item.Entity.Representante.Empresa.ID = Utils.GetIdByCodeIsNull(item.Entity.Representante.Empresa.Codigo, "businesspartner", Classe.Get("businesspartner"));
                            if (item.Entity.Cliente.Representante.Empresa?.ID == Guid.Empty)
                            {
                                item.Entity.Cliente.Representante.Empresa = null;
                            }
                        }
                        //transportadora
                        if (item.Entity.Cliente?.Transportadora?.Empresa != null)
                        {
                            item.Entity.Cliente.Transportadora.Empresa.ID = Utils.GetIdByCodeIsNull(item.Entity.Cliente.Transportadora.Empresa.Codigo, "Contact", Classe.Get("Contact"));
                            if (item.Entity.Cliente.Transportadora.Empresa.ID == Guid.Empty)
                            {
                                item.Entity.Cliente.Transportadora.Empresa = null;
                            }
                        }
                    }
                }
                item.Entity.Fisco.GrupoFiscalEmpresa.ID = Utils.GetIdByCodeIsNull(item.Entity.Fisco.GrupoFiscalEmpresa.Codigo, "TaxGroupOfPartner");
                if (item.Entity.Fisco.GrupoFiscalEmpresa.ID == Guid.Empty)
                {
                    item.Entity.Fisco.GrupoFiscalEmpresa = null;
                }

                item.Entity.Fisco.GrupoComposicaoImposto.ID = Utils.GetIdByCodeIsNull(item.Entity.Fisco.GrupoComposicaoImposto.Codigo, "TaxCompositionGroup", Classe.Get("TaxCompositionGroup"));

                var result = await Task.Run(() => biz.Save(item.Entity));
                // After the save, a missing delivery or billing address falls back to the first
                // Simples address. Example: with none stored or sent and Enderecos [Simples S],
                // both point to S, so S is relinked and saved at each of the two blocks below,
                // then again as enderecoSave.
                if (item.Entity.EnderecoEntrega == null)
                    item.Entity.EnderecoEntrega = item.Entity?.Enderecos?.FirstOrDefault(a => a.Tipo == EnderecoTipo.Simples);
                if (item.Entity.EnderecoCobranca == null)
                    item.Entity.EnderecoCobranca = item.Entity?.Enderecos?.FirstOrDefault(a => a.Tipo == EnderecoTipo.Simples);
                if (item.Entity.EnderecoEntrega != null)
                {
                    // Empresa must be non-null here; an address that came from the fallback with
                    // no Empresa throws, and the item ends as Error.
                    item.Entity.EnderecoEntrega.Empresa.ID = item.EntityID;
                    _bizEndereco.Save(item.Entity.EnderecoEntrega);
                }
                if (item.Entity.EnderecoCobranca != null)
                {
                    item.Entity.EnderecoCobranca.Empresa.ID = item.EntityID;
                    _bizEndereco.Save(item.Entity.EnderecoCobranca);
                }
                var enderecoSave = item.Entity.Enderecos?.FirstOrDefault(a => a.Tipo == EnderecoTipo.Simples);
                // With no Simples in the list, the first address of any type is relinked instead.
                // Example: Enderecos [Entrega E] makes E the address linked to the partner.
                if (enderecoSave == null && item.Entity?.Enderecos?.Count() > 0)
                {
                    enderecoSave = item.Entity.Enderecos?.FirstOrDefault();
                }
                if (enderecoSave != null)
                {
                    enderecoSave.Empresa.ID = item.EntityID;
                    _bizEndereco.Save(enderecoSave);
                }

                // Commissions are linked with result.ID from the save, the same as in the batch
                // path.
                if (item.Entity.Cliente.Ativo != null)
                {
                    var apiComissao = new ralmelio.data.ComissaoEspecial
                    {
                        Credentials = User.GetCredentials(),
                    };
                    if (item.Entity?.Cliente?.ComissoesEspeciais != null)
                    {
                        foreach (var comissao in item.Entity?.Cliente?.ComissoesEspeciais)
                        {
                            comissao.Cliente.Empresa.ID = result.ID;
                            apiComissao.Save(comissao);
                        }
                    }
                }

                item.Entity = result;
                item.ClassID = Classe.Get("BusinessPartner");

                // Success returns the item with the saved entity and the BusinessPartner class ID.
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException bex)
            {
                item.StatusProcess = StatusProcess.Rejected;
                item.ErrorMessage = bex.Message;
                item.StackTrace = bex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A message containing "FOREIGN KEY" counts as Rejected; any other failure counts
                // as Error, and both return HTTP 200.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.Rejected : StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        /// <summary>
        /// Deletes the addresses recorded in ListEndereco, then marks the item Error (Rejected for a
        /// "FOREIGN KEY" message) with the
        /// original exception. An exception from Delete is caught too, and its text is appended to
        /// the original.
        /// </summary>
        private ItemChange<Empresa> ResponseTrtResponseCriticalItem(ItemChange<Empresa> item, Exception ex)
        {
            try
            {
                foreach (var enderecoId in ListEndereco)
                {
                    _bizEndereco.Delete(enderecoId);
                }
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.Rejected : StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return item;
            }
            catch (Exception aex)
            {
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.Rejected : StatusProcess.Error;
                item.ErrorMessage = ex.Message + aex.Message;
                item.StackTrace = ex.StackTrace + aex.StackTrace;
                return item;
            }
        }

        /// <summary>
        /// Deletes the addresses recorded in ListEndereco and returns an HTTP 200 response with the
        /// item set to Error, whatever the message says. If a delete throws, its message and stack
        /// trace are appended to those of the original exception.
        /// </summary>
        private HttpResponseMessage ResponseTrtResponseCritical(ItemChange<Empresa> item, Exception ex)
        {
            try
            {
                foreach (var enderecoId in ListEndereco)
                {
                    _bizEndereco.Delete(enderecoId);
                }
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception aex)
            {
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = ex.Message + aex.Message;
                item.StackTrace = ex.StackTrace + aex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        /// <summary>
        /// Same cleanup for a business failure: the recorded addresses are deleted, the item is
        /// marked Rejected and returned. A delete failure is folded into the message and stack
        /// trace instead of being thrown.
        /// </summary>
        private ItemChange<Empresa> ResponseTryResponseItem(ItemChange<Empresa> item, BusinessException ex)
        {
            try
            {
                foreach (var enderecoId in ListEndereco)
                {
                    _bizEndereco.Delete(enderecoId);
                }
                item.StatusProcess = StatusProcess.Rejected;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return item;
            }
            catch (Exception aex)
            {
                item.StatusProcess = StatusProcess.Rejected;
                item.ErrorMessage = ex.Message + aex.Message;
                item.StackTrace = ex.StackTrace + aex.StackTrace;
                return item;
            }
        }

        /// <summary>
        /// Response-returning form of the business-failure cleanup: it deletes the recorded
        /// addresses and wraps the Rejected item in an HTTP 200 response.
        /// </summary>
        private HttpResponseMessage ResponseTryResponse(ItemChange<Empresa> item, BusinessException ex)
        {
            try
            {
                foreach (var enderecoId in ListEndereco)
                {
                    _bizEndereco.Delete(enderecoId);
                }
                item.StatusProcess = StatusProcess.Rejected;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception aex)
            {
                item.StatusProcess = StatusProcess.Rejected;
                item.ErrorMessage = ex.Message + aex.Message;
                item.StackTrace = ex.StackTrace + aex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        #endregion Salvar itens

        #region Salvar status
        /// <summary>
        /// IDs of addresses created for the partner being saved. The error helpers delete every ID in it.
        /// </summary>
        private List<Guid> ListEndereco { get; } = new List<Guid>();
        /// <summary>
        /// Records the sync outcome of a business partner; the item is returned as sent on success.
        /// </summary>
        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<ralmelio.entities.Empresa> item)
        {
            try
            {
                // The entity ID, the BusinessPartner class and the item's ChangeKind are passed to
                // the sync core together.
                await Task.Run(() => _bizCoresSync.SetSincronize(item.EntityID, Classe.Get("BusinessPartner"), item.ChangeKind));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException bex)
            {
                item.StatusProcess = StatusProcess.Rejected;
                item.ErrorMessage = bex.Message;
                item.StackTrace = bex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Here any non-business failure is Error, with no "FOREIGN KEY" check.
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
        #endregion Salvar status
        #region Delete itens

        /// <summary>
        /// Este método executa a exclusão da empresa no banco de dados.
        /// </summary>
        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<ralmelio.entities.Empresa> item)
        {
            // The result comes from a single Delete call by EntityID; the entity body of the item
            // is not read.
            try
            {
                //Cria uma instância do bizEmpresa e passa as credenciais do utilizador
                var biz = new ralmelio.biz.Empresa()
                {
                    Credentials = User.GetCredentials(),
                };

                // Delete do registo
                await Task.Run(() => biz.Delete(item.EntityID));

                //retorna sucesso
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException bex)
            {
                item.StatusProcess = StatusProcess.Rejected;
                item.ErrorMessage = bex.Message;
                item.StackTrace = bex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // A message containing "REFERENCE" counts as Rejected, meaning the partner is
                // still referenced; every other failure counts as Error.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.Rejected : StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;


                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

        #endregion Delete itens

        #region Construtor

        /// <summary>
        /// Created once per controller instance and shared by GetTakeAsync and SaveStatusAsync;
        /// unlike the other data objects, it is given no credentials in the shown code.
        /// </summary>
        private readonly CoreSync<ralmelio.entities.Empresa> _bizCoresSync;

        /// <summary>
        /// Only the sync core is built here; the business and address objects are created inside
        /// each action with the current user's credentials.
        /// </summary>
        public EmpresaController()
        {
            _bizCoresSync = new CoreSync<ralmelio.entities.Empresa>();
        }

        #endregion Construtor
    }
}
