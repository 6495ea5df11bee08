/*
 * Exposes authorized POST endpoints that move tax-composition records between a sync queue and the
 * local business layer. GetTakeAsync reads a batch of pending changes from the shared CoreSync
 * tracker and fills each one with the stored entity and its items. SaveStatusAsync reports back to
 * that same tracker under the same "TaxComposition" class key. SaveAsync turns each incoming
 * reference code into a local ID, saves the composition header and then saves its items.
 * DeleteAsync removes a composition by entity ID. Apart from GetTakeAsync, failures come back as
 * HTTP 200 with the error recorded on the returned ItemChange.
 */
using ralmelio.apiposnativo.Models.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.entities;

namespace ralmelio.apiposnativo.WebApi
{

    [RoutePrefix("ComposicaoImposto")]
    [Authorize]
    public class ComposicaoImpostoController : ApiController
    {
        /// <summary>
        /// Sync tracker read by GetTakeAsync and updated by SaveStatusAsync; both use the
        /// "TaxComposition" class key.
        /// </summary>
        private readonly CoreSync<ComposticaoImposto> _bizCoresSync;
        public ComposicaoImpostoController()
        {
            _bizCoresSync = new CoreSync<ComposticaoImposto>();
        }

        /// <summary>
        /// Returns pending changes, each with its current entity and item list, serialized through
        /// ToSync. Any failure returns HTTP 500 with only the exception message.
        /// </summary>
        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigem sync)
        {
            try
            {

                var biz = new ralmelio.biz.ComposicaoImposto();
                biz.Credentials = User.GetCredentials();
                // When RegistrosPacote is null the batch size is 100. The synchronous business
                // calls run on the thread pool through Task.Run.
                var items = await Task.Run(() => _bizCoresSync.GetItensToSync(Classe.Get("TaxComposition"), sync.RegistrosPacote ?? 100));

                foreach (var item in items)
                {
                    // When Get returns null, such as for a record that no longer exists locally,
                    // the change is still returned but without an entity or items.
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));
                    if (item.Entity != null)
                    {
                        if (item.Entity.Itens == null)
                        {
                            item.Entity.Itens = new List<ralmelio.entities.ItemComposicaoImposto>();
                        }
                        item.Entity.Itens = await Task.Run(() => biz.GetItemComposicaoImposto(item.EntityID));

                    }

                }

