/*
 * Business layer for receivable instalments, sharing one data.FaturaReceber store with the nested
 * LiquidacaoTituloReceber manager. Reads attach related rows: Get loads the instalment's
 * settlements, and list queries load the origin links of each instalment's invoice. Prepare
 * recomputes the settled, abated and open amounts from the settlements. Save compares those
 * amounts with the stored copy, re-saves the parent invoice when they differ, and then brings each
 * settlement's account entry in line with the settlement. The shorter query, count and totals
 * overloads delegate to the fullest ones, passing null for filtroDe and filtroAte.
 */
namespace ralmelio.biz
{
    using ralmelio.data;
    using ralmelio.entities;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class TituloReceber : Base
    {
        private ralmelio.data.FaturaReceber _data;

        public TituloReceber(
            ralmelio.data.FaturaReceber data)
        {
            this._data = data;
            this.LiquidacaoTituloReceber = new LiquidacaoTituloReceber(this._data);
        }

        public TituloReceber()
            : this(new ralmelio.data.FaturaReceber())
        {
        }

        public ralmelio.entities.TituloReceber Get(Guid id)
        {
            // Settlements are looked up only when the instalment exists, filtering by a bare
            // entity that carries the instalment ID; a missing ID returns null.
            var item = this._data.TituloReceber.Get(id);

            if (item != null)
            {
                item.Liquidacoes = this._data.TituloReceber.LiquidacaoTituloReceber.GetAll(
                    new ralmelio.entities.LiquidacaoTituloReceber
                    {
                        Titulo = new ralmelio.entities.TituloReceber
                        {
                            ID = item.ID,
                        },
                    });
            }

            return item;
        }

        public List<ralmelio.entities.TituloReceber> GetAll(
            string chaves,
            ralmelio.entities.TituloReceber filtro)
        {
            // The two nulls select the overload taking filtroDe and filtroAte, not the paged one,
            // so origin links are attached here too.
            var items = this.GetAll(
                chaves,
                filtro,
                null,
                null);

            return items;
        }

        public List<ralmelio.entities.TituloReceber> GetAll(
            string chaves,
            ralmelio.entities.TituloReceber filtro,
            string sortExpression,
            int skip,
            int take)
        {
            var items = this.GetAll(
                chaves,
                filtro,
                null,
                null,
                sortExpression,
                skip,
                take);

            return items;
        }

        public int Count(
            string chaves,
            ralmelio.entities.TituloReceber filtro)
        {
            var count = this.Count(
                chaves,
                filtro,
                null,
                null);

            return count;
        }

        public Dictionary<string, object> Totalize(
            string chaves,
            ralmelio.entities.TituloReceber filtro)
        {
            var totals = this.Totalize(
                chaves,
                filtro,
                null,
                null);

            return totals;
        }

        public List<ralmelio.entities.TituloReceber> GetAll(
            string chaves,
            ralmelio.entities.TituloReceber filtro,
            ralmelio.entities.TituloReceber filtroDe,
            ralmelio.entities.TituloReceber filtroAte)
        {
            var items = this._data.TituloReceber.GetAll(
                chaves,
                filtro,
                filtroDe,
                filtroAte);

            // Each instalment with an invoice triggers its own origin query, so n such instalments
            // make n extra store calls; null items and items without an invoice are left as they
            // are.
            foreach (var item in items)
            {
                if (item?.Fatura != null)
                    item.Fatura.Origens = this._data.OrigemFaturaReceber.GetAll(
                        new ralmelio.entities.OrigemFaturaReceber
                        {
                            Fatura = new ralmelio.entities.FaturaReceber
                            {
                                ID = item.Fatura.ID,
                            },
                        });
            }

            return items;
        }

        public List<ralmelio.entities.TituloReceber> GetAll(
            string chaves,
            ralmelio.entities.TituloReceber filtro,
            ralmelio.entities.TituloReceber filtroDe,
            ralmelio.entities.TituloReceber filtroAte,
            string sortExpression,
            int skip,
            int take)
        {
            // The caller's sortExpression goes through ToDefault with "Vencimento desc, Codigo" as
            // the default ordering.
            var items = this._data.TituloReceber.GetAll(
                chaves,
                filtro,
                filtroDe,
                filtroAte,
                sortExpression.ToDefault("Vencimento desc, Codigo"),
                skip,
                take);

            foreach (var item in items)
            {
                if (item?.Fatura != null)
                    item.Fatura.Origens = this._data.OrigemFaturaReceber.GetAll(
                        new ralmelio.entities.OrigemFaturaReceber
                        {
                            Fatura = new ralmelio.entities.FaturaReceber
                            {
                                ID = item.Fatura.ID,
                            },
                        });
            }

            return items;
        }

        public int Count(
            string chaves,
            ralmelio.entities.TituloReceber filtro,
            ralmelio.entities.TituloReceber filtroDe,
            ralmelio.entities.TituloReceber filtroAte)
        {
            var count = this._data.TituloReceber.Count(
                chaves,
                filtro,
                filtroDe,
                filtroAte);

            return count;
        }

        public Dictionary<string, object> Totalize(
            string chaves,
            ralmelio.entities.TituloReceber filtro,
            ralmelio.entities.TituloReceber filtroDe,
            ralmelio.entities.TituloReceber filtroAte)
        {
            // Each entry names a result key and the aggregate behind it over the filtered
            // instalments; for example, the average of DiasEmAtraso comes back under
            // MediaDiasEmAtraso.
            var fields = new string[]
            {
                "Linhas = count(0)",
                "ValorOriginal = sum(ValorOriginal)",
                "ValorEmAberto = sum(ValorEmAberto)",
                "ValorLiquidado = sum(ValorLiquidado)",
                "ValorAbatido = sum(ValorAbatido)",
                "ValorMultaEmAberto = sum(ValorMultaEmAberto)",
                "ValorJurosEmAberto = sum(ValorJurosEmAberto)",
                "ValorAtualizado = sum(ValorAtualizado)",
                "MediaDiasEmAtraso = avg(DiasEmAtraso)",
            };

            string[] sort = null;

            string[] group = null;

            // With no grouping, the first row holds the totals of all matching instalments;
            // FirstOrDefault gives null when GroupAll returns no rows.
            var totals = this._data.TituloReceber.GroupAll(
                chaves,
                filtro,
                filtroDe,
                filtroAte,
                fields,
                group,
                sort).FirstOrDefault();

            return totals;
        }

        public ralmelio.entities.FaturaReceber PrepareNew(
            ralmelio.entities.FaturaReceber fatura)
        {
            // fatura.Emissao must be set, because reading .Value on an empty nullable throws
            // InvalidOperationException; the competence comes from GetMes on that emission date.
            var competencia = new Competencia().GetMes(fatura.Emissao.Value);

            // The new instalment starts with every amount at zero, an empty settlement list and an
            // empty code. VencimentoOriginal is today, while Vencimento is today passed through
            // Helper.Financeiro.GetVencimentoUtil, so the two can differ.
            var titulo = new ralmelio.entities.TituloReceber
            {
                ID = Guid.NewGuid(),
                Fatura = new ralmelio.entities.FaturaReceber
                {
                    ID = fatura.ID,
                    Codigo = fatura.Codigo,
                },
                ValorOriginal = decimal.Zero,
                ValorAbatido = decimal.Zero,
                ValorLiquidado = decimal.Zero,
                ValorEmAberto = decimal.Zero,
                Liquidacoes = new List<ralmelio.entities.LiquidacaoTituloReceber>(),
                Ativo = true,
                Codigo = string.Empty,
                Competencia = competencia,
                VencimentoOriginal = DateTime.Today,
                Vencimento = Helper.Financeiro.GetVencimentoUtil(DateTime.Today),
            };

            // Nothing is saved; the instalment is appended to the invoice's list, which is created
            // when null, and the invoice is returned.
            fatura.Titulos = fatura.Titulos ?? new List<ralmelio.entities.TituloReceber>();

            fatura.Titulos.Add(titulo);

            return fatura;
        }

        public ralmelio.entities.TituloReceber Prepare(
            ralmelio.entities.TituloReceber item)
        {
            // Every settlement needs Tipo set, because the steps below read Tipo.Value, which
            // throws on null.
            item.Liquidacoes = item.Liquidacoes ?? new List<ralmelio.entities.LiquidacaoTituloReceber>();

            var abatimentos = new List<LiquidacaoTituloTipo>()
            {
                LiquidacaoTituloTipo.DescontoCondicional,
                LiquidacaoTituloTipo.DescontoIncondicional,
            };

            var estornos = new List<LiquidacaoTituloTipo>()
            {
                LiquidacaoTituloTipo.Estorno,
            };

            var cancelamentos = new List<LiquidacaoTituloTipo>()
            {
                LiquidacaoTituloTipo.AbatimentoAte,
                LiquidacaoTituloTipo.AbatimentoComMulta,
                LiquidacaoTituloTipo.Cancelamento,
                LiquidacaoTituloTipo.ProtestoSemEncargos,
            };

            var somar = new List<LiquidacaoTituloTipo>()
            {
                LiquidacaoTituloTipo.Liquidacao,
            };

            // The flag is set on every settlement, deleted ones included, and is true only for the
            // two discount types.
            foreach (var liquidacao in item.Liquidacoes)
                liquidacao.IndicaAbatimento = abatimentos.Contains(liquidacao.Tipo.Value);

            // Example: ValorOriginal 100, a Liquidacao of 60, an Estorno of 10 and a
            // DescontoCondicional of 5, none deleted. This gives ValorLiquidado 60 - 10 = 50,
            // ValorAbatido 5 and ValorEmAberto 100 - 50 - 5 = 45. Only Liquidacao, Estorno and the
            // two discount types feed these amounts.
            item.ValorLiquidado =
                (item.Liquidacoes.Where(a => !a.Deleted && somar.Contains(a.Tipo.Value)).Sum(s => s.Valor) ??
                decimal.Zero) -
                (item.Liquidacoes.Where(a => !a.Deleted && estornos.Contains(a.Tipo.Value)).Sum(s => s.Valor) ??
                decimal.Zero);

            item.ValorAbatido =
                item.Liquidacoes.Where(a => !a.Deleted && abatimentos.Contains(a.Tipo.Value)).Sum(s => s.Valor) ??
                decimal.Zero;

            item.ValorEmAberto = item.ValorOriginal - item.ValorLiquidado - item.ValorAbatido;

            return item;
        }

        public ralmelio.entities.TituloReceber Save(ralmelio.entities.TituloReceber item)
        {
            // The stored copy is read before Prepare and the save, so its amounts are the ones on
            // record for the comparison below; it is null for a new instalment.
            var original = this.Get(item.ID);

            var valor = this.Prepare(item);

            valor = this._data.TituloReceber.Save(valor);

            // Recalculation runs for a new instalment or when any of the four amounts changed. An
            // instalment without an invoice ID then throws, after its own row has already been
            // written.
            if (original == null || original.ValorOriginal != valor.ValorOriginal || original.ValorAbatido != valor.ValorAbatido ||
                original.ValorLiquidado != valor.ValorLiquidado || original.ValorEmAberto != valor.ValorEmAberto)
            {
                if (valor.Fatura?.ID.ToNullIfEmpty() == null)
                    throw new BusinessException($"Não foi possível recalcular a fatura para o título '{valor.Codigo}', porque a referência para a fatura não foi preenchina neste título.");

                var manager = new FaturaReceber();

                // The invoice is reloaded and saved through the FaturaReceber manager, and the
                // result replaces valor.Fatura; an invoice that is not found is skipped.
                var fatura = manager.Get(valor.Fatura.ID);

                if (fatura != null)
                    valor.Fatura = manager.Save(fatura);
            }

            // This loop runs after the invoice step, so an exception there leaves every account
            // entry untouched.
            foreach (var liquidacao in item.Liquidacoes ?? new List<ralmelio.entities.LiquidacaoTituloReceber>())
            {
                // For a deleted settlement, only its linked account entry is removed, if it has
                // one.
                if (liquidacao.Deleted)
                {
                    if (liquidacao.MovimentacaoConta?.ID.ToNullIfEmpty() != null)
                        new MovimentacaoConta().Delete(liquidacao.MovimentacaoConta.ID);
                    continue;
                }

                // Reversals post as debits and everything else as credits: a Valor of 30 gives
                // Debito 30 and Credito 0 for an Estorno, and the opposite otherwise.
                var estorno = liquidacao.Tipo == LiquidacaoTituloTipo.Estorno;

                // When both an account and an entry exist, the entry is reloaded and written only
                // if its credit, debit, date or account differ from what the settlement implies.
                if (liquidacao.ContaLiquidacao?.ID.ToNullIfEmpty() != null
                    && liquidacao.MovimentacaoConta?.ID.ToNullIfEmpty() != null)
                {
                    var manager = new MovimentacaoConta();
                    liquidacao.MovimentacaoConta = manager.Get(liquidacao.MovimentacaoConta.ID);
                    if (liquidacao.MovimentacaoConta.Credito != (estorno ? decimal.Zero : liquidacao.Valor)
                        || liquidacao.MovimentacaoConta.Debito != (estorno ? liquidacao.Valor : decimal.Zero)
                        || liquidacao.MovimentacaoConta.Data != liquidacao.Data
                        || liquidacao.MovimentacaoConta.ContaContabil.ID != liquidacao.ContaLiquidacao.ID)
                    {
                        liquidacao.MovimentacaoConta.Credito = estorno ? decimal.Zero : liquidacao.Valor;
                        liquidacao.MovimentacaoConta.Debito = estorno ? liquidacao.Valor : decimal.Zero;
                        liquidacao.MovimentacaoConta.Data = liquidacao.Data;
                        liquidacao.MovimentacaoConta.ContaContabil = liquidacao.ContaLiquidacao;
                        manager.Save(liquidacao.MovimentacaoConta);
                    }
                }
                else if (liquidacao.ContaLiquidacao?.ID.ToNullIfEmpty() != null
                         && liquidacao.MovimentacaoConta?.ID.ToNullIfEmpty() == null)
                {
                    // A settlement that has an account but no entry gets an automatic,
                    // unreconciled entry (a debit for a reversal, otherwise a credit) whose origin
                    // is its instalment.
                    liquidacao.MovimentacaoConta = new ralmelio.entities.MovimentacaoConta
                    {
                        ID = Guid.NewGuid(),
                        Codigo = string.Empty,
                        ContaContabil = liquidacao.ContaLiquidacao,
                        Debito = estorno ? liquidacao.Valor : decimal.Zero,
                        Credito = estorno ? decimal.Zero : liquidacao.Valor,
                        Data = liquidacao.Data,
                        Historico = $"Liquidação Título Receber {liquidacao.Titulo.Codigo}",
                        IndicaAutomatico = true,
                        IndicaConciliado = false,
                        Origem = new ralmelio.entities.ObjetoGenerico
                        {
                            ID = liquidacao.Titulo.ID,
                            Codigo = liquidacao.Titulo.Codigo,
                            Nome = liquidacao.Titulo.Nome,
                        },
                    };

                    var manager = new MovimentacaoConta();
                    manager.Save(liquidacao.MovimentacaoConta);

                    // The settlement is saved after the entry, so it stores the new entry's ID.
                    this._data.TituloReceber.LiquidacaoTituloReceber.Save(liquidacao);
                }
                else if (liquidacao.ContaLiquidacao?.ID.ToNullIfEmpty() == null
                         && liquidacao.MovimentacaoConta?.ID.ToNullIfEmpty() != null)
                {
                    // For an entry with no account, the ID is kept aside and the settlement is
                    // saved with an empty entry ID, so it no longer points at the entry; only then
                    // is the entry deleted.
                    var movimentacaoId = liquidacao.MovimentacaoConta.ID;

                    liquidacao.MovimentacaoConta.ID = Guid.Empty;

                    this._data.TituloReceber.LiquidacaoTituloReceber.Save(liquidacao);

                    var manager = new MovimentacaoConta();
                    manager.Delete(movimentacaoId);
                }
            }

            return valor;
        }

        public void Delete(Guid id)
        {
            // Removes only the instalment row through the store; this method does not touch
            // settlements, account entries or the invoice.
            this._data.TituloReceber.Delete(id);
        }

        /// <summary>
        /// Settlement sub-manager created in the constructor over the shared store.
        /// </summary>
        public LiquidacaoTituloReceber LiquidacaoTituloReceber { get; set; }
    }
}
