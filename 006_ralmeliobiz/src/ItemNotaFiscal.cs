/*
 * Two wrappers over one data.NotaFiscal object: ItemNotaFiscal handles invoice items through its
 * ItemNotaFiscal member, and ImpostoItemNotaFiscal handles each item's taxes through
 * ItemNotaFiscal.ImpostoItemNotaFiscal. ItemNotaFiscal owns an ImpostoItemNotaFiscal built on the
 * same data object and uses it in Get to fill the item's Impostos list. Both Save methods persist
 * and then re-read the record through Get, so callers get back the stored state rather than the
 * object they passed. Short GetAll and Count overloads pass null for the range and set filters and
 * forward to the full ones.
 */
using System;
using System.Collections.Generic;

namespace ralmelio.biz
{
    public class ItemNotaFiscal : Base
    {
        private data.NotaFiscal _data;

        /// <summary>
        /// Public tax helper that Get uses to load Impostos; replacing it changes how an item's
        /// taxes are fetched.
        /// </summary>
        public ImpostoItemNotaFiscal ImpostoItemNotaFiscal { get; set; }

        
        public ItemNotaFiscal(data.NotaFiscal data)
        {
            this._data = data;
            this._data.Credentials = data.Credentials;

            #region ImpostoItemNotaFiscal
            // Built on the same _data, so items and their taxes go through one data object and its
            // credentials.
            this.ImpostoItemNotaFiscal = new ImpostoItemNotaFiscal(_data);
            #endregion
        }

        public ItemNotaFiscal() : this(new data.NotaFiscal()) { }

        public entities.ItemNotaFiscal Get(Guid id)
        {
            var model = this._data.ItemNotaFiscal.Get(id);

            // Taxes are fetched only when the item exists; a missing ID returns null after a
            // single query.
            if (model != null)
            {
                #region GetImpostoItemNotaFiscal
                // The filter sets only Item.ID, so the tax query selects the taxes linked to this
                // item.
                model.Impostos = ImpostoItemNotaFiscal.GetAll(new entities.ImpostoItemNotaFiscal()
                {
                    Item = new entities.ItemNotaFiscal() { ID = model.ID }
                });
                #endregion
            }

            return model;
        }

        public List<entities.ItemNotaFiscal> GetAll(entities.ItemNotaFiscal filtro)
        {
            List<entities.ItemNotaFiscal> result = this.GetAll(filtro, null, null, null);
            return result;
        }

        public List<entities.ItemNotaFiscal> GetAll(entities.ItemNotaFiscal filtro, string sortExpression, int skip, int take)
        {
            // ToDefault is called with "Vencimento desc, Codigo" as its default argument; being an
            // extension method it can be invoked even when sortExpression is null.
            List<entities.ItemNotaFiscal> result = this.GetAll(filtro, null, null, null, sortExpression: sortExpression.ToDefault("Vencimento desc, Codigo"), skip: skip, take: take);
            return result;
        }

        public int Count(entities.ItemNotaFiscal filtro)
        {
            int count = this.Count(filtro, null, null, null);
            return count;
        }

        public List<entities.ItemNotaFiscal> GetAll(entities.ItemNotaFiscal filtro, entities.ItemNotaFiscal filtroDe, entities.ItemNotaFiscal filtroAte, List<entities.ItemNotaFiscal> filtroEm)
        {
            List<entities.ItemNotaFiscal> result = this._data.ItemNotaFiscal.GetAll(filtro, filtroDe, filtroAte, filtroEm);
            return result;
        }

        public List<entities.ItemNotaFiscal> GetAll(entities.ItemNotaFiscal filtro, entities.ItemNotaFiscal filtroDe, entities.ItemNotaFiscal filtroAte, List<entities.ItemNotaFiscal> filtroEm, string sortExpression, int skip, int take)
        {
            // The same default is applied again here, so callers entering at this overload get it
            // too.
            List<entities.ItemNotaFiscal> result = this._data.ItemNotaFiscal.GetAll(filtro, filtroDe, filtroAte, filtroEm, sortExpression: sortExpression.ToDefault("Vencimento desc, Codigo"), skip: skip, take: take);
            return result;
        }

