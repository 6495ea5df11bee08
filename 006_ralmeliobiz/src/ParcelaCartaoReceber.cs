/*
 * Business rules for card-receivable instalments, layered over a data object whose
 * ParcelaCartaoReceber member runs the queries and saves. Reads pass straight through to that
 * member; the shorter overloads fill the from/to range filters with null and sort by "Vencimento
 * desc, Codigo" when no sort is given. PrepareNew appends an empty instalment with a computed due
 * date to a card. Prepare recomputes an instalment's totals from its settlements, and Save runs
 * Prepare, stores the instalment and re-saves the parent card when totals changed. Save then
 * brings each settlement's account movement into line with it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.biz
{
    public class ParcelaCartaoReceber
        : Base
    {
        /// <summary>
        /// Data object shared with the LiquidacaoCartaoReceber property, so both work with the same
        /// data object and its credentials.
        /// </summary>
        ralmelio.data.CartaoReceber _data;

        public ParcelaCartaoReceber(ralmelio.data.CartaoReceber data)
        {
            _data = data;
            _data.Credentials = data.Credentials;
            LiquidacaoCartaoReceber = new LiquidacaoCartaoReceber(_data);
        }

        /// <summary>
        /// Builds its own data object; the other constructor then gives that same object to
        /// LiquidacaoCartaoReceber.
        /// </summary>
        public ParcelaCartaoReceber()
            : this(new ralmelio.data.CartaoReceber())
        {
        }

        //Carregar o valor da parcela
        public ralmelio.entities.ParcelaCartaoReceber Get(System.Guid id)
        {
            // Null is returned as is for an unknown ID; settlements are loaded only for a found
            // instalment, by filtering on its ID alone.
            ralmelio.entities.ParcelaCartaoReceber result = _data.ParcelaCartaoReceber.Get(id);

            if (result != null)
            {
                result.Liquidacoes = LiquidacaoCartaoReceber.GetAll(new entities.LiquidacaoCartaoReceber() { Parcela = new entities.ParcelaCartaoReceber() { ID = result.ID } });
            }

            return result;
        }

        /// <summary>
        /// Unpaged and unsorted; both range filters are null, so only the exact-match filter
        /// applies.
        /// </summary>
        public List<ralmelio.entities.ParcelaCartaoReceber> GetAll(string chaves, ralmelio.entities.ParcelaCartaoReceber filtro)
        {
            var result = GetAll(chaves, filtro, null, null);
            return result;
        }

        public List<ralmelio.entities.ParcelaCartaoReceber> GetAll(string chaves, ralmelio.entities.ParcelaCartaoReceber filtro, string sortExpression, int skip, int take)
        {
            // An empty sort expression falls back to "Vencimento desc, Codigo", the same default
            // as the seven-argument overload.
            var result = GetAll(chaves, filtro, null, null, sortExpression.ToDefault("Vencimento desc, Codigo"), skip, take);
            return result;
        }

        public int Count(string chaves, ralmelio.entities.ParcelaCartaoReceber filtro)
        {
            var result = Count(chaves, filtro, null, null);
            return result;
        }

        public Dictionary<string, object> Totalize(string chaves, ralmelio.entities.ParcelaCartaoReceber filtro)
        {
            var result = Totalize(chaves, filtro, null, null);
            return result;
        }

        public List<ralmelio.entities.ParcelaCartaoReceber> GetAll(string chaves, ralmelio.entities.ParcelaCartaoReceber filtro, ralmelio.entities.ParcelaCartaoReceber filtroDe, ralmelio.entities.ParcelaCartaoReceber filtroAte)
        {
            var result = _data.ParcelaCartaoReceber.GetAll(chaves, filtro, filtroDe, filtroAte);
            return result;
        }

        public List<ralmelio.entities.ParcelaCartaoReceber> GetAll(string chaves, ralmelio.entities.ParcelaCartaoReceber filtro, ralmelio.entities.ParcelaCartaoReceber filtroDe, ralmelio.entities.ParcelaCartaoReceber filtroAte, string sortExpression, int skip, int take)
        {
            var result = _data.ParcelaCartaoReceber.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression.ToDefault("Vencimento desc, Codigo"), skip, take);
            return result;
        }

        public int Count(string chaves, ralmelio.entities.ParcelaCartaoReceber filtro, ralmelio.entities.ParcelaCartaoReceber filtroDe, ralmelio.entities.ParcelaCartaoReceber filtroAte)
        {
            var result = _data.ParcelaCartaoReceber.Count(chaves, filtro, filtroDe, filtroAte);
            return result;
        }

        public Dictionary<string, object> Totalize(string chaves, ralmelio.entities.ParcelaCartaoReceber filtro, ralmelio.entities.ParcelaCartaoReceber filtroDe, ralmelio.entities.ParcelaCartaoReceber filtroAte)
        {
            // Each entry names a result key and the sum it holds; ValorTaxa is summed too,
            // although Save's change check ignores it.
            string[] o = {
                 "ValorOriginal = sum(ValorOriginal)",
                 "ValorEmAberto = sum(ValorEmAberto)",
                 "ValorLiquidado = sum(ValorLiquidado)",
                 "ValorAbatido = sum(ValorAbatido)",
                 "ValorTaxa = sum(ValorTaxa)"
            };
            string[] n = null;
            string[] d = null;
            // Only the first group is returned, with no grouping columns passed; FirstOrDefault
            // gives null when GroupAll yields no row.
            var result = _data.ParcelaCartaoReceber.GroupAll(chaves, filtro, filtroDe, filtroAte, o, n, d).FirstOrDefault();
            return result;
        }

        /// <summary>
        /// Appends one more instalment to the card sale, numbered after the highest instalment not
        /// marked deleted. Its values start at zero and are set later by Prepare.
        /// </summary>
        public entities.CartaoReceber PrepareNew(entities.CartaoReceber cartao)
        {
            // Deleted instalments are passed over, so a deleted last number is given out again,
            // while one deleted in the middle leaves its number unused.
            int numeroParcelas = (cartao.Parcelas ?? new List<entities.ParcelaCartaoReceber>()).Where(a => !a.Deleted).Select(a => a.Parcela.ToInt32()).DefaultIfEmpty(0).Max();
            // A 30-day interval counts whole months, other intervals count days. With a 15 January
            // issue date and highest instalment 2, monthly gives 15 April, and a 28-day interval
            // gives 15 January plus 84 days, 9 April. A missing issue date counts from today.
            DateTime vencimentoOriginal = default(DateTime);
            DateTime vencimento = default(DateTime);

            if (cartao.Bandeira.DiasEntreParcelas == 30)
            {
                vencimentoOriginal = cartao.Emissao.GetValueOrDefault(System.DateTime.Today).AddMonths(numeroParcelas + 1);
                vencimento = Helper.Financeiro.GetVencimentoUtil(vencimentoOriginal);
            } else
            {
                vencimentoOriginal = cartao.Emissao.GetValueOrDefault(System.DateTime.Today).AddDays((numeroParcelas + 1) * cartao.Bandeira.DiasEntreParcelas.ToInt32());
                vencimento = Helper.Financeiro.GetVencimentoUtil(vencimentoOriginal);
            }

            // The next number is padded to two digits: after instalment 2 this gives Parcela "03"
            // and Codigo "#-03".
            var parcela = new entities.ParcelaCartaoReceber()
            {
                ID = Guid.NewGuid(),
                Codigo = "#-" + (numeroParcelas + 1).ToString().PadLeft(2, '0'),
                Parcela = (numeroParcelas + 1).ToString().PadLeft(2, '0'),
                Nome = cartao.Nome,
                Descricao = string.Empty,
                IndicaConciliado = false,
                Ativo = true,
                // The card by its ID and fee rate, which Prepare and the settlements read: the whole card
                // would hold this instalment in its own list, a loop that the screen's answer can't carry.
                Cartao = new entities.CartaoReceber { ID = cartao.ID, PercentualTaxa = cartao.PercentualTaxa },
                IndicaRestrito = cartao.IndicaRestrito,
                ValorOriginal = 0,
                ValorLiquidado = 0,
                ValorAbatido = 0,
                ValorEmAberto = 0,
                ValorTaxa = 0,
                VencimentoOriginal = vencimentoOriginal,
                Vencimento = vencimento
            };

            // A card with no list gets a new one here, so the returned card always holds the new
            // instalment.
            cartao.Parcelas = cartao.Parcelas ?? new List<entities.ParcelaCartaoReceber>();
            cartao.Parcelas.Add(parcela);

            return cartao;
        }

        //Chamar esse método de cada opção quando inserir uma nova 
        //liquidação
        public entities.ParcelaCartaoReceber Prepare(entities.ParcelaCartaoReceber item)
        {
            // Divisor that reads PercentualTaxa as a percentage: ValorOriginal 200 at rate 2.5
            // gives ValorTaxa 5.00.
            decimal parcelasCartao = 100;

            item.Liquidacoes = item.Liquidacoes ?? new List<entities.LiquidacaoCartaoReceber>();
            var abatimentos = new List<entities.LiquidacaoCartaoTipo>() { entities.LiquidacaoCartaoTipo.Abatimento };
            var estornos = new List<entities.LiquidacaoCartaoTipo>() { entities.LiquidacaoCartaoTipo.Estorno };
            var somar = new List<entities.LiquidacaoCartaoTipo>() { entities.LiquidacaoCartaoTipo.Recebimento };

            // The flag is set on every settlement, deleted ones included. Tipo.Value throws when a
            // settlement has no type.
            item.Liquidacoes.ForEach(a => a.IndicaAbatimento = abatimentos.Contains(a.Tipo.Value));
            item.Vencimento = Helper.Financeiro.GetVencimentoUtil(item.VencimentoOriginal.GetValueOrDefault(DateTime.Today));
            // Receipts minus reversals, ignoring deleted settlements. With original 200, receipts
            // 150, a reversal of 30 and an abatement of 20, ValorLiquidado is 120, ValorAbatido 20
            // and ValorEmAberto 60.
            item.ValorLiquidado = item.Liquidacoes.Where(a => !a.Deleted && somar.Contains(a.Tipo.Value)).Sum(s => s.Valor).GetValueOrDefault()
                            - item.Liquidacoes.Where(a => !a.Deleted && estornos.Contains(a.Tipo.Value)).Sum(s => s.Valor).GetValueOrDefault();
            item.ValorAbatido = item.Liquidacoes.Where(a => !a.Deleted && abatimentos.Contains(a.Tipo.Value)).Sum(s => s.Valor).GetValueOrDefault();
            item.ValorEmAberto = item.ValorOriginal - item.ValorLiquidado - item.ValorAbatido;            
            // Needs Cartao and its PercentualTaxa set, as the stub from PrepareNew provides.
            item.ValorTaxa = (item.ValorOriginal * (decimal)item.Cartao.PercentualTaxa.Value) / parcelasCartao;

            // This check also covers deleted settlements and runs after the values above are
            // written, so a rejected item is already recalculated.
            if (item.Liquidacoes.Any(a => a.IndicaAbatimento.GetValueOrDefault(false) && !a.Observacoes.ToHasValue()))
                throw new System.BusinessException("A liquidação com abatimento ou cancelamento deve conter um motivo na observação.");

            return item;
        }

        public entities.ParcelaCartaoReceber Save(entities.ParcelaCartaoReceber item)
        {

            // The stored copy is read before saving, because it is the only baseline for the
            // change check below.
            var old = Get(item.ID);
            var parcela = Prepare(item);
            parcela = _data.ParcelaCartaoReceber.Save(parcela);

            // A new instalment, or a change in any of the four totals other than ValorTaxa, makes
            // the parent card be reloaded and saved. The saved card replaces the reference on the
            // instalment.
            if (old == null || old.ValorOriginal != parcela.ValorOriginal || old.ValorAbatido != parcela.ValorAbatido || old.ValorLiquidado != parcela.ValorLiquidado || old.ValorEmAberto != parcela.ValorEmAberto)
            {
                if(parcela.Cartao == null || !parcela.Cartao.ID.ToNullIfEmpty().HasValue)
                    throw new System.BusinessException("Não foi possível recalcular o lançamento de cartão '" + parcela.Codigo + "', porque a referência para este cartão não foi preenchina neste lançamento.");

                // A fresh card business object is used rather than _data; an unknown card ID skips
                // the re-save silently.
                CartaoReceber cr = new CartaoReceber();
                var cartao = cr.Get(parcela.Cartao.ID);

                if (cartao != null)
                    parcela.Cartao = cr.Save(cartao);
            }

            // Each settlement lands in one of three branches, or none when it has neither an
            // account nor a movement. A reversal posts as a debit and every other type as a
            // credit.
            foreach (var liquidacao in item.Liquidacoes ?? new List<entities.LiquidacaoCartaoReceber>())
            {
                if (!liquidacao.Deleted && liquidacao.ContaLiquidacao != null && liquidacao.ContaLiquidacao.ID.ToNullIfEmpty().HasValue && liquidacao.MovimentacaoConta != null && liquidacao.MovimentacaoConta.ID.ToNullIfEmpty().HasValue)
                {                    
                    MovimentacaoConta mv = new MovimentacaoConta();
                    // Replaces the settlement's movement with the stored copy, so the comparison
                    // runs against what is saved, not what the caller sent.
                    liquidacao.MovimentacaoConta = mv.Get(liquidacao.MovimentacaoConta.ID);
                    var estorno = liquidacao.Tipo == entities.LiquidacaoCartaoTipo.Estorno;
                    // The movement is rewritten only when amount side, date or account differ. The
                    // settlement itself is not re-saved in this branch.
                    if(liquidacao.MovimentacaoConta.Credito != (estorno ? 0 : liquidacao.Valor) || liquidacao.MovimentacaoConta.Debito != (estorno ? liquidacao.Valor : 0) || liquidacao.MovimentacaoConta.Data != liquidacao.Data || liquidacao.MovimentacaoConta.ContaContabil.ID != liquidacao.ContaLiquidacao.ID)
                    {
                        liquidacao.MovimentacaoConta.Credito = estorno ? 0 : liquidacao.Valor;
                        liquidacao.MovimentacaoConta.Debito = estorno ? liquidacao.Valor : 0;
                        liquidacao.MovimentacaoConta.Data = liquidacao.Data;
                        liquidacao.MovimentacaoConta.ContaContabil = liquidacao.ContaLiquidacao;
                        mv.Save(liquidacao.MovimentacaoConta);                        
                    }                                        
                }
                else if (!liquidacao.Deleted && liquidacao.ContaLiquidacao != null && liquidacao.ContaLiquidacao.ID.ToNullIfEmpty().HasValue && (liquidacao.MovimentacaoConta == null || !liquidacao.MovimentacaoConta.ID.ToNullIfEmpty().HasValue))
                {
                    // New automatic movement, unreconciled, whose origin points back at the
                    // settlement's instalment, so liquidacao.Parcela must be set.
                    liquidacao.MovimentacaoConta = new entities.MovimentacaoConta()
                    {
                        ID = System.Guid.NewGuid(),
                        Codigo = string.Empty,
                        ContaContabil = liquidacao.ContaLiquidacao,
                        Debito = liquidacao.Tipo == entities.LiquidacaoCartaoTipo.Estorno ? liquidacao.Valor : 0,
                        Credito = liquidacao.Tipo == entities.LiquidacaoCartaoTipo.Estorno ? 0 : liquidacao.Valor,
                        Data = liquidacao.Data,
                        Historico = "Liquidação Parcela Cartão " + liquidacao.Parcela.Codigo,
                        IndicaAutomatico = true,
                        IndicaConciliado = false,
                        Origem = new ObjetoGenerico()
                        {
                            ID = liquidacao.Parcela.ID,
                            Codigo = liquidacao.Parcela.Codigo,
                            Nome = liquidacao.Parcela.Nome
                        }
                    };

                    MovimentacaoConta mc = new MovimentacaoConta();
                    // The movement is saved first and the settlement after it, so the settlement's
                    // stored link points at a movement that already exists.
                    mc.Save(liquidacao.MovimentacaoConta);
                    _data.ParcelaCartaoReceber.LiquidacaoCartaoReceber.Save(liquidacao);
                }else if ((liquidacao.Deleted || liquidacao.ContaLiquidacao == null || !liquidacao.ContaLiquidacao.ID.ToNullIfEmpty().HasValue) && liquidacao.MovimentacaoConta != null && liquidacao.MovimentacaoConta.ID.ToNullIfEmpty().HasValue)
                {
                    // Deleted or account-less settlement with a movement: the link is cleared and
                    // the settlement saved before the movement is deleted by the kept ID.
                    var idMv = liquidacao.MovimentacaoConta.ID;
                    liquidacao.MovimentacaoConta.ID = System.Guid.Empty;
                    _data.ParcelaCartaoReceber.LiquidacaoCartaoReceber.Save(liquidacao);
                    MovimentacaoConta mc = new MovimentacaoConta();
                    mc.Delete(idMv);
                }
            }

            return parcela;
        }

        /// <summary>
        /// Settlement rules sharing this instance's data object; Get uses it to load an
        /// instalment's settlements.
        /// </summary>
        public LiquidacaoCartaoReceber LiquidacaoCartaoReceber { get; set; }
        /// <summary>
        /// Removes the instalment by ID through the data layer alone, without the movement and card
        /// steps that Save performs.
        /// </summary>
        public void Delete(System.Guid id)
        {
            _data.ParcelaCartaoReceber.Delete(id);
        }
    }
}
