/*
 * Passes inventory-position reads, counts, saves and deletes straight to the position store under
 * data.Inventario's ItemInventario, adding no checks of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.data;

namespace ralmelio.biz
{
    public class PosicaoInventario : Base
    {
        #region Data Members

        private data.Inventario _data;

        #endregion

        #region Constructors

        /// <summary>
        /// ItemInventario builds this object with its own data object, so both work on the same
        /// data instance.
        /// </summary>
        public PosicaoInventario(data.Inventario data)
        {
            _data = data;
        }

        public PosicaoInventario()
            : this(new data.Inventario())
        {
        }

        #endregion

        #region Data Access Methods

        public entities.PosicaoInventario Get(Guid id)
        {
            var entity = _data.ItemInventario.PosicaoInventario.Get(id);
            return entity;
        }

        /// <summary>
        /// A filter holding only a parent item's ID returns all positions of that line, the same
        /// filter form ItemInventario.Get sends to the data layer.
        /// </summary>
        public List<entities.PosicaoInventario> GetAll(entities.PosicaoInventario filtro)
        {
            var entities = _data.ItemInventario.PosicaoInventario.GetAll(filtro);
            return entities;
        }

        public List<entities.PosicaoInventario> GetAll(entities.PosicaoInventario filtro, string sortExpression, int skip, int take)
        {
            var entities = _data.ItemInventario.PosicaoInventario.GetAll(filtro, sortExpression, skip, take);
            return entities;
        }

        public int Count(entities.PosicaoInventario filtro)
        {
            var count = _data.ItemInventario.PosicaoInventario.Count(filtro);
            return count;
        }

        #endregion

        /// <summary>
        /// Returns the data layer's result rather than the argument, with no Prepare step.
        /// </summary>
        public entities.PosicaoInventario Save(entities.PosicaoInventario item)
        {
            item = _data.ItemInventario.PosicaoInventario.Save(item);

            return item;
        }

        /// <summary>
        /// Deletes by ID only; the parent line's Quantidade is not recomputed here.
        /// </summary>
        public void Delete(Guid id)
        {
            _data.ItemInventario.PosicaoInventario.Delete(id);
        }
    }
}
