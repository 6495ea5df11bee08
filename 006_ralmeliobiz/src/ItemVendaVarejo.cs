/*
 * Business-layer entry point for retail sale items that passes queries, counts, saves and deletes
 * to the ItemVendaVarejo member of a data.VendaVarejo context. The shorter GetAll and Count
 * overloads supply null for the filtroDe and filtroAte range bounds, and the longer ones forward
 * every argument by name. PrepareNew appends a blank item to a sale in memory. Save runs Prepare
 * before persisting.
 */
using ralmelio.data;
using ralmelio.entities;
using System;
using System.Collections.Generic;

namespace ralmelio.biz
{
    public class ItemVendaVarejo : Base
    {
        /// <summary>
        /// Every query, save and delete in this class goes through this context's ItemVendaVarejo
        /// member.
        /// </summary>
        private data.VendaVarejo _data;
        public ItemVendaVarejo(data.VendaVarejo data)
        {
            this._data = data;
        }

        /// <summary>
        /// Builds its own data context, so each instance made this way gets a separate one.
        /// </summary>
        public ItemVendaVarejo()
            : this(new data.VendaVarejo())
        {
        }

        public List<entities.ItemVendaVarejo> GetAll(entities.ItemVendaVarejo filtro)
        {
            return this.GetAll(filtro, null, null);
        }
        /// <summary>
        /// Paged overload without range bounds; sortExpression, skip and take pass to the data
        /// layer unchanged.
        /// </summary>
        public List<entities.ItemVendaVarejo> GetAll(string chaves, entities.ItemVendaVarejo filtro, string sortExpression, int skip, int take)
        {
            return this.GetAll(filtro, null, null, sortExpression, skip, take);
        }
        public int Count(entities.ItemVendaVarejo filtro)
        {
            return this.Count(filtro, null, null);
        }


        public List<entities.ItemVendaVarejo> GetAll(entities.ItemVendaVarejo filtro, entities.ItemVendaVarejo filtroDe, entities.ItemVendaVarejo filtroAte)
        {
            var t = this._data.ItemVendaVarejo.GetAll(filtro, filtroDe: filtroDe, filtroAte: filtroAte);
            return t;
        }
        public List<entities.ItemVendaVarejo> GetAll(entities.ItemVendaVarejo filtro, entities.ItemVendaVarejo filtroDe, entities.ItemVendaVarejo filtroAte, string sortExpression, int skip, int take)
        {
            var t = this._data.ItemVendaVarejo.GetAll(filtro, filtroDe: filtroDe, filtroAte: filtroAte, sortExpression: sortExpression, skip: skip, take: take);
            return t;
        }
        public int Count(entities.ItemVendaVarejo filtro, entities.ItemVendaVarejo filtroDe, entities.ItemVendaVarejo filtroAte)
        {
            var t = this._data.ItemVendaVarejo.Count(filtro, filtroDe: filtroDe, filtroAte: filtroAte);
            return t;
        }

        /// <summary>
        /// Creates Itens if it is null, then adds an item with a new Guid. The item's VendaVarejo
        /// holds only the sale's ID and Codigo, not the sale object itself. The same sale instance
        /// is returned.
        /// </summary>
        public entities.VendaVarejo PrepareNew(entities.VendaVarejo venda)
        {
            venda.Itens = venda.Itens ?? new List<entities.ItemVendaVarejo>();

            venda.Itens.Add(new entities.ItemVendaVarejo
            {
                ID = Guid.NewGuid(),
                VendaVarejo = new entities.VendaVarejo
                {
                    ID = venda.ID,
                    Codigo = venda.Codigo
                }
            });

            return venda;
        }

        /// <summary>
        /// Returns the item unchanged, and Save always calls it before persisting.
        /// </summary>
        public entities.ItemVendaVarejo Prepare(entities.ItemVendaVarejo item)
        {
            return item;
        }

        public entities.ItemVendaVarejo Save(entities.ItemVendaVarejo item)
        {
            item = this.Prepare(item);
            // The object returned by the data layer replaces the caller's item reference.
            item = this._data.ItemVendaVarejo.Save(item);
            return item;
        }

        public void Delete(Guid id)
        {
            this._data.ItemVendaVarejo.Delete(id);
        }
    }
}
