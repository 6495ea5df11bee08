/*
 * Business rules for stock entries ("Entrada") sit on top of a data-layer object that handles
 * loading, searching, persisting and the server-side actions (cancel, status update, romaneio,
 * financial and fiscal generation). Saving runs Validate, then Prepare, which fills missing CNPJs,
 * derives the devolução and transferência flags and calls Calculate to rebuild the totals from the
 * item lines. PrepareXml and GenerateNotaFiscalXml read a fiscal note from XML through the
 * NotaFiscal business class, persist it and link it to the entry. Each server-side action reloads
 * the entry through Get so callers receive its stored state with items and positions.
 */
using ralmelio.data;
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml;

namespace ralmelio.biz
{
    public class Entrada : Base
    {
        /// <summary>
        /// Data-access object used for every read and write; its ItemEntrada and
        /// ItemEntrada.PosicaoEntrada members are used by Get to load child rows.
        /// </summary>
        private ralmelio.data.Entrada _data;
        public ItemEntrada ItemEntrada { get; set; }
        /// <summary>
        /// The item-level business object is built on the same data object, so entry and item logic
        /// share one data layer.
        /// </summary>
        public Entrada(ralmelio.data.Entrada data) {
            this._data = data;
            this.ItemEntrada = new ItemEntrada(this._data);
        }
        public Entrada() : this(new ralmelio.data.Entrada()) { }

        /// <summary>
        /// Returns null when no entry exists; otherwise it loads the item lines ordered by
        /// Sequencial, then issues one more query per item for its positions.
        /// </summary>
        public ralmelio.entities.Entrada Get(Guid id)
        {
            ralmelio.entities.Entrada Entrada = _data.Get(id);
            if (Entrada != null)
            {
                Entrada.Itens = _data.ItemEntrada.GetAll(new ralmelio.entities.ItemEntrada { Entrada = new ralmelio.entities.Entrada { ID = Entrada.ID } }).OrderBy(a => a.Sequencial).ToList();
                foreach (ralmelio.entities.ItemEntrada itemEntrada in Entrada.Itens ?? new List<ralmelio.entities.ItemEntrada>())
                {
                    // Positions are sorted by their code after ToInt32(0), so the order is numeric
                    // rather than textual.
                    itemEntrada.Posicoes = _data.ItemEntrada.PosicaoEntrada.GetAll(new ralmelio.entities.PosicaoEntrada { Item = new ralmelio.entities.ItemEntrada { ID = itemEntrada.ID } }).OrderBy(a => a.SKU.Posicao.Codigo.ToInt32(0)).ToList();
                }
            }

            return Entrada;
        }

        /// <summary>
        /// Overloads without a range filter pass null for both the "from" and "to" filters.
        /// </summary>
        public List<ralmelio.entities.Entrada> GetAll(string chaves, ralmelio.entities.Entrada filtro)
        {
            return this.GetAll(chaves, filtro, null, null);
        }

        public List<ralmelio.entities.Entrada> GetAll(string chaves, ralmelio.entities.Entrada filtro, string sortExpression, int skip, int take)
        {
            return this.GetAll(chaves, filtro, null, null, sortExpression, skip, take);
        }

        public int Count(string chaves, ralmelio.entities.Entrada filtro)
        {
            return this.Count(chaves, filtro, null, null);
        }

        public List<ralmelio.entities.Entrada> GetAll(string chaves, ralmelio.entities.Entrada filtro, ralmelio.entities.Entrada filtroDe, ralmelio.entities.Entrada filtroAte)
        {
            List<ralmelio.entities.Entrada> result = _data.GetAll(chaves, filtro, filtroDe, filtroAte);
            return result;
        }

        public List<ralmelio.entities.Entrada> GetAll(string chaves, ralmelio.entities.Entrada filtro, ralmelio.entities.Entrada filtroDe, ralmelio.entities.Entrada filtroAte, string sortExpression, int skip, int take)
        {
            // "Emissao desc" is passed through ToDefault as the fallback ordering, so pages
            // default to the newest emission date first.
            List<ralmelio.entities.Entrada> result = _data.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression.ToDefault("Emissao desc"), skip, take);
            return result;
        }

