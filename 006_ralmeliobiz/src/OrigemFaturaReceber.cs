/*
 * Business layer for links between a receivable invoice and the object it originates from, stored
 * through the OrigemFaturaReceber part of a data.FaturaReceber store. PrepareNew adds a link with
 * an empty origin to an invoice in memory. Before Save will accept that link, the caller must fill
 * in the origin's ID, because Save always runs Prepare, which rejects a link without one.
 */
namespace ralmelio.biz
{
    using ralmelio.data;
    using ralmelio.entities;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class OrigemFaturaReceber : Base
    {
        private ralmelio.data.FaturaReceber _data;

        public OrigemFaturaReceber(
            ralmelio.data.FaturaReceber data)
        {
            this._data = data;
        }

        public OrigemFaturaReceber()
            : this(new ralmelio.data.FaturaReceber())
        {
        }

        public ralmelio.entities.OrigemFaturaReceber Get(Guid id)
        {
            // Returns the store result directly, with no related data attached.
            var item = this._data.OrigemFaturaReceber.Get(id);
            return item;
        }

        public List<ralmelio.entities.OrigemFaturaReceber> GetAll(
            string chaves,
            ralmelio.entities.OrigemFaturaReceber filtro)
        {
            var items = this._data.OrigemFaturaReceber.GetAll(
                filtro);

            return items;
        }

        public List<ralmelio.entities.OrigemFaturaReceber> GetAll(
            ralmelio.entities.OrigemFaturaReceber filtro,
            string sortExpression,
            int skip,
            int take)
        {
            var items = this._data.OrigemFaturaReceber.GetAll(
                filtro,
                sortExpression,
                skip,
                take);

            return items;
        }

        public int Count(
            ralmelio.entities.OrigemFaturaReceber filtro)
        {
            var count = this._data.OrigemFaturaReceber.Count(
                filtro);

            return count;
        }

        public ralmelio.entities.FaturaReceber PrepareNew(
            ralmelio.entities.FaturaReceber fatura)
        {
            // The link's invoice copies only ID and Codigo from the given invoice, and its Origem
            // starts as an empty ObjetoGenerico for the caller to fill in.
            var item = new ralmelio.entities.OrigemFaturaReceber
            {
                ID = Guid.NewGuid(),
                Fatura = new ralmelio.entities.FaturaReceber
                {
                    ID = fatura.ID,
                    Codigo = fatura.Codigo,
                },
                Origem = new ralmelio.entities.ObjetoGenerico(),
            };

            // Creating the list when it is null lets a newly built invoice receive its first link;
            // the invoice itself is returned, not the link.
            fatura.Origens = fatura.Origens ?? new List<ralmelio.entities.OrigemFaturaReceber>();

            fatura.Origens.Add(item);

            return fatura;
        }

        public ralmelio.entities.OrigemFaturaReceber Prepare(
            ralmelio.entities.OrigemFaturaReceber item)
        {
            var origem = item.Origem;

            // Throws when Origem is null or when ToNullIfEmpty treats its ID as empty, so nothing
            // reaches the store.
            if (origem?.ID.ToNullIfEmpty() == null)
                throw new BusinessException("Uma ligação com a origem foi criada, mas o objeto de origem não foi especificado.");

            return item;
        }

        public ralmelio.entities.OrigemFaturaReceber Save(ralmelio.entities.OrigemFaturaReceber item)
        {
            var valor = this.Prepare(item);

            valor = this._data.OrigemFaturaReceber.Save(valor);

            return valor;
        }

        public void Delete(Guid id)
        {
            this._data.OrigemFaturaReceber.Delete(id);
        }
    }
}
