/*
 * Manages the liquidation and devolução movements of receivable cheques. Every read, count, save
 * and delete goes through the LiquidacaoChequeReceber member of a data.ChequeReceber instance.
 * When built by biz.ChequeReceber, that instance is shared with the cheque component, so
 * credentials set there also apply here. PrepareNew builds the next movement in memory so that it
 * alternates with the previous one and always uses the cheque's full value, which are the rules
 * ChequeReceber.Prepare later enforces when the cheque is saved.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using ralmelio.data;
using ralmelio.entities;

namespace ralmelio.biz
{
    public class LiquidacaoChequeReceber : Base
    {
        private data.ChequeReceber _data;

        /// <summary>
        /// biz.ChequeReceber passes its own data object here, so credentials set on the cheque
        /// reach these calls.
        /// </summary>
        public LiquidacaoChequeReceber(data.ChequeReceber data)
        {
            _data = data;
        }

        public LiquidacaoChequeReceber() : this(new data.ChequeReceber()) { }
        
        public entities.LiquidacaoChequeReceber Get(Guid id)
        {
            var result = _data.LiquidacaoChequeReceber.Get(id);

            return result;
        }

        public List<entities.LiquidacaoChequeReceber> GetAll(entities.LiquidacaoChequeReceber filtro)
        {
            var result = _data.LiquidacaoChequeReceber.GetAll(filtro);

            return result;
        }

        public List<entities.LiquidacaoChequeReceber> GetAll(entities.LiquidacaoChequeReceber filtro, string sortExpression, int skip, int take)
        {
            var result = _data.LiquidacaoChequeReceber.GetAll(filtro, sortExpression, skip, take);

            return result;
        }

        public int Count(entities.LiquidacaoChequeReceber filtro)
        {
            int result = _data.LiquidacaoChequeReceber.Count(filtro);

            return result;
        }

        public List<entities.LiquidacaoChequeReceber> GetAll(entities.LiquidacaoChequeReceber filtro, entities.LiquidacaoChequeReceber filtroDe,
            entities.LiquidacaoChequeReceber filtroAte)
        {
            var result = _data.LiquidacaoChequeReceber.GetAll(filtro, filtroDe, filtroAte);

            return result;
        }

        public List<entities.LiquidacaoChequeReceber> GetAll(entities.LiquidacaoChequeReceber filtro, entities.LiquidacaoChequeReceber filtroDe,
            entities.LiquidacaoChequeReceber filtroAte, string sortExpression, int skip, int take)
        {
            var result = _data.LiquidacaoChequeReceber.GetAll(filtro, filtroDe, filtroAte, sortExpression, skip, take);

            return result;
        }

        public int Count(entities.LiquidacaoChequeReceber filtro, entities.LiquidacaoChequeReceber filtroDe,
            entities.LiquidacaoChequeReceber filtroAte)
        {
            int result = _data.LiquidacaoChequeReceber.Count(filtro, filtroDe, filtroAte);

            return result;
        }

        /// <summary>
        /// Appends the next movement, alternating with the last non-deleted one. After a
        /// liquidation it adds a devolução; otherwise (no movements, or the last was a devolução)
        /// it adds a liquidation. Both use the full ValorOriginal, matching the rule against
        /// partial settlement in ChequeReceber.Prepare.
        /// </summary>
        public entities.ChequeReceber PrepareNew(entities.ChequeReceber cheque)
        {
            cheque.Liquidacoes = cheque.Liquidacoes ?? new List<entities.LiquidacaoChequeReceber>();
            var _last = cheque.Liquidacoes.LastOrDefault(a => !a.Deleted);

            // The Tipo of the last movement must be set, because .Value is read.
            if (_last != null && _last.Tipo.Value == LiquidacaoChequeTipo.Liquidacao)
            {
                // The devolução carries alínea code "11", which satisfies the alínea check in
                // ChequeReceber.Prepare, and reuses the account of the preceding liquidation. A
                // missing account yields Guid.Empty and a null code and name.
                cheque.Liquidacoes.Add(new entities.LiquidacaoChequeReceber
                    {
                        ID = Guid.NewGuid(),
                        Cheque = new entities.ChequeReceber
                            {
                                ID = cheque.ID,
                                Codigo = cheque.Codigo
                            },
                        AlineaDevolucao = "11",
                        Data = DateTime.Today,
                        Tipo = LiquidacaoChequeTipo.Devolucao,
                        Valor = cheque.ValorOriginal,
                        ContaLiquidacao = new entities.ContaContabil
                            {
                                ID = _last.ContaLiquidacao?.ID ?? Guid.Empty,
                                Codigo = _last.ContaLiquidacao?.Codigo,
                                Nome = _last.ContaLiquidacao?.Nome
                            },
                        Observacoes = "Devolução de cheque."
                    });
            }
            else
            {
                cheque.Liquidacoes.Add(new entities.LiquidacaoChequeReceber
                {
                    ID = Guid.NewGuid(),
                    Cheque = new entities.ChequeReceber
                    {
                        ID = cheque.ID,
                        Codigo = cheque.Codigo
                    },
                    Data = DateTime.Today,
                    Tipo = LiquidacaoChequeTipo.Liquidacao,
                    Valor = cheque.ValorOriginal
                });
            }
            
            // Returns the cheque with the new movement added; nothing is saved here.
            return cheque;
        }

        public entities.LiquidacaoChequeReceber Prepare(entities.LiquidacaoChequeReceber item)
        {
            // Returns the item unchanged; the checks on movements run in ChequeReceber.Prepare.
            return item;
        }

        public entities.LiquidacaoChequeReceber Save(entities.LiquidacaoChequeReceber item)
        {
            // Persists only the movement. The cheque's totals are recomputed when the cheque is
            // saved through ChequeReceber.Save.
            item = _data.LiquidacaoChequeReceber.Save(item);

            return item;
        }

        public void Delete(Guid id)
        {
            _data.LiquidacaoChequeReceber.Delete(id);
        }
    }
}
