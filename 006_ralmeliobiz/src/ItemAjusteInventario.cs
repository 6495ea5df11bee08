/*
 * Loads, counts, saves and deletes inventory adjustment items through a shared data.Inventario
 * object, attaching each item's adjustment positions when reading. Get and both GetAll overloads
 * first fetch the items, then make one position query per item, filtered by that item's ID. A page
 * of 20 items therefore costs 21 data calls, while Count skips the positions. Save always passes
 * the item through Prepare before handing it to the data layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.data;
using ralmelio.entities;

namespace ralmelio.biz
{
    public class ItemAjusteInventario : Base
    {
        #region Data Members

        private data.Inventario _data;

        #endregion

        #region Constructors

        /// <summary>
        /// A caller that passes its own data.Inventario shares it with any other business object
        /// built on the same instance; the parameterless overload below creates a fresh one.
        /// </summary>
        public ItemAjusteInventario(data.Inventario data)
        {
            _data = data;
            var PosicaoAjusteInventario = new PosicaoAjusteInventario(_data);
        }

        public ItemAjusteInventario()
            : this(new data.Inventario())
        {
        }

        #endregion

        #region Data Access Methods

        public entities.ItemAjusteInventario Get(Guid id)
        {
            var entity = _data.ItemAjusteInventario.Get(id);
            // A missing ID yields null and no position query. The filter sets only the parent
            // item's ID, so all of that item's positions come back.
            if (entity != null)
                entity.Posicoes = _data.ItemAjusteInventario.PosicaoAjusteInventario.GetAll(new entities.PosicaoAjusteInventario { ItemAjusteInventario = new entities.ItemAjusteInventario { ID = entity.ID } });

            return entity;
        }

        public List<entities.ItemAjusteInventario> GetAll(string chaves, entities.ItemAjusteInventario filtro)
        {
            var entities = _data.ItemAjusteInventario.GetAll(chaves, filtro);
            foreach (var entity in entities)
                if (entity != null)
                    entity.Posicoes = _data.ItemAjusteInventario.PosicaoAjusteInventario.GetAll(new ralmelio.entities.PosicaoAjusteInventario { ItemAjusteInventario = new ralmelio.entities.ItemAjusteInventario { ID = entity.ID } });

            return entities;
        }

        public List<entities.ItemAjusteInventario> GetAll(string chaves, entities.ItemAjusteInventario filtro, string sortExpression, int skip, int take)
        {
            var entities = _data.ItemAjusteInventario.GetAll(chaves, filtro, sortExpression, skip, take);
            foreach (var entity in entities)
                if (entity != null)
                    entity.Posicoes = _data.ItemAjusteInventario.PosicaoAjusteInventario.GetAll(new ralmelio.entities.PosicaoAjusteInventario { ItemAjusteInventario = new ralmelio.entities.ItemAjusteInventario { ID = entity.ID } });

            return entities;
        }
        /// <summary>
        /// Counts items only; positions are neither loaded nor counted.
        /// </summary>
        public int Count(string chaves, entities.ItemAjusteInventario filtro)
        {
            var count = _data.ItemAjusteInventario.Count(chaves, filtro);
            return count;
        }

        #endregion

        public entities.ItemAjusteInventario Prepare(entities.ItemAjusteInventario item)
        {
            return item;
        }

        /// <summary>
        /// Returns the data layer's result rather than the argument, so callers should keep the
        /// returned object.
        /// </summary>
        public entities.ItemAjusteInventario Save(entities.ItemAjusteInventario item)
        {
            item = Prepare(item);
            item = _data.ItemAjusteInventario.Save(item);

            return item;
        }

        public void Delete(Guid id)
        {
            _data.ItemAjusteInventario.Delete(id);
        }

        public PosicaoInventario PosicaoInventario
        {
            get; set;
        }
    }
}
