/*
 * Business-layer wrapper over the item part of a data-layer PlanoAbastecimento object. Queries,
 * counts, saves and deletes are forwarded to its ItemPlanoAbastecimento member, and PrepareNew
 * adds a blank item to a plan in memory. When this class is built by the business
 * PlanoAbastecimento, it receives that class's own data object, so credentials set there also
 * apply to these calls.
 */
using System;
using System.Collections.Generic;
using ralmelio.data;

namespace ralmelio.biz
{
    public class ItemPlanoAbastecimento : Base
    {
        /// <summary>
        /// Every call goes through this object's ItemPlanoAbastecimento member, whose Credentials
        /// the owning PlanoAbastecimento setter writes.
        /// </summary>
        ralmelio.data.PlanoAbastecimento _data;

        public ItemPlanoAbastecimento(ralmelio.data.PlanoAbastecimento data)
        {
            _data = data;
        }

        public ItemPlanoAbastecimento() : this(new ralmelio.data.PlanoAbastecimento())
        {

        }

        /// <summary>
        /// Plain filter with no range bounds: null is passed for both filtroDe and filtroAte.
        /// </summary>
        public List<ralmelio.entities.ItemPlanoAbastecimento> GetAll(ralmelio.entities.ItemPlanoAbastecimento filtro)
        {
            return GetAll(filtro, null, null);
        }

        public List<ralmelio.entities.ItemPlanoAbastecimento> GetAll(string chaves, ralmelio.entities.ItemPlanoAbastecimento filtro, string sortExpression, int skip, int take)
        {
            return GetAll(filtro, null, null, sortExpression, skip, take);
        }

        public int Count(ralmelio.entities.ItemPlanoAbastecimento filtro)
        {
            return Count(filtro, null, null);
        }

        /// <summary>
        /// filtroDe and filtroAte are handed unchanged to the data layer together with the plain
        /// filter.
        /// </summary>
        public List<ralmelio.entities.ItemPlanoAbastecimento> GetAll(ralmelio.entities.ItemPlanoAbastecimento filtro, ralmelio.entities.ItemPlanoAbastecimento filtroDe, ralmelio.entities.ItemPlanoAbastecimento filtroAte)
        {
            var itens = _data.ItemPlanoAbastecimento.GetAll(filtro, filtroDe, filtroAte);
            return itens;
        }

        public List<ralmelio.entities.ItemPlanoAbastecimento> GetAll(ralmelio.entities.ItemPlanoAbastecimento filtro, ralmelio.entities.ItemPlanoAbastecimento filtroDe, ralmelio.entities.ItemPlanoAbastecimento filtroAte, string sortExpression, int skip, int take)
        {
            var itens = _data.ItemPlanoAbastecimento.GetAll(filtro, filtroDe, filtroAte, sortExpression, skip, take);
            return itens;
        }

        public int Count(ralmelio.entities.ItemPlanoAbastecimento filtro, ralmelio.entities.ItemPlanoAbastecimento filtroDe, ralmelio.entities.ItemPlanoAbastecimento filtroAte)
        {
            var count = _data.ItemPlanoAbastecimento.Count(filtro, filtroDe, filtroAte);
            return count;
        }

        /// <summary>
        /// Adds one new item with a fresh Guid to venda.Itens, creating the list first if it is
        /// null, and returns the same instance. The item's plan reference is a new object that
        /// carries only the plan's ID and Codigo, not the plan itself. Nothing is saved here.
        /// </summary>
        public ralmelio.entities.PlanoAbastecimento PrepareNew(ralmelio.entities.PlanoAbastecimento venda)
        {
            venda.Itens = venda.Itens ?? new List<ralmelio.entities.ItemPlanoAbastecimento>();
            venda.Itens.Add(new ralmelio.entities.ItemPlanoAbastecimento
            {
                ID = Guid.NewGuid(),
                PlanoAbastecimento = new ralmelio.entities.PlanoAbastecimento { ID = venda.ID, Codigo = venda.Codigo }
            });
            return venda;
        }

        /// <summary>
        /// Hook that Save runs before persisting; it returns the item unchanged.
        /// </summary>
        public ralmelio.entities.ItemPlanoAbastecimento Prepare(ralmelio.entities.ItemPlanoAbastecimento item)
        {
            return item;
        }

        /// <summary>
        /// Runs Prepare first, then returns the object the data layer gives back from Save in place
        /// of the argument.
        /// </summary>
        public ralmelio.entities.ItemPlanoAbastecimento Save(ralmelio.entities.ItemPlanoAbastecimento item)
        {
            item = Prepare(item);
            item = _data.ItemPlanoAbastecimento.Save(item);
            return item;
        }

        public void Delete(Guid id)
        {
            _data.ItemPlanoAbastecimento.Delete(id);
        }
    }
}
