/*
 * Handles receivable cheques. It reads, lists, counts and totals them through a data.ChequeReceber
 * instance, and validates and recalculates a cheque before saving it. The same data instance is
 * handed to the LiquidacaoChequeReceber component, so both layers work on one data object, and the
 * Credentials setter updates that object and its liquidation member together. Get attaches the
 * cheque's movements. Prepare derives Vencimento, ValorLiquidado and ValorEmAberto from those
 * movements and enforces the full-value liquidation and devolução rules. Save always runs Prepare
 * before persisting.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using ralmelio.data;
using ralmelio.entities;

namespace ralmelio.biz
{
    public class ChequeReceber : Base
    {
        private data.ChequeReceber _data;

        public override Guid Credentials
        {
            get { return _data.Credentials; }
            set
            {
                // Both the cheque data object and its liquidation member must receive the
                // credentials, because LiquidacaoChequeReceber calls go through
                // _data.LiquidacaoChequeReceber.
                _data.Credentials = value;
                _data.LiquidacaoChequeReceber.Credentials = value;
            }
        }

        public ChequeReceber(data.ChequeReceber data)
        {
            _data = data;
            // Passing _data rather than a new instance keeps the liquidation component on the same
            // data object, and so on the same credentials.
            LiquidacaoChequeReceber = new LiquidacaoChequeReceber(_data);
        }

        public ChequeReceber() : this(new data.ChequeReceber()) { }

        public entities.ChequeReceber Get(Guid id)
        {
            entities.ChequeReceber item = _data.Get(id);

            // Movements are loaded only when the cheque exists, by filtering on a stub cheque that
            // carries just the ID; a missing cheque returns null with no movement lookup.
            if (item != null)
                item.Liquidacoes = LiquidacaoChequeReceber.GetAll(new entities.LiquidacaoChequeReceber { Cheque = new entities.ChequeReceber { ID = item.ID } });

            return item;
        }

        public List<entities.ChequeReceber> GetAll(string chaves, entities.ChequeReceber filtro)
        {
            var result = _data.GetAll(chaves, filtro);

            return result;
        }

        public List<entities.ChequeReceber> GetAll(string chaves, entities.ChequeReceber filtro, string sortExpression, int skip, int take)
        {
            var result = _data.GetAll(chaves, filtro, sortExpression, skip, take);

            return result;
        }

        public int Count(string chaves, entities.ChequeReceber filtro)
        {
            int result = _data.Count(chaves, filtro);

            return result;
        }

        public Dictionary<string, object> Totalize(string chaves, entities.ChequeReceber filtro)
        {
            // No range filters: the range overload is called with null filtroDe and filtroAte.
            return Totalize(chaves, filtro, null, null);
        }

        public List<entities.ChequeReceber> GetAll(string chaves, entities.ChequeReceber filtro, entities.ChequeReceber filtroDe,
            entities.ChequeReceber filtroAte)
        {
            var result = _data.GetAll(chaves, filtro, filtroDe, filtroAte);

            return result;
        }

        public List<entities.ChequeReceber> GetAll(string chaves, entities.ChequeReceber filtro, entities.ChequeReceber filtroDe,
            entities.ChequeReceber filtroAte, string sortExpression, int skip, int take)
        {
            var result = _data.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression, skip, take);

            return result;
        }

        public int Count(string chaves, entities.ChequeReceber filtro, entities.ChequeReceber filtroDe,
            entities.ChequeReceber filtroAte)
        {
            int result = _data.Count(chaves, filtro, filtroDe, filtroAte);

            return result;
        }

        public Dictionary<string, object> Totalize(string chaves, entities.ChequeReceber filtro, entities.ChequeReceber filtroDe,
            entities.ChequeReceber filtroAte)
        {
            // Aggregate expressions are passed to GroupAll as text, each aliasing the sum of one
            // money column.
            var _totais = new[]
                {
                    "ValorOriginal = sum(ValorOriginal)", 
                    "ValorEmAberto = sum(ValorEmAberto)", 
                    "ValorLiquidado = sum(ValorLiquidado)", 
                    "ValorAbatido = sum(ValorAbatido)"
                };

            string[] _group = null;
            string[] _sortExpression = null;
            // With no grouping or sort, the aggregation is expected to yield one row;
            // FirstOrDefault returns null if no row comes back.
            var result = _data.GroupAll(chaves, filtro, filtroDe, filtroAte, _totais, _group, _sortExpression).FirstOrDefault();

            return result;
        }

        public entities.ChequeReceber PrepareNew()
        {
            // Defaults for a new cheque. All amounts are zero, so Prepare rejects it until
            // ValorOriginal is filled. Vencimento is today's date adjusted by GetVencimentoUtil.
            var _item = new entities.ChequeReceber
                            {
                                ID = Guid.NewGuid(),
                                Codigo = string.Empty,
                                Nome = "Cheque a Receber",
                                Ativo = true,
                                Emissao = DateTime.Today,
                                VencimentoOriginal = DateTime.Today,
                                Vencimento = Helper.Financeiro.GetVencimentoUtil(DateTime.Today),
                                ValorOriginal = default(decimal),
                                ValorEmAberto = default(decimal),
                                ValorLiquidado = default(decimal),
                                ValorAbatido = default(decimal),
                                IndicaCruzado = false,
                                Cliente = new entities.Cliente(),
                                Filial = new entities.Filial(),
                                Numero = string.Empty,
                                Liquidacoes = new List<entities.LiquidacaoChequeReceber>()
                            };

            return _item;
        }

        public entities.ChequeReceber Prepare(entities.ChequeReceber item)
        {
            if (ReferenceEquals(item, null)) throw new BusinessException("Nenhum objeto informado para validação.");

            if(!item.VencimentoOriginal.HasValue)
                throw new BusinessException("O vencimento do cheque deve ser informado");

            if (item.ValorOriginal == 0) throw new BusinessException("O valor do cheque deve ser informado.");
            if (item.ValorOriginal < 0) throw new BusinessException("O valor do cheque não pode ser negativo.");

            if (item.Banco.IsNull() || !item.Banco.ID.ToNullIfEmpty().HasValue) throw new BusinessException("O banco deve ser informado.");
            if(string.IsNullOrWhiteSpace(item.Agencia)) throw new BusinessException("O agência deve ser informado.");
            if(string.IsNullOrWhiteSpace(item.ContaCorrente)) throw new BusinessException("A conta corrente deve ser informado.");
            if(string.IsNullOrWhiteSpace(item.Numero)) throw new BusinessException("O número do cheque deve ser  informado.");
            if(string.IsNullOrWhiteSpace(item.CMC7)) throw new BusinessException("O número do cheque deve ser  informado.");
            
            // Reads the stored version so that an edit arriving with an empty movement list keeps
            // the persisted movements for the totals below.
            var _itemOriginal = Get(item.ID);

            item.Liquidacoes = item.Liquidacoes ?? new List<entities.LiquidacaoChequeReceber>();
            if(_itemOriginal != null && _itemOriginal.Liquidacoes != null)
                if (item.Liquidacoes.Count == 0)
                    item.Liquidacoes = _itemOriginal.Liquidacoes;

            // Vencimento is always recomputed from VencimentoOriginal, so any value sent in is
            // overwritten.
            item.Vencimento = Helper.Financeiro.GetVencimentoUtil((DateTime) item.VencimentoOriginal);

            // Net liquidated amount: non-deleted liquidations minus non-deleted devoluções.
            // Example: an original of 500 with one liquidation of 500 and one devolução of 500
            // gives 0, leaving 500 open.
            item.ValorLiquidado = (item.Liquidacoes
                .Where(a => !a.Deleted && a.Tipo == LiquidacaoChequeTipo.Liquidacao)
                .Sum(a => a.Valor) ?? 0) - (item.Liquidacoes
                .Where(a => !a.Deleted && a.Tipo == LiquidacaoChequeTipo.Devolucao)
                .Sum(a => a.Valor) ?? 0);

            item.ValorEmAberto = item.ValorOriginal - item.ValorLiquidado;

            // Only two net states pass: nothing liquidated (0) or fully liquidated (equal to
            // ValorOriginal). Two liquidations of 500 on a 500 cheque sum to 1000 and are
            // rejected.
            if (item.ValorOriginal != item.ValorLiquidado && item.ValorLiquidado != 0)
                throw new BusinessException("Um cheque somente pode conter movimentações de liquidação e devolução consecutivas. O montante de movimentações deste cheque está resuntando em um valor inválido.");

            // Deleted movements are skipped, so only a live devolução needs its alínea code.
            if(item.Liquidacoes.Any(a => !a.Deleted && a.Tipo == LiquidacaoChequeTipo.Devolucao && !a.AlineaDevolucao.ToHasValue()))
                throw new BusinessException("Na devolução de um cheque é necessário ser informado o código da alínea de devolução.");

            // Each non-deleted movement must carry the whole ValorOriginal; any other amount is
            // rejected as a partial settlement.
            if(item.Liquidacoes.Any(a => !a.Deleted && a.Valor != item.ValorOriginal))
                throw new BusinessException("Não é possível efetuar liquidações parciais em cheques. Apenas liquidação ou devolução totais.");

            return item;
        }

        public entities.ChequeReceber Save(entities.ChequeReceber item)
        {
            // Validation and recalculation run first; if Prepare throws, nothing reaches the data
            // layer.
            item = Prepare(item);
            item = _data.Save(item);

            return item;
        }

        public void Delete(Guid id)
        {
            // Removes the cheque by ID through the data layer without running the Prepare checks.
            _data.Delete(id);
        }

        /// <summary>
        /// Set by the constructor over the shared data object; Get uses it to load movements.
        /// </summary>
        public LiquidacaoChequeReceber LiquidacaoChequeReceber { get; set; }
    }
}
