/*
 * Business logic for payable titles: reads, filtered lists, counts and totals, plus a save that
 * keeps balances, the owning invoice and bank movements consistent. One data object is shared with
 * the child `LiquidacaoTituloPagar` exposed at the end. `Save` runs in a fixed order. It reads the
 * stored copy, recomputes the amounts from the settlements with `Prepare` and writes the title. If
 * any amount changed, it re-saves the invoice, then creates, updates or deletes each settlement's
 * bank movement.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.biz
{
    // Biz Class
    public class TituloPagar : Base
    {
        // Constructors
        private ralmelio.data.FaturaPagar _data;
        public TituloPagar(ralmelio.data.FaturaPagar data)
        {
            _data = data;
            // The child receives the same data object, so both classes work against one instance.
            LiquidacaoTituloPagar = new LiquidacaoTituloPagar(_data);
        }
        public TituloPagar() : this(new ralmelio.data.FaturaPagar()) { }

        // Getters
        public ralmelio.entities.TituloPagar Get(Guid id)
        {
            // Loads the title and then attaches its settlements fetched by title ID; a missing
            // title comes back null without that lookup, which `Save` uses to detect a new title.
            var _return = _data.TituloPagar.Get(id);

            if (_return != null)
            {
                _return.Liquidacoes = _data.TituloPagar.LiquidacaoTituloPagar.GetAll(new ralmelio.entities.LiquidacaoTituloPagar { Titulo = new ralmelio.entities.TituloPagar { ID = _return.ID } });
            }
            
            return _return;
        }

        public List<ralmelio.entities.TituloPagar> GetAll(string chaves, ralmelio.entities.TituloPagar filtro)
        {
            // Shorter overloads delegate to the range overloads with null `filtroDe` and
            // `filtroAte`.
            var _return = GetAll(chaves, filtro, null, null);
            return _return;
        }

        public List<ralmelio.entities.TituloPagar> GetAll(string chaves, ralmelio.entities.TituloPagar filtro, string sortExpression, int skip, int take)
        {
            var _return = GetAll(chaves, filtro, null, null, sortExpression, skip, take);
            return _return;
        }

        public int Count(string chaves, ralmelio.entities.TituloPagar filtro)
        {
            var _return = Count(chaves, filtro, null, null);
            return _return;
        }

        public Dictionary<string, object> Totalize(string chaves, ralmelio.entities.TituloPagar filtro)
        {
            var _return = Totalize(chaves, filtro, null, null);
            return _return;
        }

        public List<ralmelio.entities.TituloPagar> GetAll(string chaves, ralmelio.entities.TituloPagar filtro, ralmelio.entities.TituloPagar filtroDe, ralmelio.entities.TituloPagar filtroAte)
        {
            var _return = _data.TituloPagar.GetAll(chaves, filtro, filtroDe, filtroAte);
            return _return;
        }

        public List<ralmelio.entities.TituloPagar> GetAll(string chaves, ralmelio.entities.TituloPagar filtro, ralmelio.entities.TituloPagar filtroDe, ralmelio.entities.TituloPagar filtroAte, string sortExpression, int skip, int take)
        {
            // The string given to `ToDefault` is the fallback order: invoice issue date
            // descending, then code.
            var _return = _data.TituloPagar.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression.ToDefault("[Fatura.Emissao] desc, Codigo"), skip, take);
            return _return;
        }

        public int Count(string chaves, ralmelio.entities.TituloPagar filtro, ralmelio.entities.TituloPagar filtroDe, ralmelio.entities.TituloPagar filtroAte)
        {
            var _return = _data.TituloPagar.Count(chaves, filtro, filtroDe, filtroAte);
            return _return;
        }

        public Dictionary<string, object> Totalize(string chaves, ralmelio.entities.TituloPagar filtro, ralmelio.entities.TituloPagar filtroDe, ralmelio.entities.TituloPagar filtroAte)
        {
            // Each entry is "alias = aggregate", read by `GroupAll`; with no grouping columns or
            // extra filters a single row is expected, and `FirstOrDefault` yields null if none
            // comes back.
            var _totalizadores = new[] {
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
            var _agrupadores = default(string[]);
            var _filtros = default(string[]);

            var _return = _data.TituloPagar.GroupAll(chaves, filtro, filtroDe, filtroAte, _totalizadores, _agrupadores, _filtros).FirstOrDefault();
            return _return;
        }

        // Setters
        public ralmelio.entities.FaturaPagar PrepareNew(ralmelio.entities.FaturaPagar fatura)
        {
            // The competence month is taken from the invoice issue date; `Emissao.Value` throws
            // when that date is null.
            var competencia = new Competencia().GetMes(fatura.Emissao.Value);
            // The new title starts with every amount at zero, an empty settlement list and today
            // as original due date, while `Vencimento` is today adjusted by `GetVencimentoUtil`;
            // it is only appended, not saved.
            var _novo = new ralmelio.entities.TituloPagar
            {
                ID = Guid.NewGuid(),
                Fatura = new ralmelio.entities.FaturaPagar { ID = fatura.ID, Codigo = fatura.Codigo },
                ValorOriginal = 0 * 1.0m,
                ValorAbatido = 0 * 1.0m,
                ValorLiquidado = 0 * 1.0m,
                ValorEmAberto = 0 * 1.0m,
                Liquidacoes = new List<ralmelio.entities.LiquidacaoTituloPagar>(),
                Ativo = true,
                Codigo = string.Empty,
                Competencia = competencia,
                VencimentoOriginal = DateTime.Today,
                Vencimento = Helper.Financeiro.GetVencimentoUtil(DateTime.Today),
            };
            fatura.Titulos = fatura.Titulos ?? new List<ralmelio.entities.TituloPagar>();
            fatura.Titulos.Add(_novo);
            return fatura;
        }

        public ralmelio.entities.TituloPagar Prepare(ralmelio.entities.TituloPagar item)
        {
            // A null list becomes empty so the sums below give zero instead of failing.
            item.Liquidacoes = item.Liquidacoes ?? new List<ralmelio.entities.LiquidacaoTituloPagar>();

            var abatimentos = new List<ralmelio.entities.LiquidacaoTituloTipo> {
                ralmelio.entities.LiquidacaoTituloTipo.Abatimento,
                ralmelio.entities.LiquidacaoTituloTipo.AbatimentoPorDevolucao,
            };
            var estornos = new List<ralmelio.entities.LiquidacaoTituloTipo> {
                ralmelio.entities.LiquidacaoTituloTipo.Estorno,
            };
            var descontar = new List<ralmelio.entities.LiquidacaoTituloTipo> {
                ralmelio.entities.LiquidacaoTituloTipo.Atualizacao,
                ralmelio.entities.LiquidacaoTituloTipo.AcrescimoPorMultaAtraso,
                ralmelio.entities.LiquidacaoTituloTipo.AcrescimoPorJurosAtraso,
                ralmelio.entities.LiquidacaoTituloTipo.Desconto,
            };
            var somar = new List<ralmelio.entities.LiquidacaoTituloTipo> {
                ralmelio.entities.LiquidacaoTituloTipo.Pagamento,
            };

            // The rebate flag is recomputed for every settlement, deleted ones included; a
            // settlement with null `Tipo` throws here.
            foreach (var liquidacao in item.Liquidacoes)
                liquidacao.IndicaAbatimento = abatimentos.Contains(liquidacao.Tipo.Value);
            
            // Deleted settlements are excluded. Example: payments 100 and 50 with a 30 `Estorno`
            // give `ValorLiquidado` 120.
            item.ValorLiquidado = item.Liquidacoes.Where(a => !a.Deleted && somar.Contains(a.Tipo.Value)).Sum(s => s.Valor).GetValueOrDefault(0) - item.Liquidacoes.Where(a => !a.Deleted && estornos.Contains(a.Tipo.Value)).Sum(s => s.Valor).GetValueOrDefault(0);
            item.ValorAbatido = item.Liquidacoes.Where(a => !a.Deleted && abatimentos.Contains(a.Tipo.Value)).Sum(s => s.Valor).GetValueOrDefault(0);
            // `ValorOriginal` is kept as given, so with original 200, 120 settled and a 20 rebate
            // the open balance is 60.
            item.ValorEmAberto = item.ValorOriginal - item.ValorLiquidado - item.ValorAbatido;
            
            return item;
        }

        public ralmelio.entities.TituloPagar Save(ralmelio.entities.TituloPagar item)
        {
            // The stored copy is read before `Prepare` and the write, so the old amounts can be
            // compared afterwards.
            var original = this.Get(item.ID);
            var _item = Prepare(item);
            _item = _data.TituloPagar.Save(_item);

            // A new title or a change in any of the four amounts triggers the invoice re-save; a
            // missing invoice reference throws only after the title has been written.
            if (original == null || original.ValorOriginal != _item.ValorOriginal || original.ValorAbatido != _item.ValorAbatido || original.ValorLiquidado != _item.ValorLiquidado || original.ValorEmAberto != _item.ValorEmAberto)
            {
                //recalcula a fatura por causa do impacto dos lançamentos no título.
                if (_item.Fatura  == null || !_item.Fatura.ID.ToNullIfEmpty().HasValue)
                    throw new BusinessException($"Não foi possível recalcular a fatura para o título '{_item.Codigo}', porque a referência para a fatura não foi preenchina neste título.");

                var fat = new FaturaPagar();
                // The invoice is reloaded and saved through its own business class; if it is not
                // found, the recalculation is skipped.
                var fature = fat.Get(_item.Fatura.ID);
                if (fature != null)
                    _item.Fatura = fat.Save(fature);
            }
            
            // Each settlement keeps its bank movement in step: account plus movement means update,
            // account without movement means insert, movement without account means delete. With
            // neither, nothing happens. A deleted settlement only has its movement deleted.
            foreach (var liquidacao in (item.Liquidacoes ?? new List<ralmelio.entities.LiquidacaoTituloPagar>()))
            {                
                if (!liquidacao.Deleted && liquidacao.ContaLiquidacao?.ID.ToNullIfEmpty().HasValue == true && liquidacao.MovimentacaoConta?.ID.ToNullIfEmpty().HasValue == true)
                {
                                        
                    //update
                    var mov = new MovimentacaoConta();
                    // The stored movement replaces the one on the settlement, so the comparison
                    // below is against persisted values.
                    liquidacao.MovimentacaoConta = mov.Get(liquidacao.MovimentacaoConta.ID);
                    var estorno = liquidacao.Tipo == ralmelio.entities.LiquidacaoTituloTipo.Estorno;
                    // The movement is saved again only when amount, date or account differ, so
                    // unchanged settlements cause no writes. A reversal is a credit.
                    if (liquidacao.MovimentacaoConta.Debito != (estorno ? 0 : liquidacao.Valor) || liquidacao.MovimentacaoConta.Credito != (estorno ? liquidacao.Valor : 0) || liquidacao.MovimentacaoConta.Data != liquidacao.Data || liquidacao.MovimentacaoConta.ContaContabil.ID != liquidacao.ContaLiquidacao.ID)
                    {
                        //apenas se houver mudança comum no debito, credito, data e contacontabil.
                        liquidacao.MovimentacaoConta.Debito = estorno ? 0 : liquidacao.Valor;
                        liquidacao.MovimentacaoConta.Credito = estorno ? liquidacao.Valor : 0;
                        liquidacao.MovimentacaoConta.Data = liquidacao.Data;
                        liquidacao.MovimentacaoConta.ContaContabil = liquidacao.ContaLiquidacao;
                        // The settlement is not saved again here because its movement ID is
                        // unchanged.
                        mov.Save(liquidacao.MovimentacaoConta);
                    }
                }
                else if (!liquidacao.Deleted && liquidacao.ContaLiquidacao?.ID.ToNullIfEmpty().HasValue == true && liquidacao.MovimentacaoConta?.ID.ToNullIfEmpty().HasValue != true)
                {
                    //insert
                    var estorno = liquidacao.Tipo == ralmelio.entities.LiquidacaoTituloTipo.Estorno;
                    // The new movement is automatic and unreconciled, points back to the title as
                    // origin, and needs `liquidacao.Titulo` to be non-null for its history and
                    // origin.
                    liquidacao.MovimentacaoConta = new ralmelio.entities.MovimentacaoConta { ID = Guid.NewGuid(), Codigo = string.Empty, ContaContabil = liquidacao.ContaLiquidacao, Debito = estorno ? 0 : liquidacao.Valor, Credito = estorno ? liquidacao.Valor : 0 * 1.0m, Data = liquidacao.Data,
                        Historico = $"Liquidação Título Pagar {liquidacao.Titulo.Codigo}", IndicaAutomatico = true, IndicaConciliado = false,
                        Origem = new ralmelio.entities.ObjetoGenerico { ID = liquidacao.Titulo.ID, Codigo = liquidacao.Titulo.Codigo, Nome = liquidacao.Titulo.Nome }
                    };
                    var mov = new MovimentacaoConta();
                    mov.Save(liquidacao.MovimentacaoConta);
                    // The movement is stored first, then the settlement is saved so it keeps the
                    // new movement ID.
                    _data.TituloPagar.LiquidacaoTituloPagar.Save(liquidacao);
                }
                else if ((liquidacao.Deleted || liquidacao.ContaLiquidacao?.ID.ToNullIfEmpty().HasValue != true) && liquidacao.MovimentacaoConta?.ID.ToNullIfEmpty().HasValue == true)
                {
                    //excluir
                    var movtoelete = liquidacao.MovimentacaoConta.ID;
                    // The link is cleared and saved before the movement is deleted, so the
                    // settlement no longer refers to it when deletion happens.
                    liquidacao.MovimentacaoConta.ID = Guid.Empty;
                    _data.TituloPagar.LiquidacaoTituloPagar.Save(liquidacao);
                    var mov = new MovimentacaoConta();
                    mov.Delete(movtoelete);
                }
                
                
            }//liquidacoes
            // The returned title is the one from the data layer, with `Fatura` replaced by the
            // saved invoice when a recalculation ran.
            return _item;
        }

        public void Delete(Guid id)
        {
            // Deletes only the title row; settlements, bank movements and the invoice totals are
            // not touched here.
            _data.TituloPagar.Delete(id);
        }

        // Children
        public LiquidacaoTituloPagar LiquidacaoTituloPagar { get; set; }
    }
}
