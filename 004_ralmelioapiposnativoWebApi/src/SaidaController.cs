/*
 * Exposes POST endpoints under the "Saida" route prefix that an authorized client uses to sync
 * sale invoices. GetTakeAsync pulls a batch of pending changes from the CoreSync queue and loads
 * each entity with its Romaneio. SaveAsync resolves the SKU for each position, then either saves
 * the saida directly (return case) or turns it into a new Transito with its items and positions.
 * SaveStatusAsync marks a change as synchronized, and DeleteAsync removes an entity. Every biz
 * object gets the caller's credentials from User.GetCredentials(). The save, status and delete
 * endpoints report errors inside the returned ItemChange with HTTP 200 instead of an HTTP error
 * code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Threading.Tasks;
using ralmelio.apiposnativo.Models.Security;
using ralmelio.entities;
using ralmelio.data;
using ralmelio.biz;
using ItemTransito = ralmelio.entities.ItemTransito;
using PosicaoItemTransito = ralmelio.entities.PosicaoItemTransito;

namespace ralmelio.apiposnativo.WebApi
{
    /// <summary>
    /// Every action here needs an authorized user, because each one reads credentials from User to
    /// build its biz objects.
    /// </summary>
    [AuthorizeAttribute]
    [RoutePrefix("Saida")]
    public class SaidaController : ApiController
    {
        /// <summary>
        /// Sync queue access for the "SaleInvoice" class, shared by the pull and status actions of
        /// this controller instance.
        /// </summary>
        readonly CoreSync<entities.Saida> _bizCoresSync;

        public SaidaController() : base()
        {
            _bizCoresSync = new CoreSync<entities.Saida>();
        }

        #region Sinconiza Itens Enviados
        /// <summary>
        /// Full route is POST Saida/GetTakeAsync, and the body gives the batch size.
        /// </summary>
        [Route("GetTakeAsync")]
        [HttpPost]
        public async  Task<HttpResponseMessage> GetTakeAsync(ServicoIntegracaoOrigem sync)
        {
            try
            {                
                var biz = new ralmelio.biz.Saida() { Credentials = User.GetCredentials() };
                var bizRomaneio = new ralmelio.biz.Romaneio() { Credentials = User.GetCredentials() };

                // Batch size is RegistrosPacote when given, otherwise 100; for example, a null
                // RegistrosPacote asks for 100 pending items and a value of 50 asks for 50.
                var list = await System.Threading.Tasks.Task.Run(() => _bizCoresSync.GetItensToSync(Classe.Get("SaleInvoice"), sync.RegistrosPacote!=null? sync.RegistrosPacote.GetValueOrDefault(): 100));
                
                foreach (var item in list)
                {
                     // Entities are loaded one at a time, each awaited before the next, so a batch
                     // of 100 makes 100 sequential reads.
                     item.Entity = await System.Threading.Tasks.Task.Run(() => biz.Get(item.EntityID));
                     // When the entity no longer exists, the item stays in the list without an
                     // entity and the Romaneio lookup is skipped.
                     if (item.Entity != null)
                         item.Entity.Romaneio = bizRomaneio.Get(item.Entity.Romaneio.ID);
                }

                // The batch is converted with ToSync before it is sent, so the client gets the
                // sync representation and not the raw items.
                return Request.CreateResponse(HttpStatusCode.OK,  list.ToSync());

            }
            catch(Exception ex)
            {
                // Only the exception message reaches the client, with status 500.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }
        #endregion        

        #region Save Item
        [Route("SaveAsync")]
        [HttpPost]
        public async  Task<HttpResponseMessage> SaveAsync(ItemChange<entities.Saida> item)
        {
            try
            {
                var biz = new ralmelio.biz.Saida() { Credentials = User.GetCredentials() };
                var bizTransito = new ralmelio.biz.Transito() { Credentials = User.GetCredentials()};

                #region Controle de Sku
                // Every position of every item is resolved to a stored SKU before anything is
                // saved, so one unknown SKU rejects the whole document.
                foreach (var itensnota in item.Entity.Itens)
                {
                    foreach (var itemPosicao in itensnota.Posicoes)
                    {
                        ralmelio.biz.Produto biProduto = new ralmelio.biz.Produto() { Credentials = User.GetCredentials() };
                        // Lookup uses trimmed product, variant and position codes; for example, "
                        // P01 " matches "P01".
                        var listSKU = biProduto.GetAllSKU(itensnota.Produto.Codigo.Trim(), itensnota.Variante.Codigo.Trim(), itemPosicao.SKU.Posicao.Codigo.Trim());
                        if (!listSKU.Any())
                        {
                           // Thrown as BusinessException, so the handler below returns it as
                           // ProcessadoComFalha with HTTP 200.
                           throw new BusinessException($"Sku de posicao {itemPosicao.SKU.Posicao.Codigo} variante {itensnota.Variante.Codigo.Trim()} para produto {itensnota.Produto.Codigo.Trim()} não foi   encontrado!");
                        }
                        // The first match replaces the incoming SKU, and the Transito positions
                        // built later carry this stored SKU.
                        itemPosicao.SKU = listSKU.FirstOrDefault();
                    }
                }
                #endregion

                // Only an explicit true takes the return path, where the saida is saved as is and
                // no Transito is created; false or null fall through to the Transito path.
                if (item.Entity.IndicaDevolucao == true)
                {
                    item.Entity = await System.Threading.Tasks.Task.Run(() => biz.Save(item.Entity));
                    item.ClassID = Classe.Get("SaleInvoice");
                    return Request.CreateResponse(HttpStatusCode.OK, item);
                }

                // Looks for an existing Transito with the same Codigo; the first match is enough
                // to reject the request.
                var itemsaida = await System.Threading.Tasks.Task.Run(() => bizTransito.GetAll("", new entities.Transito { Codigo = item.Entity.Codigo }).FirstOrDefault());
                if(itemsaida!=null)
                {
                    throw new BusinessException($"Transito de código  {itemsaida.Codigo}  já existe no banco .");
                }
                else
                {
                    // Header copy: Destinatario comes from Destinatario.Filial, and Emitente is a
                    // new Filial holding only the Empresa and its Ativo flag. Peso, TipoFrete,
                    // Transportadora and Volume come from SugestaoNotaFiscal. Cancelled
                    // quantities, freight and insurance start at 0, and QuantidadeTotal equals
                    // Quantidade. Status is cast to int and passed to ToEnum with
                    // TransitoStatus.Acao, so a null Status throws and ends up in the generic
                    // handler.
                    var itemTransito = new entities.Transito()
                    {
                        ID = Guid.NewGuid(),
                        Ativo = item.Entity.Ativo,
                        ChaveExterna = item.Entity.ChaveExterna,
                        Codigo = item.Entity.Codigo,
                        CondicaoPagamento = item.Entity.CondicaoPagamento,
                        CriadoEm = item.Entity.CriadoEm,
                        CriadoPor = item.Entity.CriadoPor,
                        Descricao = item.Entity.Descricao,
                        Destinatario = item.Entity.Destinatario.Filial,
                        Emissao = item.Entity.Emissao,
                        Emitente = new entities.Filial() { Empresa = item.Entity.Emitente.Empresa, Ativa = item.Entity.Emitente.Empresa.Ativo },
                        EndececoEntrega = item.Entity.EnderecoEntrega,
                        Endereco = item.Entity.EnderecoCobranca,
                        EnderecoCobranca = item.Entity.EnderecoCobranca,
                        Gerente = item.Entity.Gerente,
                        Imagem = item.Entity.Imagem,
                        IndicaRestrito = item.Entity.IndicaRestrito,
                        ModificadoEm = item.Entity.ModificadoEm,
                        ModificadoPor = item.Entity.ModificadoPor,
                        NaturezaOperacao = item.Entity.NaturezaOperacao,
                        NivelAvaliacao = item.Entity.NivelAvaliacao,
                        Nome = item.Entity.Nome,
                        NotaFiscal = item.Entity.NotaFiscal,
                        Notas = item.Entity.Notas,
                        PercentualComissao = item.Entity.PercentualComissao,
                        PercentualComissaoGerente = item.Entity.PercentualComissaoGerente,
                        PercentualDesconto = item.Entity.PercentualDesconto,
                        Peso = item.Entity.SugestaoNotaFiscal.Peso,
                        Quantidade = item.Entity.Quantidade,
                        QuantidadeCancelada = 0,
                        QuantidadeTotal = item.Entity.Quantidade,
                        Representante = item.Entity.Representante,
                        Responsavel = item.Entity.Responsavel,
                        Romaneio = item.Entity.Romaneio,
                        Status = ((int)item.Entity.Status.Value).ToEnum(TransitoStatus.Acao),
                        Subtotal = item.Entity.ValorSubtotal,
                        TabelaPreco = item.Entity.TabelaPreco,
                        TipoFrete = item.Entity.SugestaoNotaFiscal.TipoFrete,
                        TotalQuantidadeCancelada = 0,
                        TransitoEm = item.Entity.Emissao,
                        Transportadora = item.Entity.SugestaoNotaFiscal.Transportadora,
                        ValorTotal = item.Entity.ValorTotal,
                        ValorTotalDesconto = item.Entity.ValorDesconto,
                        ValorTotalEncargo = item.Entity.ValorAcrescimo,
                        ValorTotalFrete = 0,
                        ValorTotalSeguro = 0,
                        Volume = item.Entity.SugestaoNotaFiscal.Volume
                    };

                    // Each saida item becomes one ItemTransito, keeping the same order.
                    itemTransito.Itens = new List<ItemTransito>();
                    foreach(var itemSaida in item.Entity.Itens)
                    {
                        var itItemTransito = new ItemTransito();
                        // This branch runs only when no Transito with this code was found, so
                        // itemsaida is null here and the lookup yields null.
                        ItemTransito existsItemTransito = (itemsaida !=null)?itemsaida.Itens?.Where(a => a.Produto.Codigo == itemSaida.Produto.Codigo && a.Variante.Codigo == itemSaida.Variante.Codigo).FirstOrDefault() : null;

                        // With no existing item, every ItemTransito gets a new Guid.
                        itItemTransito.ID = (existsItemTransito==null)?Guid.NewGuid():existsItemTransito.ID;
                        itItemTransito.CustoUnitario = itemSaida.PrecoUnitario1;
                        itItemTransito.DescontoUnitario = itemSaida.DescontoUnitario1;
                        // Emissao and Sequencial are read with .Value, so a null in either throws
                        // InvalidOperationException, which the generic handler reports.
                        itItemTransito.EntregaPedido = itemSaida.Saida.Emissao.Value;
                        itItemTransito.PrecoLiquido = itemSaida.PrecoLiquido1;
                        // Both the net price and the net unit price take PrecoLiquido1.
                        itItemTransito.PrecoLiquidoUnitario = itemSaida.PrecoLiquido1;
                        itItemTransito.PrecoUnitario = itemSaida.PrecoUnitario1;
                        itItemTransito.Produto = itemSaida.Produto;
                        // Back-reference carries only the parent ID, enough to link the item to
                        // the Transito being saved.
                        itItemTransito.Transito = new entities.Transito() { ID = itemTransito.ID };
                        itItemTransito.Quantidade = itemSaida.Quantidade;
                        itItemTransito.Sequencia = itemSaida.Sequencial.Value;
                        itItemTransito.ValorSubtotal = itemSaida.ValorTotal;
                        itItemTransito.ValorTotal = itemSaida.ValorTotal;
                        itItemTransito.Variante = itemSaida.Variante;
                        itItemTransito.Posicoes = new List<PosicaoItemTransito>();
                        foreach (var itemPosicaoSaida in itemSaida.Posicoes)
                        {
                            // A position would reuse an existing ID only when it has the same SKU
                            // ID; with no existing item it is null.
                            PosicaoItemTransito existsPosicaoItemTransito =  (existsItemTransito != null) ? existsItemTransito.Posicoes.Where(a => a.SKU.ID == itemPosicaoSaida.SKU.ID).FirstOrDefault():null ;
                            
                            var itPosicaoItemTransito = new PosicaoItemTransito();
                            itPosicaoItemTransito.CriadoEm = itemPosicaoSaida.CriadoEm;
                            itPosicaoItemTransito.ID = (existsPosicaoItemTransito==null)?Guid.NewGuid():existsPosicaoItemTransito.ID;
                            // Links the position to its item by ID only, with no copy of the item.
                            itPosicaoItemTransito.Item = new ItemTransito() { ID = itItemTransito.ID};
                            itPosicaoItemTransito.ModificadoEm = itemPosicaoSaida.ModificadoEm;
                            itPosicaoItemTransito.Quantidade = itemPosicaoSaida.Quantidade;
                            itPosicaoItemTransito.SKU = itemPosicaoSaida.SKU;
                            itItemTransito.Posicoes.Add(itPosicaoItemTransito);
                        }
                        itemTransito.Itens.Add(itItemTransito);
                    }
                   
                    /************** Grava Nova Saida  */
                    await System.Threading.Tasks.Task.Run(() => bizTransito.Save(itemTransito));                    
                }

                // ClassID is set to "SaleInvoice" before the item is echoed back, as the return
                // path does.
                item.ClassID = Classe.Get("SaleInvoice");
                return Request.CreateResponse(HttpStatusCode.OK, item);               
            }
            catch (BusinessException eb)
            {
                // Business rule failures (unknown SKU, duplicate code) are marked
                // ProcessadoComFalha and still return HTTP 200, so the client reads the outcome
                // from StatusProcess.
                item.StatusProcess = StatusProcess.ProcessadoComFalha;
                item.ErrorMessage = eb.Message;
                item.StackTrace = eb.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Only messages containing "FOREIGN KEY" count as failed; any other error, such as
                // a null reference, is marked Sincronizado even though ErrorMessage is filled.
                item.StatusProcess = (ex.Message.Contains("FOREIGN KEY"))? StatusProcess.ProcessadoComFalha : StatusProcess.Sincronizado;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
        #endregion

        #region Sinconiza Itens Recebidos 
        /// <summary>
        /// Full route is POST Saida/SaveStatusAsync, called after the client has applied an item it
        /// pulled.
        /// </summary>
        [Route("SaveStatusAsync")]
        [HttpPost]
        public async Task<HttpResponseMessage> SaveStatusAsync(ItemChange<entities.Saida> item)
        {
            try
            {
                // Marks the queue entry for this EntityID and ChangeKind as synchronized, so
                // GetTakeAsync no longer returns it.
                await System.Threading.Tasks.Task.Run(()=> { _bizCoresSync.SetSincronize(item.EntityID, Classe.Get("SaleInvoice"), item.ChangeKind);});              
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException eb)
            {
                item.StatusProcess = StatusProcess.ProcessadoComFalha;
                item.ErrorMessage = eb.Message;
                item.StackTrace = eb.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Any non-business error is still reported as Sincronizado, with its message and
                // stack trace attached.
                item.StatusProcess = StatusProcess.Sincronizado;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
        #endregion

        #region Delete Contact
        /// <summary>
        /// Full route is POST Saida/DeleteAsync; the entity is found by EntityID alone.
        /// </summary>
        [Route("DeleteAsync")]
        [HttpPost]
        public async System.Threading.Tasks.Task<HttpResponseMessage> DeleteAsync(ItemChange<entities.Saida> item)
        {
            try
            {
                var biz = new ralmelio.biz.Saida() { Credentials = User.GetCredentials() };
                // Removal goes through the Saida biz object with the caller's credentials.
                await System.Threading.Tasks.Task.Run(() => { biz.Delete(item.EntityID); });
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (BusinessException eb)
            {
                item.StatusProcess = StatusProcess.ProcessadoComFalha;
                item.ErrorMessage = eb.Message;
                item.StackTrace = eb.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
            catch (Exception ex)
            {
                // Only a message containing "REFERENCE" marks the delete as failed; any other
                // exception is reported as Sincronizado.
                var statusReference = (ex.Message.Contains("REFERENCE")) ? StatusProcess.ProcessadoComFalha : StatusProcess.Sincronizado;
                item.StatusProcess = statusReference;
                item.ErrorMessage = ex.Message;
                item.StackTrace = ex.StackTrace;
                return Request.CreateResponse(HttpStatusCode.OK, item);
            }
        }
        #endregion
    }
}