        public int Count(entities.ItemNotaFiscal filtro, entities.ItemNotaFiscal filtroDe, entities.ItemNotaFiscal filtroAte, List<entities.ItemNotaFiscal> filtroEm)
        {
            int count = this._data.ItemNotaFiscal.Count(filtro, filtroDe, filtroAte, filtroEm);
            return count;
        }

        public entities.ItemNotaFiscal Save(entities.ItemNotaFiscal item)
        {
            item = this._data.ItemNotaFiscal.Save(item);
            // Re-reading through Get returns the item with its Impostos loaded from storage, not
            // the list on the object passed in.
            item = Get(item.ID);
            return item;
        }

        public void Delete(Guid id)
        {
            _data.ItemNotaFiscal.Delete(id);
        }
    }

    /// <summary>
    /// Tax records of invoice items; every call goes to the ImpostoItemNotaFiscal member nested
    /// under the data object's ItemNotaFiscal.
    /// </summary>
    public class ImpostoItemNotaFiscal : Base
    {
        private data.NotaFiscal _data;
        
        public ImpostoItemNotaFiscal(data.NotaFiscal data)
        {
            this._data = data;
        }

        public ImpostoItemNotaFiscal() : this(new data.NotaFiscal()) { }

        public entities.ImpostoItemNotaFiscal Get(Guid id)
        {
            var model = this._data.ItemNotaFiscal.ImpostoItemNotaFiscal.Get(id);
            return model;
        }

        public List<entities.ImpostoItemNotaFiscal> GetAll(entities.ImpostoItemNotaFiscal filtro)
        {
            List<entities.ImpostoItemNotaFiscal> result = this.GetAll(filtro, null, null, null);
            return result;
        }

        public List<entities.ImpostoItemNotaFiscal> GetAll(entities.ImpostoItemNotaFiscal filtro, string sortExpression, int skip, int take)
        {
            // Unlike the item wrapper, no default sort is supplied; sortExpression goes through as
            // given.
            List<entities.ImpostoItemNotaFiscal> result = this.GetAll(filtro, null, null, null, sortExpression: sortExpression, skip: skip, take: take);
            return result;
        }

        public int Count(entities.ImpostoItemNotaFiscal filtro)
        {
            int count = this.Count(filtro, null, null, null);
            return count;
        }

        public List<entities.ImpostoItemNotaFiscal> GetAll(entities.ImpostoItemNotaFiscal filtro, entities.ImpostoItemNotaFiscal filtroDe, entities.ImpostoItemNotaFiscal filtroAte, List<entities.ImpostoItemNotaFiscal> filtroEm)
        {
            List<entities.ImpostoItemNotaFiscal> result = this._data.ItemNotaFiscal.ImpostoItemNotaFiscal.GetAll(filtro, filtroDe, filtroAte, filtroEm);
            return result;
        }

        public List<entities.ImpostoItemNotaFiscal> GetAll(entities.ImpostoItemNotaFiscal filtro, entities.ImpostoItemNotaFiscal filtroDe, entities.ImpostoItemNotaFiscal filtroAte, List<entities.ImpostoItemNotaFiscal> filtroEm, string sortExpression, int skip, int take)
        {
            List<entities.ImpostoItemNotaFiscal> result = this._data.ItemNotaFiscal.ImpostoItemNotaFiscal.GetAll(filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip: skip, take: take);
            return result;
        }

        public int Count(entities.ImpostoItemNotaFiscal filtro, entities.ImpostoItemNotaFiscal filtroDe, entities.ImpostoItemNotaFiscal filtroAte, List<entities.ImpostoItemNotaFiscal> filtroEm)
        {
            int count = this._data.ItemNotaFiscal.ImpostoItemNotaFiscal.Count(filtro, filtroDe, filtroAte, filtroEm);
            return count;
        }

        public entities.ImpostoItemNotaFiscal Save(entities.ImpostoItemNotaFiscal item)
        {
            item = this._data.ItemNotaFiscal.ImpostoItemNotaFiscal.Save(item);
            // Re-reads the saved tax by its ID so the returned object reflects the stored record.
            item = Get(item.ID);
            return item;
        }

        public void Delete(Guid id)
        {
            _data.ItemNotaFiscal.ImpostoItemNotaFiscal.Delete(id);
        }
    }
}
