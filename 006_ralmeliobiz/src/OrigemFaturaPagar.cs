/*
 * Business-layer wrapper for the links between a payable invoice and an origin object, using
 * `_data.OrigemFaturaPagar`. Reads and counts pass straight to the data layer. `PrepareNew`
 * appends an unsaved link with an empty origin to the invoice. `Save` first runs `Prepare`, which
 * rejects any link whose origin has no ID, and only then writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.biz
{
    // Child Biz Class
    public class OrigemFaturaPagar : Base
    {
        // Constructors
        private ralmelio.data.FaturaPagar _data;
        /// <summary>
        /// The data object comes from the caller, so several business classes can share it.
        /// </summary>
        public OrigemFaturaPagar(ralmelio.data.FaturaPagar data)
        {
            _data = data;
        }
        public OrigemFaturaPagar() : this(new ralmelio.data.FaturaPagar()) { }
        // Getters
        public ralmelio.entities.OrigemFaturaPagar Get(Guid id)
        {
            var _return = _data.OrigemFaturaPagar.Get(id);
            return _return;
        }
        public List<ralmelio.entities.OrigemFaturaPagar> GetAll(string chaves, ralmelio.entities.OrigemFaturaPagar filtro)
        {
            var _return = _data.OrigemFaturaPagar.GetAll(filtro);
            return _return;
        }
        public List<ralmelio.entities.OrigemFaturaPagar> GetAll(ralmelio.entities.OrigemFaturaPagar filtro, string sortExpression, int skip, int take)
        {
            var _return = _data.OrigemFaturaPagar.GetAll(filtro, sortExpression, skip, take);
            return _return;
        }
        public int Count(ralmelio.entities.OrigemFaturaPagar filtro)
        {
            var _return = _data.OrigemFaturaPagar.Count(filtro);
            return _return;
        }
        // Setters
        public ralmelio.entities.FaturaPagar PrepareNew(ralmelio.entities.FaturaPagar fatura)
        {
            // The new link copies only the invoice ID and code, and its origin is an empty object
            // that the caller must fill before saving, or `Prepare` will throw.
            var _novo = new ralmelio.entities.OrigemFaturaPagar
            {
                ID = Guid.NewGuid(),
                Fatura = new ralmelio.entities.FaturaPagar { ID = fatura.ID, Codigo = fatura.Codigo },
                Origem = new ralmelio.entities.ObjetoGenerico(),
            };

            // A null list is replaced before adding, and the same invoice object is returned;
            // nothing is stored yet.
            fatura.Origens = fatura.Origens ?? new List<ralmelio.entities.OrigemFaturaPagar>();
            fatura.Origens.Add(_novo);
            return fatura;
        }
        public ralmelio.entities.OrigemFaturaPagar Prepare(ralmelio.entities.OrigemFaturaPagar item)
        {
            // Fails when the origin is null or its ID is one that `ToNullIfEmpty` reports as
            // having no value.
            if (item.Origem == null || !item.Origem.ID.ToNullIfEmpty().HasValue)
                throw new BusinessException("Uma ligação com a origem foi criada, mas o objeto de origem não foi especificado.");
            return item;
        }
        public ralmelio.entities.OrigemFaturaPagar Save(ralmelio.entities.OrigemFaturaPagar item)
        {
            // Validation runs before the write, so a link without an origin never reaches the data
            // layer.
            var _item = Prepare(item);
            _item = _data.OrigemFaturaPagar.Save(_item);
            return _item;
        }
        public void Delete(Guid id)
        {
            // Deletes by ID only; the invoice itself is not touched.
            _data.OrigemFaturaPagar.Delete(id);
        }
    }
}