        public int Count(string chaves, ralmelio.entities.Entrada filtro, ralmelio.entities.Entrada filtroDe, ralmelio.entities.Entrada filtroAte)
        {
            int result = _data.Count(chaves, filtro, filtroDe, filtroAte);
            return result;
        }

        /// <summary>
        /// Builds an unsaved, open entry with a fresh ID, and uses the Credentials inherited from
        /// Base to look up the current user, whose name becomes Responsavel.
        /// </summary>
        public ralmelio.entities.Entrada PrepareNew()
        {
            ralmelio.entities.Usuario usuario = new Usuario().Get(this.Credentials);
            // Nested SugestaoNotaFiscal, NotaFiscal, Serie and Especie objects start empty, so
            // code that reads those paths gets an object rather than null; the volume starts at
            // quantity 1.
            ralmelio.entities.Entrada entrada = new ralmelio.entities.Entrada
            {
                ID = Guid.NewGuid(),
                Codigo = string.Empty,
                Nome = "Entrada",
                Ativo = true,
                Emissao = null,
                IndicaDevolucao = false,
                PercentualDesconto = 0,
                Quantidade = 0,
                ValorTotal = new decimal(),
                Responsavel = usuario.Nome,
                Status = EntradaStatus.EmAberto,
                SugestaoNotaFiscal = new SugestaoNotaFiscal
                {
                    Volume = new VolumeNotaFiscal
                    {
                        Tipo = "Volume",
                        Quantidade = 1,
                    },
                    Peso = new PesoNotaFiscal { },
                },
                NotaFiscal = new ralmelio.entities.NotaFiscal
                {
                    Serie = new ralmelio.entities.SerieNF
                    {
                        Especie = new ralmelio.entities.EspecieSerie { },
                    }
                },
            };
            return entrada;
        }

        /// <summary>
        /// Precondition: item.NaturezaOperacao must not be null, since its ID is read without a
        /// null check; Save guarantees this by running Validate first.
        /// </summary>
        public ralmelio.entities.Entrada Prepare(ralmelio.entities.Entrada item)
        {
            if (item == null) return null;

            if (!item.Nome.ToHasValue())
                item.Nome = "Entrada";

            if (item.Itens == null)
                item.Itens = item.Itens ?? new List<ralmelio.entities.ItemEntrada>();

            // When an operation nature is set, it is reloaded so the entry is flagged as a
            // devolução exactly when its fiscal group's indicator is IndicadorOperacao.Entrada.
            if (item.NaturezaOperacao.ID != Guid.Empty)
            {
                ralmelio.entities.NaturezaOperacao naturezaOperacao = new NaturezaOperacao().Get(item.NaturezaOperacao.ID);
                item.IndicaDevolucao = naturezaOperacao.GrupoFiscalOperacao.IndicadorOperacao == IndicadorOperacao.Entrada;
            }

            // CNPJs are completed only when both the emitter and the recipient company have IDs; a
            // CNPJ missing on the entry is fetched by ID, and if it is still missing the save
            // stops with an error naming that company's code.
            if (item.Emitente?.ID.ToHasValue() == true && item.Destinatario?.Empresa?.ID.ToHasValue() == true)
            {
                Empresa biz = new Empresa();
                if (!item.Emitente.CNPJ.ToHasValue())
                    item.Emitente.CNPJ = biz.Get(item.Emitente.ID)?.CNPJ;
                if (!item.Emitente.CNPJ.ToHasValue())
                    throw new BusinessException("O Emitente de codigo " + item.Emitente.Codigo + " está sem Cnpj.");
                if (!item.Destinatario.Empresa.CNPJ.ToHasValue())
                    item.Destinatario.Empresa.CNPJ = biz.Get(item.Destinatario.Empresa.ID)?.CNPJ;
                if (!item.Destinatario.Empresa.CNPJ.ToHasValue())
                    throw new BusinessException("O Destinatário de codigo " + item.Destinatario.Empresa.Codigo + " está sem Cnpj.");
                // The transfer flag comes from comparing the two CNPJs through
                // Empresa.GetIndicaMatrizFiscal.
                item.IndicaTransferencia = Empresa.GetIndicaMatrizFiscal(item.Emitente.CNPJ, item.Destinatario.Empresa.CNPJ);
            }

            item = this.Calculate(item);
            return item;
        }

