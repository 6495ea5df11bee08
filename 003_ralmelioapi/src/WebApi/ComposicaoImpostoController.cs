/*
 * Exposes authorized POST endpoints that pass tax compositions to and from a sync process.
 * GetTakeAsync asks the shared CoreSync instance for pending changes of the TaxComposition class
 * and fills each change with its stored entity. SaveAsync turns the codes in an incoming change
 * into local IDs, checks the required references, then saves the composition and its items.
 * SaveStatusAsync records the sync outcome, and DeleteAsync removes a composition by ID. In the
 * three write endpoints, a failure is still answered with HTTP 200; the error goes into the
 * returned ItemChange's status, message and stack trace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using ralmelio.api.Models.Security;
using ralmelio.biz;
using ralmelio.data;
using ralmelio.data.infra;
using ralmelio.entities;
using ComposicaoImposto = ralmelio.biz.ComposicaoImposto;

namespace ralmelio.api.WebApi
{
    [RoutePrefix("ComposicaoImposto")]
    [Authorize]
    public class ComposicaoImpostoController : ApiController
    {
         /// <summary>
         /// Created once per controller instance and used by GetTakeAsync and SaveStatusAsync. The
         /// business objects in the other actions are built per request so they carry the caller's
         /// credentials.
         /// </summary>
         private readonly CoreSync<ComposticaoImposto>  _bizCoresSync;

        public ComposicaoImpostoController()
        {
            _bizCoresSync = new CoreSync<ComposticaoImposto>();
        }

        [Route("GetTakeAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigemDestino sync)
        {
            try
            {

                // Built per request with the current user's credentials, so the loads below run
                // for that user.
                var biz = new ComposicaoImposto
                {
                    Credentials = User.GetCredentials()
                };

                // Task.Run moves the synchronous lookup off the request thread. The class key
                // chooses which change list is read.
                var ItemChanges = await Task.Run(() => _bizCoresSync.GetItensToSync(sync, Classe.Get("TaxComposition")));

                foreach (var item in ItemChanges)
                {
                    // Each change comes with only an EntityID, so the full composition is loaded
                    // here. A change whose entity is not found keeps a null Entity and stays in
                    // the list passed to ToSync.
                    item.Entity = await Task.Run(() => biz.Get(item.EntityID));
                    if (item.Entity == null) continue;
                    // A null Itens is replaced with an empty list, so the receiver gets no items
                    // rather than null.
                    if (item.Entity.Itens == null) item.Entity.Itens = new List<ralmelio.entities.ItemComposicaoImposto>();
                }

                return Request.CreateResponse(
                    HttpStatusCode.OK, ItemChanges.ToSync());


            }
            catch (Exception ex)
            {
                // Unlike the write endpoints, a failure here returns 500 with only the exception
                // message.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        [LogRequestAndResponseHandler]
        [Route("SaveAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveAsync(ItemChange<ComposticaoImposto> item)
        {
            try
            {

                var biz = new ComposicaoImposto
                {
                    Credentials = User.GetCredentials()
                };
				
			   // Item rows are saved through this data-layer object directly, and only after the
			   // composition itself is saved.
			   var ItemComposicaoImpostoData = new ralmelio.data.ItemComposicaoImposto();
			    ItemComposicaoImpostoData.Credentials = User.GetCredentials();
				
				var Imposto = new ralmelio.biz.Imposto
				{
				    Credentials = User.GetCredentials()
				};
				
				// Remote codes are mapped to local IDs. For an optional reference, a code that
				// maps to Guid.Empty sets the reference to null instead of failing. So a
				// composition whose tax situation code is unknown locally is saved without a tax
				// situation.
				if (  item.Entity?.Alteracao?.SituacaoTributaria !=null && !string.IsNullOrWhiteSpace(item.Entity?.Alteracao?.SituacaoTributaria?.Codigo))
				{
				  item.Entity.Alteracao.SituacaoTributaria.ID =  Utils.GetEntityIdByCodeQuiet(item.Entity?.Alteracao?.SituacaoTributaria?.Codigo,"TaxSituation");
					
				  if (item.Entity.Alteracao.SituacaoTributaria.ID == Guid.Empty)
				     item.Entity.Alteracao.SituacaoTributaria = null;
				}
			  
			  
			    if (  item.Entity?.Alteracao?.CodigoFiscalOperacao != null  && !string.IsNullOrWhiteSpace(item.Entity?.Alteracao?.CodigoFiscalOperacao?.Codigo))
				{
				  item.Entity.Alteracao.CodigoFiscalOperacao.ID = Utils.GetEntityIdByCodeQuiet(item.Entity.Alteracao.CodigoFiscalOperacao.Codigo, "TaxCodeOperation");
					
				  if (item.Entity.Alteracao.CodigoFiscalOperacao.ID == Guid.Empty)
				     item.Entity.Alteracao.CodigoFiscalOperacao = null;
				}
			  
			    if (  item.Entity?.Criterios?.CodigoFiscalOperacao!=null && !string.IsNullOrWhiteSpace(item.Entity.Criterios?.CodigoFiscalOperacao?.Codigo) )
				{
				  item.Entity.Criterios.CodigoFiscalOperacao.ID =  Utils.GetEntityIdByCodeQuiet(item.Entity.Criterios.CodigoFiscalOperacao.Codigo, "TaxCodeOperation");
					
				  if (item.Entity.Criterios.CodigoFiscalOperacao.ID == Guid.Empty)
				     item.Entity.Criterios.CodigoFiscalOperacao = null;
				}
			  
			    if (  item.Entity?.Criterios?.Produto !=null && !string.IsNullOrWhiteSpace(item.Entity?.Criterios?.Produto?.Codigo)  )
				{
				  // Product, and later nature of operation and company, use GetIdByCodeQuiet with
				  // lowercase table names. The other references use GetEntityIdByCodeQuiet.
				  item.Entity.Criterios.Produto.ID =  Utils.GetIdByCodeQuiet(item.Entity.Criterios.Produto.Codigo,"product");
					
				  if (item.Entity.Criterios.Produto.ID == Guid.Empty)
				     item.Entity.Criterios.Produto = null;
				}

                // Nature of operation is the one required criterion. A missing or blank code stops
                // the save and is reported as a validation error.
                if (item.Entity?.Criterios?.NaturezaOperacao == null || string.IsNullOrWhiteSpace(item.Entity?.Criterios?.NaturezaOperacao.Codigo))
                    throw new BusinessException($"Exeção de imposto de codigo   {item.Entity.Codigo}  e id  {item.Entity.ID} está sem o codigo da   Natureza de Operação o mesmo é necessário para realizar a sincronização.!");

                if (!string.IsNullOrWhiteSpace(item.Entity?.Criterios?.NaturezaOperacao?.Codigo))
                {
                    // Unlike the optional references, a code that cannot be resolved here is an
                    // error and does not just drop the reference.
                    item.Entity.Criterios.NaturezaOperacao.ID =  Utils.GetIdByCodeQuiet(item.Entity.Criterios.NaturezaOperacao.Codigo, "taxoperation");

                    if (item.Entity?.Criterios?.NaturezaOperacao == null
                        || item.Entity?.Criterios?.NaturezaOperacao?.ID == null
                        || item.Entity?.Criterios?.NaturezaOperacao?.ID == Guid.Empty)
                        throw new BusinessException($@"Natureza de operação de codigo {item.Entity.Criterios.NaturezaOperacao.Codigo} não foi encontrada na tabela taxoperation  para efetuar o processo  
                            de sincronizão de  imposto de codigo {item.Entity.Codigo} !");
                 }

                // The blank check reaches through Filial, so a Filial whose Empresa has no code is
                // left as sent.
                if (!string.IsNullOrWhiteSpace(item.Entity?.Criterios?.Filial?.Empresa?.Codigo))
				{
				  item.Entity.Criterios.Filial.Empresa.ID =  Utils.GetIdByCodeQuiet(item.Entity.Criterios.Filial.Empresa.Codigo,"businesspartner");
					
				  if (item.Entity.Criterios.Filial.Empresa.ID == Guid.Empty)
				     item.Entity.Criterios.Filial.Empresa = null;
				}
			  
			    if (  !string.IsNullOrWhiteSpace(item.Entity?.Criterios?.GrupoFiscalProduto?.Codigo))
				{
				  item.Entity.Criterios.GrupoFiscalProduto.ID =  Utils.GetEntityIdByCodeQuiet(item.Entity.Criterios.GrupoFiscalProduto.Codigo, "TaxGroupOfProduct");
					
				  if (item.Entity.Criterios.GrupoFiscalProduto.ID == Guid.Empty)
				     item.Entity.Criterios.GrupoFiscalProduto = null;
				}
			  
			    if (  !string.IsNullOrWhiteSpace(item.Entity?.Criterios?.GrupoFiscalEmpresa?.Codigo) )
				{
				  item.Entity.Criterios.GrupoFiscalEmpresa.ID =  Utils.GetEntityIdByCodeQuiet(item.Entity.Criterios.GrupoFiscalEmpresa.Codigo, "TaxGroupOfPartner");
					
				  if (item.Entity.Criterios.GrupoFiscalEmpresa.ID == Guid.Empty)
				     item.Entity.Criterios.GrupoFiscalEmpresa = null;
				}
			  
			    if (  !string.IsNullOrWhiteSpace(item.Entity?.Criterios?.OrigemTributo?.Codigo))
				{
				  item.Entity.Criterios.OrigemTributo.ID =  Utils.GetEntityIdByCodeQuiet(item.Entity.Criterios.OrigemTributo.Codigo, "TaxOrigin");
					
				  if (item.Entity.Criterios.OrigemTributo.ID == Guid.Empty)
				     item.Entity.Criterios.OrigemTributo = null;
				}
				
				
				
				// Each item's tax is replaced by the first stored tax with the same code. A code
				// with no match aborts the request before the composition is saved, so the
				// composition is not written with a tax that cannot be found.
				if (item.Entity.Itens != null)
				{
				    foreach (var item1 in item.Entity.Itens)
				    {
					   var codigoImposto = item1.Imposto.Codigo;
					   item1.Imposto  = Imposto.GetAll(null,new ralmelio.entities.Imposto() { Codigo = codigoImposto }, null).FirstOrDefault();
						   if (item1.Imposto == null)
							throw new BusinessException($@"Imposto de código {codigoImposto} não foi encontrado.");
				     }
				}
				
				
				// The composition is saved first because every item row needs the saved
				// composition's ID as its parent.
				var composcaoTributoSave = await Task.Run(() => biz.Save(item.Entity));
				
				if (item.Entity.Itens != null)
				{

					foreach (var item2 in item.Entity?.Itens)
						{
							
							// Parent and tax are rebuilt as ID-only references. The tax code read
							// here belongs to the entity that GetAll returned above.
							item2.ComposicaoImposto = new ComposticaoImposto() {ID = composcaoTributoSave.ID};

							item2.Imposto = new ralmelio.entities.Imposto() { ID = Utils.GetEntityIdByCodeQuiet(item2?.Imposto?.Codigo, "Tax")}; 

							// These checks run for each item after the composition save. Items
							// earlier in the list have already gone to Save when a later item
							// fails.
							if (item2.Imposto.ID == Guid.Empty)
							throw new BusinessException($"Aguardando registros da tabela Tax de codigo {item.Entity.Codigo}  para continuar processo !");

							if (item2.ComposicaoImposto.ID == Guid.Empty)
							throw new BusinessException($"Aguardando registros da tabela TaxComposition de codigo {item.Entity.Codigo}  para continuar processo !");
							
							ItemComposicaoImpostoData.Save(item2);
						}
				}
				
				
				// The response carries the saved composition and the class key, so the caller gets
				// the stored state back.
				item.Entity = composcaoTributoSave;
				item.ClassID = Classe.Get("TaxComposition");
							
				return Request.CreateResponse(HttpStatusCode.OK, item);

            }

            catch (BusinessException ex)
            {
                // A business rule failure is returned as a validation error with HTTP 200, so the
                // caller reads the outcome from the item.
                item.StatusProcess = StatusProcess.ErrorValidacao;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(
                    HttpStatusCode.OK, item);
            }

            catch (Exception ex)
            {
				     // A message containing FOREIGN KEY is classed as a validation error; any
				     // other exception is a general error.
				     item.StatusProcess = ex.Message.Contains("FOREIGN KEY") ? StatusProcess.ErrorValidacao : StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;


                return Request.CreateResponse(
                    HttpStatusCode.OK, item);
            }
        }

        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<ComposticaoImposto> item)
        {
            try
            {
                // Records the item's sync result through the shared CoreSync instance.
                await Task.Run(() => _bizCoresSync.SetSincronize(item));
                return Request.CreateResponse(HttpStatusCode.OK, item);

            }
            catch (BusinessException ex)
            {
                item.StatusProcess = StatusProcess.ErrorValidacao;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(
                    HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                item.StatusProcess = StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(
                    HttpStatusCode.OK, item);

            }
        }

        [Route("DeleteAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> DeleteAsync(ItemChange<ComposticaoImposto> item)
        {
            try
            {
                var biz = new ComposicaoImposto
                {
                    Credentials = User.GetCredentials()
                };
			  
                // Only EntityID is used here; any entity data in the payload plays no part in the
                // delete.
                await Task.Run(() => biz.Delete(item.EntityID));
                return Request.CreateResponse(HttpStatusCode.OK, item);

            }

            catch (BusinessException ex)
            {

                item.StatusProcess = StatusProcess.ErrorValidacao;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(
                    HttpStatusCode.OK, item);
            }

            catch (Exception ex)
            {
                // A message containing REFERENCE is classed as a validation error, the same way
                // the save endpoint treats FOREIGN KEY; any other exception is a general error.
                item.StatusProcess = ex.Message.Contains("REFERENCE") ? StatusProcess.ErrorValidacao : StatusProcess.Error;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;

                return Request.CreateResponse(
                    HttpStatusCode.OK, item);
            }
        }

    }
}
