/*
 * Business rules for banks and their collection portfolios (carteiras de cobrança), on top of a
 * `ralmelio.data.Banco` data object that this class shares with the `CarteiraCobranca` business
 * object it creates. List and count calls pass straight through to the data layer. `Get` also
 * loads the bank's portfolios. `Save` runs `Prepare` validation first, then persists, then reloads
 * through `Get`, so the returned bank always carries its current portfolios.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.data;

using ralmelio.entities;

namespace ralmelio.biz
{
    public class Banco : Base
    {
        ralmelio.data.Banco _data;

        /// <summary>
        /// The setter writes the value to both the bank data object and its portfolio data object,
        /// so portfolio queries made through `Get` or `CarteiraCobranca` run with the same
        /// credentials as bank queries.
        /// </summary>
        public override Guid Credentials
        {
            get
            {
                return _data.Credentials;
            }
            set
            {
                _data.Credentials = value;
                _data.CarteiraCobranca.Credentials = value;
            }
        }

        public Banco(ralmelio.data.Banco data)
        {
            this._data = data;
            // The portfolio business object receives this same data instance, so credentials and
            // any other state on it are shared rather than copied.
            this.CarteiraCobranca = new CarteiraCobranca(this._data);
        }

        public Banco()
            : this(new ralmelio.data.Banco())
        {
        }

        public entities.Banco Get(Guid id)
        {
            var result = this._data.Get(id);

            if (result != null)
            {
                // Portfolios are loaded only when the bank exists, using a filter entity that
                // carries nothing but the bank ID; a missing bank returns null with no portfolio
                // query.
                result.Carteiras = this._data.CarteiraCobranca.GetAll(new entities.CarteiraCobranca() { Banco = new entities.Banco() { ID = id } });
            }

            return result;
        }

        public List<entities.Banco> GetAll(string chaves, entities.Banco filtro)
        {
            var result = this._data.GetAll(chaves, filtro);

            return result;
        }

        public List<entities.Banco> GetAll(string chaves, entities.Banco filtro, string sortExpression, int skip, int take)
        {
            var result = this._data.GetAll(chaves, filtro, sortExpression, skip, take);

            return result;
        }

        public int Count(string chaves, entities.Banco filtro)
        {
            var result = this._data.Count(chaves, filtro);

            return result;
        }

        /// <summary>
        /// A null item yields a fresh default bank from `PrepareNew`. Otherwise only portfolios not
        /// flagged `Deleted` are checked, so a deleted portfolio with an empty code still passes.
        /// </summary>
        public entities.Banco Prepare(entities.Banco item)
        {
            if (item == null)
                return this.PrepareNew();

            item.Carteiras = item.Carteiras ?? new List<entities.CarteiraCobranca>();
            if (item.Carteiras.Any(a => !a.Deleted && !a.Codigo.ToHasValue()))
                throw new BusinessException("O código de uma ou mais carteiras de cobrança não está preenchido.");
            // When `ContaCorrente` is null the `?.` chain gives null, which is not `true`, so a
            // missing account fails the same way as an account without an ID.
            if (item.Carteiras.Any(a => !a.Deleted && a.ContaCorrente?.ID.ToHasValue() != true))
                throw new BusinessException("A conta corrente de uma ou mais carteiras de cobrança não foi selecionada.");

            return item;
        }

        public entities.Banco PrepareNew()
        {
            var result = new entities.Banco()
            {
                ID = Guid.NewGuid(),
                Codigo = string.Empty,
                Nome = string.Empty,
                Descricao = string.Empty,
                Ativo = true,
                Tipo = BancoTipo.Proprio,
                Carteiras = new List<entities.CarteiraCobranca>(),
            };

            return result;
        }

        /// <summary>
        /// `Prepare` may throw `BusinessException` before anything is written. A null item is saved
        /// as a new default bank. The final `Get` reloads by ID so the caller sees persisted
        /// portfolios.
        /// </summary>
        public entities.Banco Save(entities.Banco item)
        {
            item = this.Prepare(item);

            item = this._data.Save(item);

            item = this.Get(item.ID);

            return item;
        }

        public void Delete(Guid id)
        {
            this._data.Delete(id);
        }

        public CarteiraCobranca CarteiraCobranca { get; set; }
    }
}
