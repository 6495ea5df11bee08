/*
 * Business operations on collection portfolios, delegating every read, write and delete to the
 * `CarteiraCobranca` member of a `ralmelio.data.Banco`. When built by the `Banco` business class
 * it shares that class's data object and credentials. `PrepareNew` differs from the other methods:
 * it builds an unsaved portfolio with default cedente and fee values and attaches it to a bank in
 * memory, leaving persistence to a later save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.data;

using ralmelio.entities;

namespace ralmelio.biz
{
    public class CarteiraCobranca : Base
    {
        /// <summary>
        /// When created by the `Banco` business class, this is the same instance that class holds,
        /// not a separate one.
        /// </summary>
        ralmelio.data.Banco _data;

        public CarteiraCobranca(ralmelio.data.Banco data)
        {
            this._data = data;
        }

        public CarteiraCobranca()
            : this(new ralmelio.data.Banco())
        {
        }

        public entities.CarteiraCobranca Get(Guid id)
        {
            var result = this._data.CarteiraCobranca.Get(id);

            return result;
        }

        public List<entities.CarteiraCobranca> GetAll(string chaves, entities.CarteiraCobranca filtro)
        {
            var result = this._data.CarteiraCobranca.GetAll(filtro);

            return result;
        }

        public List<entities.CarteiraCobranca> GetAll(string chaves, entities.CarteiraCobranca filtro, string sortExpression, int skip, int take)
        {
            var result = this._data.CarteiraCobranca.GetAll(filtro, sortExpression, skip, take);

            return result;
        }

        public int Count(string chaves, entities.CarteiraCobranca filtro)
        {
            var result = this._data.CarteiraCobranca.Count(filtro);

            return result;
        }

        /// <summary>
        /// Returns the bank, not the new portfolio; the portfolio is the last element of
        /// `banco.Carteiras`. `banco` must not be null because its ID is read right away.
        /// </summary>
        public entities.Banco PrepareNew(entities.Banco banco)
        {
            var result = new entities.CarteiraCobranca()
            {
                ID = Guid.NewGuid(),
            };

            // The portfolio points to a new bank object carrying only `ID`, `Codigo` and `Nome`,
            // not to the passed instance or its `Carteiras` list.
            result.Banco = new entities.Banco()
            {
                ID = banco.ID,
                Codigo = banco.Codigo,
                Nome = banco.Nome,
            };

            result.Codigo = string.Empty;
            // Cedente defaults: species "R$", acceptance on, a term of 0 and a fixed instruction
            // text; code, name and address start empty.
            result.Cedente = new entities.CarteiraCobrancaCedente()
            {
                Codigo = string.Empty,
                Nome = string.Empty,
                Especie = "R$",
                Aceite = true,
                Prazo = 0,
                InstrucaoBancaria = "Não aceitar após vencimento",
                Endereco = string.Empty,

                Ativo = true,
            };
            // Entry, write-off and settlement fees all start at 0.
            result.Tarifa = new entities.CarteiraCobrancaTarifa()
            {
                Entrada = 0,
                Baixa = 0,
                Liquidacao = 0,
            };
            // Because the new portfolio is not deleted and its `Codigo` is empty, `Banco.Prepare`
            // rejects the bank until the code and a checking account are filled in.
            result.Deleted = false;

            // A missing list is created so `Add` works. Calling `PrepareNew` twice on the same
            // bank appends two portfolios.
            banco.Carteiras = banco.Carteiras ?? new List<entities.CarteiraCobranca>();
            banco.Carteiras.Add(result);

            return banco;
        }

        public entities.CarteiraCobranca Prepare(entities.CarteiraCobranca item)
        {
            return item;
        }

        public entities.CarteiraCobranca Save(entities.CarteiraCobranca item)
        {
            item = this.Prepare(item);

            // Returns whatever entity the data layer hands back after saving, not necessarily the
            // instance passed in.
            item = this._data.CarteiraCobranca.Save(item);

            return item;
        }

        public void Delete(Guid id)
        {
            this._data.CarteiraCobranca.Delete(id);
        }

    }
}