        /// <summary>
        /// Returns the item unchanged when either argument is null; otherwise it throws if the XML
        /// yields no note.
        /// </summary>
        public ralmelio.entities.Entrada PrepareXml(ralmelio.entities.Entrada item, XmlDocument document)
        {
            if (item == null || document == null) return item;

            NotaFiscal biz = new NotaFiscal();
            ralmelio.entities.NotaFiscal notafiscal = biz.PrepareNew(document);
            if (notafiscal == null) throw new BusinessException("Não foi possível carregar a nota do XML informado.");

            notafiscal.NaturezaOperacao = item.NaturezaOperacao;
            notafiscal.GrupoFiscalOperacao = item.NaturezaOperacao?.GrupoFiscalOperacao;

            // A party that has a CNPJ but no ID in the parsed note is treated as unregistered and
            // rejected; a party with neither passes these checks.
            if (notafiscal.Emitente?.ID.ToHasValue() != true && notafiscal.Emitente?.CNPJ.ToHasValue() == true)
                throw new BusinessException("O emitente com CNPJ '" + notafiscal.Emitente.CNPJ + "' não está cadastrado no nosso sistema.");
            if (notafiscal.Destinatario?.ID.ToHasValue() != true && notafiscal.Destinatario?.CNPJ.ToHasValue() == true)
                throw new BusinessException("O destinatário com CNPJ '" + notafiscal.Destinatario.CNPJ + "' não está cadastrado no nosso sistema.");
            if (notafiscal.Transportadora?.Empresa?.ID.ToHasValue() != true && notafiscal.Transportadora?.Empresa?.CNPJ.ToHasValue() == true)
                throw new BusinessException("A transportadora com CNPJ '" + notafiscal.Transportadora.Empresa.CNPJ + "' não está cadastrado no nosso sistema.");

            notafiscal = biz.Save(notafiscal);

            // Looks for an existing entry with the same access key, skipping cancelled ones; any
            // match rejects the import, so one key maps to at most one active entry.
            var entradaBase = this.GetAll(null, new ralmelio.entities.Entrada { SugestaoNotaFiscal = new SugestaoNotaFiscal { ChaveAcesso = notafiscal.Sefaz.Chave } }).FirstOrDefault(a => a.Status != EntradaStatus.Cancelado);

            if (entradaBase != null && entradaBase.Status != EntradaStatus.Cancelado)
                throw new BusinessException("Já existe a entrada de controle '" + entradaBase.Codigo + "' utilizando chave de acesso desta nota fiscal '" + notafiscal.Sefaz.Chave + "'. Por favor, verifique");

            // Only the note's ID, Codigo and Serie are kept on the entry, as a reference to the
            // saved note.
            item.NotaFiscal = new ralmelio.entities.NotaFiscal
            {
                ID = notafiscal.ID,
                Codigo = notafiscal.Codigo,
                Serie = notafiscal.Serie,
            };

            item.Emitente = new ralmelio.entities.Empresa
            {
                ID = (notafiscal.Emitente?.ID).ToGuid(),
                Codigo = notafiscal.Emitente?.Codigo,
                Nome = notafiscal.Emitente?.Nome,
                CNPJ = notafiscal.Emitente?.CNPJ,
            };

            item.Destinatario = new ralmelio.entities.Filial
            {
                Empresa = new ralmelio.entities.Empresa
                {
                    ID = (notafiscal.Destinatario?.ID).ToGuid(),
                    Codigo = notafiscal.Destinatario?.Codigo,
                    Nome = notafiscal.Destinatario?.Nome,
                    CNPJ = notafiscal.Destinatario?.CNPJ,
                }
            };

            // An existing SugestaoNotaFiscal is reused, but the fields below overwrite its key,
            // number, series, model, weight, volume and carrier with the note's values.
            item.SugestaoNotaFiscal = item.SugestaoNotaFiscal ?? new SugestaoNotaFiscal
            {
                Peso = new PesoNotaFiscal { },
                Volume = new VolumeNotaFiscal { },
            };

            item.SugestaoNotaFiscal.ChaveAcesso = notafiscal.Sefaz.Chave;
            item.SugestaoNotaFiscal.Codigo = notafiscal.Codigo;
            item.SugestaoNotaFiscal.CodigoSerie = notafiscal.Serie?.Codigo;
            item.SugestaoNotaFiscal.NumeroModeloFiscal = notafiscal.NumeroModeloFiscal;
            item.SugestaoNotaFiscal.Peso = notafiscal.Peso;
            item.SugestaoNotaFiscal.Volume = notafiscal.Volume;
            item.SugestaoNotaFiscal.Transportadora = notafiscal.Transportadora;

            item.Emissao = notafiscal.Emissao;

            // Each note line is turned into an entry item by ItemEntrada.PrepareNew, which
            // receives the entry and returns it, so the entry is threaded through the loop.
            foreach (ralmelio.entities.ItemNotaFiscal itemNota in notafiscal.Itens ?? new List<ralmelio.entities.ItemNotaFiscal>())
                item = this.ItemEntrada.PrepareNew(itemNota, item);

            return item;
        }

