/*
 * Business layer for card receivables that wraps one data-access object and shares it with the
 * installment business object created in the constructor. Reads return a card with its
 * installments and each installment's settlements, while list and count calls pass straight to the
 * data layer. Save runs Validate, then Prepare, then the data-layer save, then reloads through
 * Get. Prepare either recomputes header totals from the installments of an existing card or splits
 * a new card's value into installments.
 */
using ralmelio.entities;
using ralmelio.data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.biz
{
    public class CartaoReceber : Base
    {
        /// <summary>
        /// Data-access object for the card; the installment and settlement data objects reached
        /// through it are used by Get and by the Credentials setter.
        /// </summary>
        private ralmelio.data.CartaoReceber _data;

        public ParcelaCartaoReceber ParcelaCartaoReceber { get; set; }

        public override System.Guid Credentials
        {
            get { return _data.Credentials; }
            // The value is pushed down to the nested installment and settlement data objects as
            // well, so the calls Get makes through them use the same credentials as the card
            // itself.
            set 
            {
                this._data.Credentials = value;
                this._data.ParcelaCartaoReceber.Credentials = value;
                this._data.ParcelaCartaoReceber.LiquidacaoCartaoReceber.Credentials = value;
            }
        }

        public CartaoReceber(ralmelio.data.CartaoReceber data)
        {
            this._data = data;
            // The installment business object is built over this same data object rather than a
            // separate one.
            this.ParcelaCartaoReceber = new ParcelaCartaoReceber(this._data);
        }

        public CartaoReceber()
            : this(new ralmelio.data.CartaoReceber())
        {

        }

        #region Default CRUD

        /// <summary>
        /// Loads the card, then its installments filtered by the card ID, then each installment's
        /// settlements filtered by that installment's ID. Returns null when no card matches; a null
        /// installment list is walked as empty.
        /// </summary>
        public ralmelio.entities.CartaoReceber Get(Guid id)
        {
            ralmelio.entities.CartaoReceber item = this._data.Get(id);

            if (item != null)
            {
                ralmelio.entities.ParcelaCartaoReceber filtro = new ralmelio.entities.ParcelaCartaoReceber() { Cartao = new ralmelio.entities.CartaoReceber() { ID = item.ID } };
                item.Parcelas = this._data.ParcelaCartaoReceber.GetAll(null, filtro);

                foreach (var parcela in item.Parcelas ?? new List<ralmelio.entities.ParcelaCartaoReceber>())
                {
                    ralmelio.entities.LiquidacaoCartaoReceber filtroLiq = new ralmelio.entities.LiquidacaoCartaoReceber() { Parcela = new ralmelio.entities.ParcelaCartaoReceber() { ID = parcela.ID } };
                    parcela.Liquidacoes = this._data.ParcelaCartaoReceber.LiquidacaoCartaoReceber.GetAll(filtroLiq);
                }
            }

            return item;
        }

        /// <summary>
        /// These overloads pass null for the filtroDe and filtroAte range bounds and otherwise
        /// delegate unchanged.
        /// </summary>
        public List<ralmelio.entities.CartaoReceber> GetAll(string chaves, ralmelio.entities.CartaoReceber filtro)
        {
            List<ralmelio.entities.CartaoReceber> result = GetAll(chaves: chaves, filtro: filtro, filtroDe: null, filtroAte: null);
            return result;
        }

        public List<ralmelio.entities.CartaoReceber> GetAll(string chaves, ralmelio.entities.CartaoReceber filtro, string sortExpression, int skip, int take)
        {
            List<ralmelio.entities.CartaoReceber> result = GetAll(chaves: chaves, filtro: filtro, filtroDe: null, filtroAte: null, sortExpression: sortExpression, skip: skip, take: take);
            return result;
        }

        public int Count(string chaves, ralmelio.entities.CartaoReceber filtro)
        {
            int result = Count(chaves: chaves, filtro: filtro, filtroDe: null, filtroAte: null);
            return result;
        }

        public List<ralmelio.entities.CartaoReceber> GetAll(string chaves, ralmelio.entities.CartaoReceber filtro, ralmelio.entities.CartaoReceber filtroDe, ralmelio.entities.CartaoReceber filtroAte)
        {
            List<ralmelio.entities.CartaoReceber> result = this._data.GetAll(chaves, filtro, filtroDe, filtroAte);
            return result;
        }

        public List<ralmelio.entities.CartaoReceber> GetAll(string chaves, ralmelio.entities.CartaoReceber filtro, ralmelio.entities.CartaoReceber filtroDe, ralmelio.entities.CartaoReceber filtroAte, string sortExpression, int skip, int take)
        {
            List<ralmelio.entities.CartaoReceber> result = this._data.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression, skip, take);
            return result;
        }

        public int Count(string chaves, ralmelio.entities.CartaoReceber filtro, ralmelio.entities.CartaoReceber filtroDe, ralmelio.entities.CartaoReceber filtroAte)
        {
            int result = this._data.Count(chaves, filtro, filtroDe: filtroDe, filtroAte: filtroAte);
            return result;
        }

        /// <summary>
        /// Builds an unsaved card with a fresh ID, today's issue date, one installment, zero
        /// amounts and empty related entities, ready for a form to fill in.
        /// </summary>
        public ralmelio.entities.CartaoReceber PrepareNew()
        {
            ralmelio.entities.CartaoReceber result = new ralmelio.entities.CartaoReceber()
            {
                ID = System.Guid.NewGuid(),
                Nome = string.Empty,
                Codigo = string.Empty,
                Ativo = true,
                CodigoAutorizacao = string.Empty,
                CodigoTransacao = string.Empty,
                Emissao = System.DateTime.Today,
                NumeroParcelas = 1,
                ValorOriginal = 0M,
                ValorEmAberto = 0M,
                ValorLiquidado = 0M,
                ValorAbatido = 0M,
                PercentualTaxa = 0.0f,
                Parcelas = new List<ralmelio.entities.ParcelaCartaoReceber>(),
                Bandeira = new ralmelio.entities.BandeiraCartao(),
                Cliente = new ralmelio.entities.Cliente(),
                Filial = new ralmelio.entities.Filial()
            };
            return result;
        }

        /// <summary>
        /// Checks run in order and stop at the first failure: a null item, a ValorOriginal that is
        /// null or zero (GetValueOrDefault makes both give the same message), a negative value,
        /// then a missing issue date.
        /// </summary>
        public void Validate(ralmelio.entities.CartaoReceber item)
        {
            if (item == null)
            {
                throw new System.BusinessException("Nenhum cartão foi informado para a sua preparação.");
            }

            if (item.ValorOriginal.GetValueOrDefault() == 0)
            {
                throw new System.BusinessException("O valor do lançamento do cartão não pode ser zerado.");
            }

            if (item.ValorOriginal < 0)
            {
                throw new System.BusinessException("O valor do lançamento do cartão não pode ser negativo.");
            }

            if (!item.Emissao.HasValue)
            {
                throw new System.BusinessException("O data de emissão deve ser informada.");
            }
        }

        public ralmelio.entities.CartaoReceber Prepare(ralmelio.entities.CartaoReceber item)
        {
            // Turns PercentualTaxa from a percentage into a fraction, e.g. 2.5 on an installment
            // of 40.00 gives 40.00 * 2.5 / 100 = 1.00.
            const int precisao = 100;

            if (!item.Emissao.HasValue)
            {
                item.Emissao = System.DateTime.Today;
            }

            if (!item.ValorOriginal.HasValue)
            {
                item.ValorOriginal = 0M;
            }

            item.Parcelas = item.Parcelas ?? new List<ralmelio.entities.ParcelaCartaoReceber>();
            // Whether the card is new or already stored decides which of the two branches below
            // runs.
            var changeKind = this._data.GetChangeKindFor(this._data.TableName, item);

            if (changeKind == ChangeKind.Modified)
            {
                ralmelio.entities.CartaoReceber original = this.Get(item.ID);

                // An existing card with no installments either stored or sent in cannot have its
                // totals rebuilt, so it is rejected.
                if ((original.Parcelas?.Count ?? 0) == 0 && item.Parcelas.Count == 0)
                {
                    throw new System.BusinessException($"Cartão registrado sem parcelas. Uma inconsistência foi encontrada para o lançamento de cartão {item.Codigo}. Deve ser tratada pontualmente pela equipe de manutenção de dados.");
                }

                // When the caller sends no installments, the stored ones are reused, so an edit of
                // header fields alone keeps the existing installments.
                if (original?.Parcelas != null && item.Parcelas.Count == 0)
                {
                    item.Parcelas = original.Parcelas;
                }

                // Header totals are always recomputed from the installments not marked Deleted,
                // overwriting whatever totals the caller sent.
                item.ValorOriginal = item.Parcelas.Where(a => !a.Deleted).Sum(a => a.ValorOriginal);
                item.ValorEmAberto = item.Parcelas.Where(a => !a.Deleted).Sum(a => a.ValorEmAberto);
                item.ValorLiquidado = item.Parcelas.Where(a => !a.Deleted).Sum(a => a.ValorLiquidado);
                item.ValorAbatido = item.Parcelas.Where(a => !a.Deleted).Sum(a => a.ValorAbatido);
            }

            if (changeKind == ChangeKind.New)
            {
                // Any installments sent with a new card are discarded and rebuilt from
                // NumeroParcelas; nothing is open, settled or written off yet.
                item.Parcelas = new List<ralmelio.entities.ParcelaCartaoReceber>();

                item.ValorEmAberto = item.ValorOriginal;
                item.ValorLiquidado = 0M;
                item.ValorAbatido = 0M;

                ParcelaCartaoReceber parcelaBiz = new ParcelaCartaoReceber();

                decimal valorOriginal = 0M;

                for (int i = 0; i < item.NumeroParcelas; i++)
                {
                    // PrepareNew returns the card with one more installment appended, and the last
                    // non-deleted installment is taken as the one just added.
                    item = parcelaBiz.PrepareNew(item);
                    var parcela = item.Parcelas.Where(a => !a.Deleted).LastOrDefault();

                    // Each installment gets the value divided evenly and rounded to two places,
                    // e.g. 100.00 over 3 installments gives 33.33 each.
                    parcela.ValorOriginal = System.Math.Round(item.ValorOriginal.Value / item.NumeroParcelas.Value, 2);
                    parcela.ValorEmAberto = parcela.ValorOriginal;
                    parcela.ValorTaxa = ((parcela.ValorOriginal * (decimal)item.PercentualTaxa.Value) / precisao);

                    // Classification suggestions are copied onto every installment, but only those
                    // whose ID is set; each copy carries just ID, Codigo and Nome.
                    if (item.Sugestao != null)
                    {
                        if (item.Sugestao.ContaAnalitica?.ID.ToNullIfEmpty() != null)
                        {
                            parcela.ContaAnalitica = new ralmelio.entities.ContaContabil() { ID = item.Sugestao.ContaAnalitica.ID, Codigo = item.Sugestao.ContaAnalitica.Codigo, Nome = item.Sugestao.ContaAnalitica.Nome };
                        }

                        if (item.Sugestao.Categoria?.ID.ToNullIfEmpty() != null)
                        {
                            parcela.Categoria = new ralmelio.entities.CategoriaFinanceira() { ID = item.Sugestao.Categoria.ID, Codigo = item.Sugestao.Categoria.Codigo, Nome = item.Sugestao.Categoria.Nome };
                        }

                        if (item.Sugestao.Subcategoria?.ID.ToNullIfEmpty() != null)
                        {
                            parcela.Subcategoria = new ralmelio.entities.CategoriaFinanceira() { ID = item.Sugestao.Subcategoria.ID, Codigo = item.Sugestao.Subcategoria.Codigo, Nome = item.Sugestao.Subcategoria.Nome };
                        }

                        if (item.Sugestao.RateioCentroCusto?.ID.ToNullIfEmpty() != null)
                        {
                            parcela.RateioCentroCusto = new ralmelio.entities.RateioCentroCusto() { ID = item.Sugestao.RateioCentroCusto.ID, Codigo = item.Sugestao.RateioCentroCusto.Codigo, Nome = item.Sugestao.RateioCentroCusto.Nome };
                        }
                    }

                    // Keeps the sum of the rounded installment values so the rounding remainder
                    // can be found after the loop.
                    valorOriginal += parcela.ValorOriginal.Value;
                }

                // The remainder goes to the first installment, e.g. 100.00 - 99.99 = 0.01 turns it
                // into 34.34 minus 1.00, i.e. 33.34, and its open value follows; its ValorTaxa is
                // not recomputed.
                var primeira = item.Parcelas.Where(a => !a.Deleted).FirstOrDefault();
                primeira.ValorOriginal += (item.ValorOriginal - valorOriginal);
                primeira.ValorEmAberto = primeira.ValorOriginal;
            }

            return item;
        }

        public ralmelio.entities.CartaoReceber Save(ralmelio.entities.CartaoReceber item)
        {
            Validate(item);

            item = Prepare(item);
            // The card is reloaded after saving so the caller gets the installments and
            // settlements as stored, not the prepared object.
            item = this._data.Save(item);

            item = Get(item.ID);

            return item;
        }

        /// <summary>
        /// Delegates straight to the data layer.
        /// </summary>
        public void Delete(Guid id)
        {
            this._data.Delete(id);
        }
        #endregion
    }
}