                return Request.CreateResponse(HttpStatusCode.OK, items.ToSync());

            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        /// <summary>
        /// Saves one incoming composition. Every reference code is resolved to a local ID before
        /// the header is saved, and the header is saved before its items.
        /// </summary>
        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<ralmelio.entities.ComposticaoImposto> item)
        {
            try
            {
                var biz = new ralmelio.biz.ComposicaoImposto();
                biz.Credentials = User.GetCredentials();
                var bizitemcaixa = new ralmelio.data.ItemComposicaoImposto();
                bizitemcaixa.Credentials = User.GetCredentials();


                // Each reference below follows the same rule. Its ID is looked up by code, and a
                // result of Guid.Empty means no match. For example, a SituacaoTributaria whose
                // code is unknown gets Guid.Empty, and the reference is set to null so the save
                // goes ahead without it.
                if (item.Entity?.Alteracao?.SituacaoTributaria != null)
                {
                    item.Entity.Alteracao.SituacaoTributaria.ID = data.infra.Utils.GetIdByCodeIsNull(item.Entity.Alteracao.SituacaoTributaria.Codigo, "TaxSituation");
                    if (item.Entity.Alteracao.SituacaoTributaria.ID == Guid.Empty)
                        item.Entity.Alteracao.SituacaoTributaria = null;


                }


                if (item.Entity?.Alteracao?.CodigoFiscalOperacao != null)
                {
                    item.Entity.Alteracao.CodigoFiscalOperacao.ID = data.infra.Utils.GetIdByCodeIsNull(item.Entity.Alteracao.CodigoFiscalOperacao.Codigo, "TaxCodeOperation");
                    if (item.Entity.Alteracao.CodigoFiscalOperacao.ID == Guid.Empty)
                        item.Entity.Alteracao.CodigoFiscalOperacao = null;


                }


                if (item.Entity?.Criterios?.CodigoFiscalOperacao != null)
                {
                    item.Entity.Criterios.CodigoFiscalOperacao.ID = data.infra.Utils.GetIdByCodeIsNull(item.Entity.Criterios.CodigoFiscalOperacao.Codigo, "TaxCodeOperation");
                    if (item.Entity.Criterios.CodigoFiscalOperacao.ID == Guid.Empty)
                        item.Entity.Criterios.CodigoFiscalOperacao = null;


                }


                if (item.Entity?.Criterios?.Produto != null)
                {
                    item.Entity.Criterios.Produto.ID = data.infra.Utils.GetIdByCodeIsNull(item.Entity.Criterios.Produto.Codigo, "product", Classe.Get("product"));
                    if (item.Entity.Criterios.Produto.ID == Guid.Empty)
                        item.Entity.Criterios.Produto = null;


                }


                // Without a NaturezaOperacao criterion, nothing is resolved further or saved. The
                // item comes back unchanged with HTTP 200 and no error status.
                if (item.Entity?.Criterios?.NaturezaOperacao == null)
                {
                    return Request.CreateResponse(HttpStatusCode.OK, item);
                }

                if (item.Entity?.Criterios?.NaturezaOperacao != null)
                {
                    item.Entity.Criterios.NaturezaOperacao.ID = data.infra.Utils.GetIdByCodeIsNull(item.Entity.Criterios.NaturezaOperacao.Codigo, "taxoperation", Classe.Get("taxoperation"));
                }

                // Only the Empresa under Filial is resolved; the Filial object itself is passed on
                // as received.
                if (item.Entity?.Criterios?.Filial?.Empresa != null)
                {
                    item.Entity.Criterios.Filial.Empresa.ID = data.infra.Utils.GetIdByCodeIsNull(item.Entity.Criterios.Filial.Empresa.Codigo, "businesspartner", Classe.Get("businesspartner"));
                    if (item.Entity.Criterios.Filial.Empresa.ID == Guid.Empty)
                        item.Entity.Criterios.Filial.Empresa = null;


                }




                if (item.Entity?.Criterios?.GrupoFiscalProduto != null)
                {
                    item.Entity.Criterios.GrupoFiscalProduto.ID = data.infra.Utils.GetIdByCodeIsNull(item.Entity.Criterios.GrupoFiscalProduto.Codigo, "TaxGroupOfProduct");
                    if (item.Entity.Criterios.GrupoFiscalProduto.ID == Guid.Empty)
                        item.Entity.Criterios.GrupoFiscalProduto = null;


                }

                if (item.Entity?.Criterios?.GrupoFiscalEmpresa != null)
                {
                    item.Entity.Criterios.GrupoFiscalEmpresa.ID = data.infra.Utils.GetIdByCodeIsNull(item.Entity.Criterios.GrupoFiscalEmpresa.Codigo, "TaxGroupOfPartner");
                    if (item.Entity.Criterios.GrupoFiscalEmpresa.ID == Guid.Empty)
                        item.Entity.Criterios.GrupoFiscalEmpresa = null;


                }

                if (item.Entity?.Criterios?.OrigemTributo != null)
                {
                    item.Entity.Criterios.OrigemTributo.ID = data.infra.Utils.GetIdByCodeIsNull(item.Entity.Criterios.OrigemTributo.Codigo, "TaxOrigin");
                    if (item.Entity.Criterios.OrigemTributo.ID == Guid.Empty)
                        item.Entity.Criterios.OrigemTributo = null;
                }

                // The entity returned by Save is kept in cl so the response carries the saved
                // version and not the incoming one.
                var entity = await Task.Run(() => biz.Save(item.Entity));
                var cl = entity;
                // A null Itens list means no items are saved, and only the header is stored.
                foreach (var iitens in item.Entity?.Itens ?? new List<ralmelio.entities.ItemComposicaoImposto>())
                {
                    // The parent ID is looked up by the composition's code, after the header save,
                    // so the lookup can find the header that was just written.
                    iitens.ComposicaoImposto = new ComposticaoImposto() { ID = data.infra.Utils.GetIdByCodeIsNull(item.Entity.Codigo, "TaxComposition", Classe.Get("TaxComposition")) };
                    iitens.Imposto = new ralmelio.entities.Imposto() { ID = data.infra.Utils.GetIdByCodeIsNull(iitens.Imposto.Codigo, "Tax") };
                    if (iitens.Imposto.ID == Guid.Empty)
                    {
                        // Throwing here ends the loop. The header and any items saved before this
                        // point stay saved, and the catch marks the change as a BusinessError.
                        throw new BusinessException($"Aguardando registros da tabela Tax de codigo {item.Entity.Codigo}  para continuar processo !");
                    }
                    if (iitens.ComposicaoImposto.ID == Guid.Empty)
                    {
                        throw new BusinessException($"Aguardando registros da tabela TaxComposition de codigo {item.Entity.Codigo}  para continuar processo !");
                    }


                    // Unlike the other business calls, each item is saved synchronously on the
                    // request thread.
                    bizitemcaixa.Save(iitens);
                }

                item.Entity = cl;

                // The response carries the TaxComposition class ID so the caller can tell which
                // table the change belongs to.
                item.ClassID = Classe.Get("TaxComposition");
                return Request.CreateResponse(HttpStatusCode.OK, item);


            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.BusinessError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Messages containing "FOREIGN KEY" count as BusinessError; every other failure
                // counts as ProcessError. Both still return HTTP 200.
                item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.BusinessError : StatusProcess.ProcessError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }

        }

        /// <summary>
        /// Reports one processed change back to the sync tracker. GetTakeAsync reads from the same
        /// tracker, and errors are recorded on the returned item.
        /// </summary>
        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<ralmelio.entities.ComposticaoImposto> item)
        {
            try
            {
                // Sends the entity ID, the TaxComposition class and the change kind from the
                // request to SetSincronize.
                await Task.Run(() => _bizCoresSync.SetSincronize(item.EntityID, Classe.Get("TaxComposition"), item.ChangeKind));
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.BusinessError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Unlike the other endpoints, any exception that is not a BusinessException is
                // always recorded as ProcessError, whatever its message.
                item.StatusProcess = StatusProcess.ProcessError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }


        /// <summary>
        /// Deletes the composition with the change's EntityID through the business layer and echoes
        /// the change back.
        /// </summary>
        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<ralmelio.entities.ComposticaoImposto> item)
        {
            try
            {
                var biz = new ralmelio.biz.ComposicaoImposto();
                biz.Credentials = User.GetCredentials();
                await Task.Run(() => biz.Delete(item.EntityID));

                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.BusinessError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Messages containing "REFERENCE" count as BusinessError; every other failure
                // counts as ProcessError, still with HTTP 200.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.BusinessError : StatusProcess.ProcessError;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }

    }
}