        /// <summary>
        /// Precondition: item.Itens must not be null; Prepare sets it to an empty list before
        /// calling this.
        /// </summary>
        public ralmelio.entities.Entrada Calculate(ralmelio.entities.Entrada item)
        {
            item.Itens.ForEach(a => {
                a = this.ItemEntrada.Prepare(a);
            });

            // Lines with zero or no quantity, or marked Deleted, are dropped from the list before
            // totalling.
            item.Itens.RemoveAll(a => (a.Quantidade.GetValueOrDefault() == 0) || a.Deleted);

            // Grouping on a constant key puts every remaining line into one group; with no lines
            // there is no group, and the zero totals below are used.
            var totals = item.Itens.Where(a => !a.Deleted)
                .GroupBy(a => "Totais")
                .Select(a => new { Quantidade = a.Sum(s => s.Quantidade).GetValueOrDefault(), ValorTotal = a.Sum(s => s.ValorTotal).GetValueOrDefault() })
                .FirstOrDefault();

            if (totals == null)
                totals = new { Quantidade = 0d, ValorTotal = 0m };

            item.PercentualDesconto = item.PercentualDesconto.GetValueOrDefault();
            item.Quantidade = totals.Quantidade;
            item.ValorAcrescimo = item.ValorAcrescimo.GetValueOrDefault();
            // Example: lines worth 100 and 50 with PercentualDesconto 10 and ValorAcrescimo 5 give
            // subtotal 150, discount Math.Round(150 * 10 / 100, 2) = 15.00 and total 150 + 5 - 15
            // = 140.
            item.ValorDesconto = Math.Round((totals.ValorTotal * (decimal)item.PercentualDesconto.Value) / 100, 2);
            item.ValorSubtotal = totals.ValorTotal;
            item.ValorTotal = item.ValorSubtotal + item.ValorAcrescimo - item.ValorDesconto;

            return item;
        }

        /// <summary>
        /// Checks run in order and the first failure throws, so the user sees one message at a
        /// time; emission date, nature, emitter and recipient company are all required.
        /// </summary>
        public void Validate(ralmelio.entities.Entrada item)
        {
            if (item == null)
                throw new BusinessException("A entrada não pode ser encontrada.");

            if (item.NaturezaOperacao?.ID.ToHasValue() != true)
                throw new BusinessException("A natureza de operação não foi determinada.");

            if (item.Emitente?.ID.ToHasValue() != true)
                throw new BusinessException("O emitente da entrada não foi informado.");

            if (item.Destinatario?.Empresa?.ID.ToHasValue() != true)
                throw new BusinessException("O destinatário da entrada não foi informado.");

            if (item.Emissao.HasValue == false)
                throw new BusinessException("A data de emissão da nota não foi informada.");
        }

        /// <summary>
        /// Validate must run before Prepare, because Prepare dereferences NaturezaOperacao and
        /// relies on the check made here.
        /// </summary>
        public ralmelio.entities.Entrada Save(ralmelio.entities.Entrada item)
        {
            this.Validate(item);
            item = this.Prepare(item);
            item = this._data.Save(item);
            return item;
        }

        /// <summary>
        /// Same as Save but without Validate, so the caller must supply a non-null NaturezaOperacao
        /// and accept that missing emitter, recipient or emission date are not rejected.
        /// </summary>
        public ralmelio.entities.Entrada SaveBsync(ralmelio.entities.Entrada item)
        {
            item = this.Prepare(item);
            item = this._data.Save(item);
            return item;
        }

        public void Delete(Guid id)
        {
            _data.Delete(id);
        }

