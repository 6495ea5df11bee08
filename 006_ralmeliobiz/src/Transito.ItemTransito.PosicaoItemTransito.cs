/*
 * Business-layer access to the position lines of transit items. Every method forwards to the
 * ItemTransito.PosicaoItemTransito member of a data.Transito object and returns its result
 * unchanged. That data object is either passed in, which is how ItemTransito shares its own, or
 * created by the parameterless constructor.
 */
using System;
using System.Collections.Generic;

namespace ralmelio.biz
{
    public class PosicaoItemTransito : Base
    {
        /// <summary>
        /// Data object whose ItemTransito.PosicaoItemTransito member serves every read and write
        /// here; ItemTransito passes in its own instance, so both work on one data layer.
        /// </summary>
        private data.Transito _data;

        public PosicaoItemTransito(data.Transito data)
        {
            _data = data;
        }

        public PosicaoItemTransito() : this(new data.Transito())
        {
        }

        public entities.PosicaoItemTransito Get(Guid id)
        {
            var item = _data.ItemTransito.PosicaoItemTransito.Get(id);
            return item;
        }

        public List<entities.PosicaoItemTransito> GetAll(entities.PosicaoItemTransito filtro)
        {
            var item = _data.ItemTransito.PosicaoItemTransito.GetAll(filtro);
            return item;

        }

        /// <summary>
        /// Filtered page of positions: sortExpression, skip and take are passed to the data layer
        /// unchanged, with no default sort applied here.
        /// </summary>
        public List<entities.PosicaoItemTransito> GetAll(entities.PosicaoItemTransito filtro, string sortExpression, int skip, int take)
        {
            var lista = _data.ItemTransito.PosicaoItemTransito.GetAll(filtro, sortExpression, skip, take);
            return lista;
        }

        public int Count(entities.PosicaoItemTransito filtro)
        {
            var count = _data.ItemTransito.PosicaoItemTransito.Count(filtro);
            return count;
        }

        public entities.PosicaoItemTransito Save(entities.PosicaoItemTransito item)
        {
            // The object returned by the data layer's Save is what the caller gets back, not
            // necessarily the argument.
            item = _data.ItemTransito.PosicaoItemTransito.Save(item);
            return item;
        }

        public void Delete(Guid id)
        {
            _data.ItemTransito.PosicaoItemTransito.Delete(id);
        }
    }
}
