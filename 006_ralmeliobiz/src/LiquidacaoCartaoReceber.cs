/*
 * Business-layer access to card-installment liquidations, handing reads, counts, saves and deletes
 * to the liquidation repository reached through a ralmelio.data.CartaoReceber instance. PrepareNew
 * splits an installment's open amount into a receipt entry and, when the card has a fee, a
 * separate deduction entry for that fee. Save persists a liquidation. When the liquidation names a
 * settlement account but has no account movement, Save creates one through the MovimentacaoConta
 * business class and saves the liquidation again so the movement is stored with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.biz
{
    public class LiquidacaoCartaoReceber
        : Base
    {
        /// <summary>
        /// Data context. When ParcelaCartaoReceber builds this class, it passes its own instance,
        /// so both classes work through one object.
        /// </summary>
        ralmelio.data.CartaoReceber _data;
        public LiquidacaoCartaoReceber(ralmelio.data.CartaoReceber data)
        {
            _data = data;
        }

        public LiquidacaoCartaoReceber()
            : this(new ralmelio.data.CartaoReceber())
        {
        }

        public ralmelio.entities.LiquidacaoCartaoReceber Get(System.Guid id)
        {
            var result = _data.ParcelaCartaoReceber.LiquidacaoCartaoReceber.Get(id);
            return result;
        }

        public List<ralmelio.entities.LiquidacaoCartaoReceber> GetAll(ralmelio.entities.LiquidacaoCartaoReceber filtro)
        {
            var result = _data.ParcelaCartaoReceber.LiquidacaoCartaoReceber.GetAll(filtro);
            return result;
        }

        /// <summary>
        /// The paged overloads pass sortExpression, skip and take through unchanged. Unlike
        /// ParcelaCartaoReceber, no default ordering is applied here.
        /// </summary>
        public List<ralmelio.entities.LiquidacaoCartaoReceber> GetAll(ralmelio.entities.LiquidacaoCartaoReceber filtro, string sortExpression, int skip, int take)
        {
            var result = _data.ParcelaCartaoReceber.LiquidacaoCartaoReceber.GetAll(filtro, sortExpression, skip, take);
            return result;
        }

        public int Count(ralmelio.entities.LiquidacaoCartaoReceber filtro)
        {
            var result = _data.ParcelaCartaoReceber.LiquidacaoCartaoReceber.Count(filtro);
            return result;
        }

        public List<ralmelio.entities.LiquidacaoCartaoReceber> GetAll(ralmelio.entities.LiquidacaoCartaoReceber filtro, ralmelio.entities.LiquidacaoCartaoReceber filtroDe, ralmelio.entities.LiquidacaoCartaoReceber filtroAte)
        {
            var result = _data.ParcelaCartaoReceber.LiquidacaoCartaoReceber.GetAll(filtro, filtroDe, filtroAte);
            return result;
        }

        public List<ralmelio.entities.LiquidacaoCartaoReceber> GetAll(ralmelio.entities.LiquidacaoCartaoReceber filtro, ralmelio.entities.LiquidacaoCartaoReceber filtroDe, ralmelio.entities.LiquidacaoCartaoReceber filtroAte, string sortExpression, int skip, int take)
        {
            var result = _data.ParcelaCartaoReceber.LiquidacaoCartaoReceber.GetAll(filtro, filtroDe, filtroAte, sortExpression, skip, take);
            return result;
        }

        public int Count(ralmelio.entities.LiquidacaoCartaoReceber filtro, ralmelio.entities.LiquidacaoCartaoReceber filtroDe, ralmelio.entities.LiquidacaoCartaoReceber filtroAte)
        {
            var result = _data.ParcelaCartaoReceber.LiquidacaoCartaoReceber.Count(filtro, filtroDe, filtroAte);
            return result;
        }

        /// <summary>
        /// Only appends proposed liquidations to the installment in memory; nothing is persisted
        /// here.
        /// </summary>
        public entities.ParcelaCartaoReceber PrepareNew(entities.ParcelaCartaoReceber parcela)
        {
            // A missing card or a null percentage falls back to 0. That gives a fee of 0, so the
            // deduction entry below is skipped.
            Single percentualTaxa = parcela.Cartao?.PercentualTaxa ?? (Single)0;

            // The fee is the open amount times the percentage, rounded to 2 places with
            // Math.Round's default to-even rule. For example, an open amount of 100.00 at 2.5
            // gives 2.50. A null open amount counts as 0.
            decimal valorTaxa = Math.Round(parcela.ValorEmAberto.GetValueOrDefault() * (decimal)percentualTaxa / 100, 2);

            // Existing entries are kept and the new ones are appended, so calling this twice adds
            // the pair twice.
            parcela.Liquidacoes = parcela.Liquidacoes ?? new List<entities.LiquidacaoCartaoReceber>();
            // The receipt is the open amount net of the fee, 97.50 in the example, dated today.
            // Its Parcela is a new object carrying only ID and Codigo.
            parcela.Liquidacoes.Add(new entities.LiquidacaoCartaoReceber()
            {
                ID = System.Guid.NewGuid(),
                Parcela = new entities.ParcelaCartaoReceber()
                {
                    ID = parcela.ID,
                    Codigo = parcela.Codigo
                },
                Data = System.DateTime.Today,
                Tipo = entities.LiquidacaoCartaoTipo.Recebimento,
                Valor = parcela.ValorEmAberto.GetValueOrDefault() - valorTaxa,
                IndicaAbatimento = false
            });

            // Only a positive fee gets a deduction entry. Its fixed Observacoes text satisfies
            // ParcelaCartaoReceber.Prepare, which rejects deductions without a note.
            if(valorTaxa > 0)
                parcela.Liquidacoes.Add(new entities.LiquidacaoCartaoReceber()
                {
                    ID = System.Guid.NewGuid(),
                    Parcela = new entities.ParcelaCartaoReceber()
                    {
                        ID = parcela.ID,
                        Codigo = parcela.Codigo
                    },
                    Data = System.DateTime.Today,
                    Tipo = entities.LiquidacaoCartaoTipo.Abatimento,
                    Valor = valorTaxa,
                    IndicaAbatimento = true,
                    Observacoes = "Abatimento de taxa de administração."
                });
            

            return parcela;
        }

        public entities.LiquidacaoCartaoReceber Prepare(entities.LiquidacaoCartaoReceber item)
        {
            return item;
        }

        /// <summary>
        /// The object returned by the repository replaces item, so the check below sees the state
        /// returned by the save.
        /// </summary>
        public entities.LiquidacaoCartaoReceber Save(entities.LiquidacaoCartaoReceber item)
        {
            item = _data.ParcelaCartaoReceber.LiquidacaoCartaoReceber.Save(item);

            // A movement is created only when the settlement account has a non-empty ID and no
            // movement with a non-empty ID exists yet.
            if (item.ContaLiquidacao != null && item.ContaLiquidacao.ID.ToNullIfEmpty().HasValue && (item.MovimentacaoConta == null || !item.MovimentacaoConta.ID.ToNullIfEmpty().HasValue))
            {
                // The movement puts the full Valor on the credit side with zero debit, whatever
                // the Tipo. It is dated like the liquidation and records the installment as its
                // origin, so item.Parcela must be set.
                item.MovimentacaoConta = new entities.MovimentacaoConta()
                {
                    ID = System.Guid.NewGuid(),
                    Codigo = string.Empty,
                    ContaContabil = item.ContaLiquidacao,
                    Debito = 0,
                    Credito = item.Valor,
                    Data = item.Data,
                    Historico = "Liquidação Parcela Cartão " + item.Parcela.Codigo,
                    IndicaAutomatico = true,
                    IndicaConciliado = false,
                    Origem = new ObjetoGenerico()
                    {
                        ID = item.Parcela.ID,
                        Codigo = item.Parcela.Codigo,
                        Nome = item.Parcela.Nome
                    }
                };

                // The movement is saved before the liquidation's second save, so the stored link
                // points at an existing movement. The second save's return value is not kept.
                MovimentacaoConta mc = new MovimentacaoConta();
                mc.Save(item.MovimentacaoConta);
                _data.ParcelaCartaoReceber.LiquidacaoCartaoReceber.Save(item);
            }

            return item;
        }

        public void Delete(System.Guid id)
        {
            _data.ParcelaCartaoReceber.LiquidacaoCartaoReceber.Delete(id);
        }
    }
}
