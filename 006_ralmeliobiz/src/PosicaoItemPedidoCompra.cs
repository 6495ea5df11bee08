/*
 * Business wrapper for the positions of purchase-order items. Every method forwards to
 * _data.ItemPedidoCompra.PosicaoItemPedidoCompra and adds no logic of its own. When
 * ItemPedidoCompra builds it, it shares that class's data object, while the parameterless
 * constructor creates a separate one. The short overloads fill the other filters with null before
 * delegating.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.biz
{
    public class PosicaoItemPedidoCompra : Base
    {
        /// <summary>
        /// Data access object supplied by the constructor. Only its
        /// ItemPedidoCompra.PosicaoItemPedidoCompra member is used here.
        /// </summary>
        private data.PedidoCompra _data;
        public PosicaoItemPedidoCompra(data.PedidoCompra data)
        {
            this._data = data;
        }
        /// <summary>
        /// Gets its own data object, not shared with any ItemPedidoCompra instance.
        /// </summary>
        public PosicaoItemPedidoCompra() : this(new data.PedidoCompra()) { }

        public entities.PosicaoItemPedidoCompra Get(Guid id)
        {
            // Returns whatever the data layer returns for the ID, null included, with no extra
            // loading.
            entities.PosicaoItemPedidoCompra item = _data.ItemPedidoCompra.PosicaoItemPedidoCompra.Get(id);

            return item;
        }

        public List<entities.PosicaoItemPedidoCompra> GetAll(entities.PosicaoItemPedidoCompra filtro, entities.PosicaoItemPedidoCompra filtroDe, entities.PosicaoItemPedidoCompra filtroAte, List<entities.PosicaoItemPedidoCompra> filtroEm)
        {
            // The four filters are passed unchanged, and their matching rules live in the data
            // layer.
            List<entities.PosicaoItemPedidoCompra> lista = _data.ItemPedidoCompra.PosicaoItemPedidoCompra.GetAll(filtro, filtroDe, filtroAte, filtroEm);

            return lista;
        }
        public List<entities.PosicaoItemPedidoCompra> GetAll(entities.PosicaoItemPedidoCompra filtro, entities.PosicaoItemPedidoCompra filtroDe, entities.PosicaoItemPedidoCompra filtroAte, List<entities.PosicaoItemPedidoCompra> filtroEm, string sortExpression, int skip, int take)
        {
            // Paged form: sortExpression, skip and take reach the data layer without checks.
            List<entities.PosicaoItemPedidoCompra> lista = _data.ItemPedidoCompra.PosicaoItemPedidoCompra.GetAll(filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);

            return lista;
        }
        public int Count(entities.PosicaoItemPedidoCompra filtro, entities.PosicaoItemPedidoCompra filtroDe, entities.PosicaoItemPedidoCompra filtroAte, List<entities.PosicaoItemPedidoCompra> filtroEm)
        {
            int count = _data.ItemPedidoCompra.PosicaoItemPedidoCompra.Count(filtro, filtroDe, filtroAte, filtroEm);

            return count;
        }

        /// <summary>
        /// Equivalent to the full overload with the other three filters passed as null.
        /// </summary>
        public List<entities.PosicaoItemPedidoCompra> GetAll(entities.PosicaoItemPedidoCompra filtro)
            { return this.GetAll(filtro, null, null, null); }
        public List<entities.PosicaoItemPedidoCompra> GetAll(entities.PosicaoItemPedidoCompra filtro, string sortExpression, int skip, int take)
        {
            return this.GetAll(filtro, null, null, null, sortExpression, skip, take);
        }

        /// <summary>
        /// Counts with the other three filters passed as null.
        /// </summary>
        public int Count(entities.PosicaoItemPedidoCompra filtro)
            { return this.Count(filtro, null, null, null); }

        public List<Dictionary<string, object>> GroupAll(
            entities.PosicaoItemPedidoCompra filtro, entities.PosicaoItemPedidoCompra filtroDe, entities.PosicaoItemPedidoCompra filtroAte, List<entities.PosicaoItemPedidoCompra> filtroEm,
            string[] expressoes, string[] agrupamentos, string[] ordem, string[] contendo)
        {
            // Grouped query whose expression and grouping arrays are interpreted entirely by the
            // data layer.
            return _data.ItemPedidoCompra.PosicaoItemPedidoCompra.GroupAll(filtro, filtroDe, filtroAte, filtroEm, expressoes, agrupamentos, ordem, contendo);
        }
        public List<Dictionary<string, object>> GroupAll(
            entities.PosicaoItemPedidoCompra filtro,
            string[] expressoes, string[] agrupamentos, string[] ordem, string[] contendo)
        {
            return this.GroupAll(
                filtro, null, null, null,
                expressoes, agrupamentos, ordem, contendo);

        }

        /// <summary>
        /// Salva item na base de dados, criando um novo quando não existir (ID inexistente);
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public entities.PosicaoItemPedidoCompra Save(entities.PosicaoItemPedidoCompra item)
        {
            // Unlike ItemPedidoCompra.Save, there is no Prepare step, so the entity is persisted
            // exactly as given.
            item = _data.ItemPedidoCompra.PosicaoItemPedidoCompra.Save(item);

            return item;
        }

        /// <summary>
        /// Deleta item na base de dados;
        /// </summary>
        /// <param name="id">GUID de entities.PosicaoItemPedidoCompra</param>
        public void Delete(Guid id)
        {
            // Forwarded directly to the data layer.
            _data.ItemPedidoCompra.PosicaoItemPedidoCompra.Delete(id);
        }
    }
}