        /// <summary>
        /// Fills the note number, series and model from the access key via
        /// NotaFiscal.GetInfoChaveNFe, and returns the item unchanged when there is no key.
        /// </summary>
        public ralmelio.entities.Entrada FillChaveAcesso(ralmelio.entities.Entrada item)
        {
            if (item?.SugestaoNotaFiscal?.ChaveAcesso.ToHasValue() != true) return item;

            Dictionary<string, string> chave = NotaFiscal.GetInfoChaveNFe(item.SugestaoNotaFiscal.ChaveAcesso);
            item.SugestaoNotaFiscal.Codigo = chave["Numero"];
            item.SugestaoNotaFiscal.CodigoSerie = chave["Serie"];
            item.SugestaoNotaFiscal.NumeroModeloFiscal = chave["ModeloFiscal"];

            ralmelio.entities.Empresa info = new ralmelio.entities.Empresa { CNPJ = chave["CNPJ"] };
            // The emitter is searched by the key's CNPJ only when none is set; FirstOrDefault
            // leaves it null when no company matches.
            if (item.Emitente?.ID.ToHasValue() != true)
                item.Emitente = new Empresa().GetAll(null, info).FirstOrDefault();

            return item;
        }

        /// <summary>
        /// Like the other action methods below, it runs the data-layer operation and then reloads
        /// through Get, so the result shows the persisted status, items and positions.
        /// </summary>
        public ralmelio.entities.Entrada Cancel(Guid id)
        {
            _data.Cancel(id);
            var item = Get(id);
            return item;
        }

        public ralmelio.entities.Entrada UpdateStatus(Guid id)
        {
            _data.UpdateStatus(id);
            var item = Get(id);
            return item;
        }

        public ralmelio.entities.Entrada GenerateRomaneio(Guid id)
        {
            _data.GenerateRomaneio(id);
            var item = Get(id);
            return item;
        }

        /// <summary>
        /// Requires entrada.CondicaoPagamento to be non-null; the installment lookup uses a data
        /// object built with this instance's Credentials, and passes when at least one installment
        /// is of type Boleto.
        /// </summary>
        public void ValidateFinanceiroEntrada(ralmelio.entities.Entrada entrada)
        {
            ralmelio.data.ParcelaPagamento parcelaPagamentoData = new ralmelio.data.ParcelaPagamento() { Credentials = this.Credentials };
            List<ralmelio.entities.ParcelaPagamento> parcelas = parcelaPagamentoData.GetAllParcelaPagamento(entrada.CondicaoPagamento.ID);
            if (!parcelas.Any(obj => obj.Tipo == TipoPagamento.Boleto))
                throw new BusinessException("Necessário que as parcelas do pagamento sejam do tipo boleto.");
        }

        /// <summary>
        /// The financial records are generated only after the payment-condition check succeeds.
        /// </summary>
        public ralmelio.entities.Entrada GenerateFinanceiroEntrada(ralmelio.entities.Entrada entrada)
        {
            this.ValidateFinanceiroEntrada(entrada);

            this._data.GenerateFinanceiroEntrada(entrada.ID);
            var item = Get(entrada.ID);
            return item;
        }

        public ralmelio.entities.Entrada GenerateNotaFiscal(Guid id)
        {
            _data.GenerateNotaFiscal(id);
            var item = Get(id);
            return item;
        }

        /// <summary>
        /// The entry is loaded and validated first, then the note from the XML is saved and linked;
        /// the final Save validates again and recalculates totals before persisting.
        /// </summary>
        public ralmelio.entities.Entrada GenerateNotaFiscalXml(Guid id, XmlDocument document)
        {
            var item = this.Get(id);
            this.Validate(item);

            NotaFiscal biz = new NotaFiscal();
            ralmelio.entities.NotaFiscal notafiscal = biz.PrepareNew(document);
            notafiscal.NaturezaOperacao = item.NaturezaOperacao;
            notafiscal.GrupoFiscalOperacao = item.NaturezaOperacao?.GrupoFiscalOperacao;
            notafiscal = biz.Save(notafiscal);

            item.NotaFiscal = new ralmelio.entities.NotaFiscal
            {
                ID = notafiscal.ID,
                Codigo = notafiscal.Codigo,
                Serie = notafiscal.Serie,
            };

            item = this.Save(item);
            return item;
        }
    }
}
