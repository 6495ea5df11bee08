/*
 * Manages outgoing-goods documents (Saida) with their line items and item positions, on top of a
 * data-layer object that holds sub-layers for items and positions. Reads go to the data layer and
 * Get rebuilds the full tree: document, then items sorted by sequence, then each item's positions.
 * Every write runs Prepare and Calculate to fill derived fields and totals, then saves and reloads
 * through Get, so callers always get the stored state back. The SEFAZ methods save the document,
 * generate or reload its linked invoice and hand it to the NotaFiscal business class, then reload
 * the document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.data;
using ralmelio.entities;
using System.Data;

namespace ralmelio.biz
{
    public class Saida : Base
    {
        /// <summary>
        /// Data layer for documents; its ItemSaida property and that object's PosicaoSaida property
        /// are the item and position layers that Get and SetCredentials use.
        /// </summary>
        private ralmelio.data.Saida _data;

        /// <summary>
        /// Setting credentials on any of the three business classes updates the document, item
        /// and position data layers together.
        /// </summary>
        public override Guid Credentials
        {
            get => _data.Credentials;
            set => SetCredentials(_data, value);
        }

        /// <summary>
        /// Pushes the same credential onto the document layer and both nested layers, so a query on
        /// any level runs under the same user.
        /// </summary>
        internal static void SetCredentials(data.Saida data, Guid value)
        {
            data.Credentials = value;
            data.ItemSaida.Credentials = value;
            data.ItemSaida.PosicaoSaida.Credentials = value;
        }

        /// <summary>
        /// The ItemSaida and PosicaoSaida business objects are built over this same data instance,
        /// so they share its layers and credentials.
        /// </summary>
        public Saida(ralmelio.data.Saida data)
        {
            _data = data;
            ItemSaida = new ItemSaida(_data);
            PosicaoSaida = new PosicaoSaida(_data);
        }
        public Saida() : this(new ralmelio.data.Saida()) { }

        /// <summary>
        /// Returns null when the document is not found. Positions are ordered by the numeric value
        /// of their position code, so code "10" comes after "9" rather than after "1".
        /// </summary>
        public ralmelio.entities.Saida Get(Guid id)
        {
            ralmelio.entities.Saida item = _data.Get(id);

            if (item != null)
            {
                item.Itens = _data.ItemSaida.GetAll(new entities.ItemSaida() { Saida = new entities.Saida() { ID = item.ID } })
                    .OrderBy(a => a.Sequencial).ToList();

                foreach (entities.ItemSaida itemSaida in item.Itens ?? new List<entities.ItemSaida>())
                {
                    itemSaida.Posicoes = _data.ItemSaida.PosicaoSaida.GetAll(new entities.PosicaoSaida() { Item = new entities.ItemSaida() { ID = itemSaida.ID } })
                        .OrderBy(a => a.SKU.Posicao.Codigo.ToInt32()).ToList();
                }
            }

            return item;
        }


        public ItemSaida ItemSaida { get; set; }
        public PosicaoSaida PosicaoSaida { get; set; }

        /// <summary>
        /// Same as the four-filter overload with no lower or upper range filters.
        /// </summary>
        public List<ralmelio.entities.Saida> GetAll(string chaves, ralmelio.entities.Saida filtro)
        {
            return GetAll(chaves, filtro, null, null);
        }

        public List<ralmelio.entities.Saida> GetAll(string chaves, ralmelio.entities.Saida filtro, string sortExpression, int skip, int take)
        {
            return GetAll(chaves, filtro, null, null, sortExpression, skip, take);
        }



        /// <summary>
        /// Counts with no range filters, matching the two-filter GetAll overload.
        /// </summary>
        public int Count(string chaves, ralmelio.entities.Saida filtro)
        {
            return Count(chaves, filtro, null, null);
        }

        public List<ralmelio.entities.Saida> GetAll(string chaves, ralmelio.entities.Saida filtro, ralmelio.entities.Saida filtroDe, ralmelio.entities.Saida filtroAte)
        {            
            List<ralmelio.entities.Saida> retorno = _data.GetAll(chaves, filtro, filtroDe, filtroAte);
            return retorno;
        }

        public List<ralmelio.entities.Saida> GetAll(string chaves, ralmelio.entities.Saida filtro, ralmelio.entities.Saida filtroDe, ralmelio.entities.Saida filtroAte, string sortExpression, int skip, int take)
        {           
            // "Emissao desc" is given to ToDefault as the fallback sort, so results without a
            // caller-chosen order come newest issue date first.
            List<ralmelio.entities.Saida> retorno = _data.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression.ToDefault("Emissao desc"), skip, take);
            return retorno;
        }

        public int Count(string chaves, ralmelio.entities.Saida filtro, ralmelio.entities.Saida filtroDe, ralmelio.entities.Saida filtroAte)
        {
            int retorno = _data.Count(chaves, filtro, filtroDe, filtroAte);
            return retorno;
        }


        /// <summary>
        /// Builds an unsaved document with a fresh ID, today's issue date, zero totals and status
        /// Aberto. Credentials must identify a user that Usuario.Get returns, because its Nome is
        /// read without a check and becomes Responsavel. The nested invoice-suggestion and invoice
        /// objects are created empty so later code can set their fields directly.
        /// </summary>
        public ralmelio.entities.Saida PrepareNew()
        {
            entities.Usuario usuario = new Usuario().Get(Credentials);

            ralmelio.entities.Saida item = new ralmelio.entities.Saida()
            {
                ID = Guid.NewGuid(),
                Codigo = string.Empty,
                Nome = "Saída",
                Ativo = true,
                Emissao = DateTime.Today,
                IndicaDevolucao = false,
                IndicaConsumidor = false,
                IndicaPresencial = false,
                PercentualDesconto = 0.0f,
                Quantidade = 0,
                ValorTotal = 0.ToDecimal(),
                Responsavel = usuario.Nome,
                Status = entities.SaidaStatus.Aberto,
                SugestaoNotaFiscal = new entities.SugestaoNotaFiscal()
                {
                    Volume = new entities.VolumeNotaFiscal() { Tipo = "Volume", Quantidade = 1 },
                    Peso = new entities.PesoNotaFiscal(),
                    Sefaz = new entities.Sefaz()
                    {
                        TipoEmissao = entities.TipoEmissaoSefaz.Normal
                    }
                },
                NotaFiscal = new entities.NotaFiscal()
                {
                    Serie = new entities.SerieNF()
                    {
                        Especie = new entities.EspecieSerie()
                    }
                },
                PercentualComissao = 0,
                PercentualComissaoGerente = 0
            };

            return item;
        }

        /// <summary>
        /// Fills derived fields before saving and always ends with Calculate. IndicaDevolucao
        /// becomes true when the chosen operation nature's group indicator is ENTRADA.
        /// </summary>
        public ralmelio.entities.Saida Prepare(ralmelio.entities.Saida item)
        {
            if (item == null) return item;

            if (!item.Nome.ToHasValue()) item.Nome = "Saída";
            // Calculate iterates and filters this list, so it must not be null.
            if (item.Itens == null) item.Itens = item.Itens ?? new List<entities.ItemSaida>();

            if (item.NaturezaOperacao?.ID.ToNullIfEmpty() != null)
            {
                NaturezaOperacao naturezaOperacaoBiz = new NaturezaOperacao();
                entities.NaturezaOperacao naturezaOperacao = naturezaOperacaoBiz.Get(item.NaturezaOperacao.ID);

                item.IndicaDevolucao = naturezaOperacao.GrupoFiscalOperacao.IndicadorOperacao == entities.IndicadorOperacao.ENTRADA;
            }

            // Runs only when both issuer company and recipient IDs are set; otherwise
            // IndicaTransferencia keeps its incoming value.
            if (item.Emitente?.Empresa?.ID.ToHasValue() == true && item.Destinatario?.ID.ToHasValue() == true)
            {
                Empresa empresaBiz = new Empresa();

                // Missing CNPJs are looked up from the company records; if a lookup finds nothing
                // the CNPJ stays empty and the check below throws.
                if (!item.Emitente.Empresa.CNPJ.ToHasValue())
                    item.Emitente.Empresa.CNPJ = empresaBiz.Get(item.Emitente.Empresa.ID)?.CNPJ;

                if (!item.Destinatario.CNPJ.ToHasValue())
                    item.Destinatario.CNPJ = empresaBiz.Get(item.Destinatario.ID)?.CNPJ;

                if (item.Emitente.Empresa.CNPJ.ToNullIfEmpty() == null)
                    throw new BusinessException("Atenção, CNPJ do emitende inválido !");

                if (item.Destinatario.CNPJ.ToNullIfEmpty() == null)
                    throw new BusinessException("Atenção, CNPJ do destinatario inválido !");

                if (item.Emitente.Empresa.CNPJ == item.Destinatario.CNPJ)
                    throw new BusinessException("Atenção, CNPJ do emitende não pode ser igual ao CNPJ do destinatário !");

                // The transfer flag is computed from the two CNPJs and is later checked against
                // the operation nature in Validate.
                item.IndicaTransferencia = Empresa.GetIndicaMatrizFiscal(item.Emitente.Empresa.CNPJ, item.Destinatario.CNPJ);

            }

            item = Calculate(item);
            return item;
        }

        /// <summary>
        /// Passes each item to ItemSaida.Prepare, drops items with zero or missing quantity and
        /// items marked deleted, then rebuilds the header totals. Grouping on a constant key gives
        /// one group holding every remaining item, or none when the list is empty, in which case
        /// zeros are used. Example: items with totals 100 and 50, quantities 2 and 3,
        /// PercentualDesconto 10 and ValorAcrescimo 5 give Quantidade 5, ValorSubtotal 150,
        /// ValorDesconto 15.00 and ValorTotal 150 + 5 - 15 = 140.
        /// </summary>
        public ralmelio.entities.Saida Calculate(ralmelio.entities.Saida item)
        {
            item.Itens.ForEach(a => { a = ItemSaida.Prepare(a); });
            item.Itens.RemoveAll(a => a.Quantidade.GetValueOrDefault(0) == 0 || a.Deleted);

            var t = item.Itens
                .Where(a => a.Deleted == false)
                .GroupBy(a => "Totais")
                .Select(a => new
                {
                    Quantidade = a.Sum(s => s.Quantidade).GetValueOrDefault(),
                    Total = a.Sum(s => s.ValorTotal).GetValueOrDefault()
                })
                .FirstOrDefault();

            if (t == null) t = new { Quantidade = 0.0d, Total = 0.ToDecimal() };

            item.PercentualDesconto = item.PercentualDesconto.GetValueOrDefault();

            item.Quantidade = t.Quantidade;
            item.ValorAcrescimo = item.ValorAcrescimo.GetValueOrDefault();
            // The discount is always recalculated from the percentage and rounded to two decimals,
            // so any ValorDesconto set by the caller is overwritten.
            item.ValorDesconto = Math.Round(t.Total * (decimal)item.PercentualDesconto.Value / 100, 2);
            item.ValorSubtotal = t.Total;
            item.ValorTotal = item.ValorSubtotal + item.ValorAcrescimo - item.ValorDesconto;
            return item;
        }

        /// <summary>
        /// Requires issuer company and recipient, then checks that the transfer flag set in Prepare
        /// agrees with the operation nature: a transfer nature needs IndicaTransferencia true, and
        /// any other nature, or one that is not found, needs it false or unset. NaturezaOperacao
        /// must be non-null.
        /// </summary>
        public void Validate(ralmelio.entities.Saida item)
        {
            if (item == null) throw new BusinessException("A saída a ser preparada não foi encontrada.");

            if (!(item.Emitente?.Empresa?.ID).ToHasValue())
                throw new BusinessException($"O emitente deve ser informado.");

            if (!(item.Destinatario?.ID).ToHasValue())
                throw new BusinessException($"O destinatario deve ser informada.");

            NaturezaOperacao biz = new NaturezaOperacao();

            var natureza = biz.Get(item.NaturezaOperacao.ID);

            if (natureza != null && natureza.GrupoFiscalOperacao?.IndicadorOperacao == entities.IndicadorOperacao.TRANSFERENCIA && item.IndicaTransferencia.GetValueOrDefault() == false)
            {
                throw new BusinessException("A natureza de operação selecionada é de transferência, porém, o emitente e o destinatário parecem não possuir a mesma raiz de CNPJ. Por favor verifique.");
            }
            else if ((natureza == null || natureza.GrupoFiscalOperacao?.IndicadorOperacao != entities.IndicadorOperacao.TRANSFERENCIA) && item.IndicaTransferencia.GetValueOrDefault() == true)
            {
                throw new BusinessException("A natureza de operação selecionada não é de transferência, porém, o emitente e o destinatário parecem possuir a mesma raiz de CNPJ. Por favor verifique.");
            }
        }

        /// <summary>
        /// The order matters: Prepare fills the transfer flag and totals that Validate checks, and
        /// the final Get returns the stored document with its items and positions.
        /// </summary>
        public ralmelio.entities.Saida Save(ralmelio.entities.Saida item)
        {
            item = Prepare(item);
            Validate(item);
            item = _data.Save(item);
            item = Get(item.ID);
            return item;
        }

        /// <summary>
        /// Same as Save but without Validate, so issuer, recipient and transfer-nature checks are
        /// not applied.
        /// </summary>
        public ralmelio.entities.Saida SaveBsync(ralmelio.entities.Saida item)
        {
            item = Prepare(item);
            item = _data.Save(item);
            item = Get(item.ID);
            return item;
        }

        public void Delete(Guid id)
        {
            _data.Delete(id);
        }

        /// <summary>
        /// Cancel, UpdateStatus and GenerateRomaneio each run one data-layer operation by ID and
        /// then reload the full document.
        /// </summary>
        public ralmelio.entities.Saida Cancel(Guid id)
        {
            _data.Cancel(id);
            ralmelio.entities.Saida item = Get(id);
            return item;
        }

        public ralmelio.entities.Saida UpdateStatus(Guid id)
        {
            _data.UpdateStatus(id);
            ralmelio.entities.Saida item = Get(id);
            return item;
        }

        public ralmelio.entities.Saida GenerateRomaneio(Guid id)
        {
            _data.GenerateRomaneio(id);
            ralmelio.entities.Saida item = Get(id);
            return item;
        }

        /// <summary>
        /// The data layer creates the invoice for the document; the reload is what brings the
        /// linked NotaFiscal reference into the returned object.
        /// </summary>
        public ralmelio.entities.Saida GenerateNotaFiscal(ralmelio.entities.Saida item)
        {
            _data.GerarNotaFiscalSaida(item);
            item = Get(item.ID);
            return item;
        }

        /// <summary>
        /// Save's return value is discarded, and Save throws on validation errors before any
        /// invoice is generated.
        /// </summary>
        public ralmelio.entities.Saida EnviarEmissaoSefaz(ralmelio.entities.Saida item)
        {
            if (item == null) throw new BusinessException("A saída de mercadorias não foi informada.");

            Save(item);
            // Kept before item is replaced, so the not-found message can still name the document.
            string codigo = item.Codigo;
            item = GenerateNotaFiscal(item);

            if (item == null) throw new BusinessException($"A saída de mercadorias '{codigo}' não pôde ser encontrada.");
            if (item.NotaFiscal?.ID.ToHasValue() != true) throw new BusinessException($"A pré-nota não foi vinculada à essa saída '{item.Codigo}'. Verifique se a pré-nota para essa saída foi gerada na consulta de notas fiscais e a exclua.");

            var biz = new NotaFiscal();
            item.NotaFiscal = biz.Get(item.NotaFiscal.ID);

            if (item.NotaFiscal == null) throw new BusinessException("Nota fiscal não pôde ser encontrada.");

            // A pre-invoice still has no real number; one is taken from the invoice sequence and
            // the pre-invoice flag is cleared before sending. A code still starting with "PN#"
            // means no new number was obtained.
            if (item.NotaFiscal.IndicaPreNota.GetValueOrDefault() == true)
            {
                item.NotaFiscal.Codigo = biz.GetNumeroNotaFiscalSaida(item.NotaFiscal);
                if (item.NotaFiscal.Codigo.StartsWith("PN#")) throw new BusinessException($"Não foi possível pegar no novo sequencial de nota fiscal para a saída '{item.Codigo}'. Por favor, verifique o quadro de sequenciais de nota fiscal.");
                item.NotaFiscal.IndicaPreNota = false;
                biz.Save(item.NotaFiscal);
            }

            try
            {
                // On success the reloaded document gets the invoice object returned by the send
                // call, with its SEFAZ result, rather than the one loaded by Get.
                var notaFiscal = biz.EnviarEmissaoSefaz(item.NotaFiscal);
                item = Get(item.ID);
                item.NotaFiscal = notaFiscal;
            }
            catch (Exception e)
            {
                // The invoice is logged only when signed XML exists; a failure while logging is
                // written to the console so the original exception is still the one rethrown.
                if (item.NotaFiscal.Sefaz?.XMLBase64.ToHasValue() == true)
                {
                    try
                    {
                        entities.Log log = new entities.Log()
                        {
                            Dado = item.NotaFiscal?.JsonSerialize(),
                            Evento = "Envio de NF para a SEFAZ NF:" + item.NotaFiscal?.Codigo + " Série:" + item.NotaFiscal?.Serie?.Codigo
                        };

                        Log.Save(log);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }
                }
                throw e;
            }

            return item;
        }

        /// <summary>
        /// The cancellation data comes from the incoming item, read before item.NotaFiscal is
        /// replaced by the stored invoice and then copied onto it. item.NotaFiscal.Sefaz must
        /// therefore be non-null on input, and the reloaded invoice must have a Sefaz object to
        /// receive it.
        /// </summary>
        public ralmelio.entities.Saida EnviarCancelamentoSefaz(ralmelio.entities.Saida item)
        {
            if (item.NotaFiscal?.ID.ToHasValue() != true) throw new BusinessException("Nenhuma nota fiscal foi encontrada para ser cancelada.");

            var biz = new NotaFiscal() { Credentials = this.Credentials };
            var cancelamento = item.NotaFiscal.Sefaz.Cancelamento;
            item.NotaFiscal = biz.Get(item.NotaFiscal.ID);

            if (item.NotaFiscal?.ID.ToHasValue() != true) throw new BusinessException("Nenhuma nota fiscal foi encontrada para ser cancelada.");

            item.NotaFiscal.Sefaz.Cancelamento = cancelamento;
            item.NotaFiscal = biz.EnviarCancelamentoSefaz(item.NotaFiscal);
            item = Get(item.ID);
            return item;
        }


        /// <summary>
        /// Follows the same steps as cancellation: the caller's inutilization data is kept, the
        /// stored invoice is reloaded, the data is copied onto it and the request is sent.
        /// </summary>
        public ralmelio.entities.Saida EnviarInutilizacaoSefaz(ralmelio.entities.Saida item)
        {

            if (item.NotaFiscal?.ID.ToHasValue() != true) throw new BusinessException("Nenhuma nota fiscal foi encontrada para ser inutilizada.");

            var biz = new NotaFiscal() { Credentials = this.Credentials };

            var inutilizacao = item.NotaFiscal.Sefaz.Inutilizacao;

            item.NotaFiscal = biz.Get(item.NotaFiscal.ID);

            if (item.NotaFiscal?.ID.ToHasValue() != true) throw new BusinessException("Nenhuma nota fiscal foi encontrada para ser inutilizada.");

            item.NotaFiscal.Sefaz.Inutilizacao = inutilizacao;

            item.NotaFiscal = biz.EnviarInutilizacaoSefaz(item.NotaFiscal);
            item = Get(item.ID);
            return item;
        }

        /// <summary>
        /// Only the invoice ID is taken from the input; the stored invoice is reloaded and sent as
        /// a status query, then the document is reloaded.
        /// </summary>
        public ralmelio.entities.Saida EnviarConsultaSefaz(ralmelio.entities.Saida item)
        {
            if (item.NotaFiscal?.ID.ToHasValue() != true) throw new BusinessException("Nenhuma nota fiscal foi encontrada para ser inutilizada.");

            var biz = new NotaFiscal() { Credentials = this.Credentials };
            item.NotaFiscal = biz.Get(item.NotaFiscal.ID);

            if (item.NotaFiscal?.ID.ToHasValue() != true) throw new BusinessException("Nenhuma nota fiscal foi encontrada para ser inutilizada.");

            item.NotaFiscal = biz.EnviarConsultaSefaz(item.NotaFiscal);
            item = Get(item.ID);
            return item;
        }
    }
}
