/*
 * Business layer for monetary indexes. Queries, counts and deletes go straight to a
 * data.IndiceMonetario store, and Get also attaches the index's stored values. Save always runs
 * Prepare before the store call, so validation comes before persistence. The ValorIndicaMonetario
 * property works over the same store instance.
 */
namespace ralmelio.biz
{
    using ralmelio.data;
    using ralmelio.entities;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class IndiceMonetario : Base
    {
        /// <summary>
        /// Shared with the ValorIndicaMonetario sub-manager; the parameterless constructor creates
        /// a fresh store.
        /// </summary>
        private data.IndiceMonetario _data;

        public IndiceMonetario(
            data.IndiceMonetario data)
        {
            this._data = data;
            this.ValorIndicaMonetario = new ValorIndicaMonetario(this._data);
        }

        public IndiceMonetario()
            : this(new data.IndiceMonetario())
        {
        }

        public entities.IndiceMonetario Get(Guid id)
        {
            // Values are loaded only for a found index, using a filter entity that carries just
            // the index ID; a missing ID returns null with no second query.
            var item = this._data.Get(id);
            if (item != null)
                item.Valores = this._data.ValorIndiceMonetario.GetAll(new entities.ValorIndiceMonetario { IndiceMonetario = new entities.IndiceMonetario { ID = item.ID } });
            return item;
        }

        public List<entities.IndiceMonetario> GetAll(
            string chaves,
            entities.IndiceMonetario filtro)
        {
            var items = this._data.GetAll(
                chaves,
                filtro);

            return items;
        }

        public List<entities.IndiceMonetario> GetAll(
            string chaves, entities.IndiceMonetario filtro,
            string sortExpression,
            int skip,
            int take)
        {
            var items = this._data.GetAll(
                chaves,
                filtro,
                sortExpression,
                skip,
                take);

            return items;
        }

        public int Count(
            string chaves,
            entities.IndiceMonetario filtro)
        {
            var count = this._data.Count(
                chaves,
                filtro);

            return count;
        }

        public entities.IndiceMonetario PrepareNew()
        {
            // Defaults for a new, unsaved index: a fresh Guid and Ativo set to true, with Codigo
            // and Nome left for the caller.
            var item = new entities.IndiceMonetario
            {
                ID = Guid.NewGuid(),
                Ativo = true,
            };

            return item;
        }

        public entities.IndiceMonetario Prepare(entities.IndiceMonetario item)
        {
            // A null item is replaced by PrepareNew's result, which does not go through the code
            // and name checks below.
            if (item == null)
                return this.PrepareNew();

            // Either missing field stops the save with a BusinessException before the store is
            // called.
            if (!item.Codigo.ToHasValue())
                throw new BusinessException("A conta não teve o seu CÓDIGO preenchido.");

            if (!item.Nome.ToHasValue())
                throw new BusinessException("A conta não teve o seu NOME preenchido.");

            return item;
        }

        public entities.IndiceMonetario Save(entities.IndiceMonetario item)
        {
            item = this.Prepare(item);

            item = this._data.Save(item);

            return item;
        }

        public void Delete(Guid id)
        {
            this._data.Delete(id);
        }

        /// <summary>
        /// Value sub-manager built in the constructor over the shared store; because it is
        /// settable, a caller can replace it.
        /// </summary>
        public ValorIndicaMonetario ValorIndicaMonetario { get; set; }
   }
}
