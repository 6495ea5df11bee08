/*
 * Passes adjustment-position reads, counts, saves and deletes straight to the position store
 * reached through data.Inventario's ItemAjusteInventario, with no checks or changes of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.data;

namespace ralmelio.biz
{
    public class PosicaoAjusteInventario : Base
    {
        #region Data Members

        private data.Inventario _data;

        #endregion

        #region Constructors

        /// <summary>
        /// Passing a caller's data.Inventario puts this object on the same data instance; the
        /// parameterless overload creates a separate one.
        /// </summary>
        public PosicaoAjusteInventario(data.Inventario data)
        {
            _data = data;
        }

        public PosicaoAjusteInventario()
            : this(new data.Inventario())
        {
        }

        #endregion

        #region Data Access Methods

        public entities.PosicaoAjusteInventario Get(Guid id)
        {
            var entity = _data.ItemAjusteInventario.PosicaoAjusteInventario.Get(id);
            return entity;
        }

        /// <summary>
        /// Unlike ItemAjusteInventario.GetAll, this takes no search keys. The filter alone selects
        /// rows, for example when it carries only the parent item's ID.
        /// </summary>
        public List<entities.PosicaoAjusteInventario> GetAll(entities.PosicaoAjusteInventario filtro)
        {
            var entities = _data.ItemAjusteInventario.PosicaoAjusteInventario.GetAll(filtro);
            return entities;
        }

        public List<entities.PosicaoAjusteInventario> GetAll(entities.PosicaoAjusteInventario filtro, string sortExpression, int skip, int take)
        {
            var entities = _data.ItemAjusteInventario.PosicaoAjusteInventario.GetAll(filtro, sortExpression, skip, take);
            return entities;
        }

        public int Count(entities.PosicaoAjusteInventario filtro)
        {
            var count = _data.ItemAjusteInventario.PosicaoAjusteInventario.Count(filtro);
            return count;
        }

        #endregion

        /// <summary>
        /// Returns the data layer's result rather than the argument, and there is no Prepare step
        /// like the one in the item classes.
        /// </summary>
        public entities.PosicaoAjusteInventario Save(entities.PosicaoAjusteInventario item)
        {
            item = _data.ItemAjusteInventario.PosicaoAjusteInventario.Save(item);

            return item;
        }

        public void Delete(Guid id)
        {
            _data.ItemAjusteInventario.PosicaoAjusteInventario.Delete(id);
        }
    }
}
