/*
 * Forwards queries, saves and deletes of a sales operation's branch links to the FilialOperacao
 * member of a data.OperacaoVenda object, in the same shape as the payment-condition wrapper. Short
 * overloads fill the range and set filters with null; PrepareNew appends a blank branch row, and
 * Save runs Prepare before persisting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using entities = ralmelio.entities;
using biz = ralmelio.biz;
using ralmelio.data;

namespace ralmelio.biz
{
    public class FilialOperacao : Base
    {
        /// <summary>
        /// Shared with OperacaoVenda when built from there, so that class's Credentials setter also
        /// covers the FilialOperacao member used here.
        /// </summary>
        private data.OperacaoVenda _data;

        public FilialOperacao(data.OperacaoVenda data)
            : base()
        {
            this._data = data;
        }

        public FilialOperacao() : this(new data.OperacaoVenda()) { }

        public entities.FilialOperacao Get(Guid id)
        {
            var model = this._data.FilialOperacao.Get(id);
            return model;
        }

        public List<entities.FilialOperacao> GetAll(entities.FilialOperacao filtro)
        {
            return this.GetAll(filtro, null, null, null);
        }

        public List<entities.FilialOperacao> GetAll(entities.FilialOperacao filtro, string sortExpression, int skip, int take)
        {
            // Sort and paging pass through untouched; no default order is supplied here.
            return this.GetAll(filtro, null, null, null, sortExpression, skip, take);
        }

        public int Count(entities.FilialOperacao filtro)
        {
            return this.Count(filtro, null, null, null);
        }

        public List<entities.FilialOperacao> GetAll(entities.FilialOperacao filtro, entities.FilialOperacao filtroDe, entities.FilialOperacao filtroAte, List<entities.FilialOperacao> filtroEm)
        {
            List<entities.FilialOperacao> result = this._data.FilialOperacao.GetAll(filtro, filtroDe, filtroAte, filtroEm);
            return result;
        }

        public List<entities.FilialOperacao> GetAll(entities.FilialOperacao filtro, entities.FilialOperacao filtroDe, entities.FilialOperacao filtroAte, List<entities.FilialOperacao> filtroEm, string sortExpression, int skip, int take)
        {
            List<entities.FilialOperacao> result = this._data.FilialOperacao.GetAll(filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);
            return result;
        }

        public int Count(entities.FilialOperacao filtro, entities.FilialOperacao filtroDe, entities.FilialOperacao filtroAte, List<entities.FilialOperacao> filtroEm)
        {
            int count = this._data.FilialOperacao.Count(filtro, filtroDe, filtroAte, filtroEm);
            return count;
        }

        public entities.OperacaoVenda PrepareNew(entities.OperacaoVenda item)
        {
            // Guarantees a list before Add, covering operations created without one.
            item.Filiais = item.Filiais ?? new List<entities.FilialOperacao>();

            // The new row has an empty Filial, a zero discount and a reduced OperacaoVenda
            // carrying only ID, Codigo and Nome. OperacaoVenda.Prepare checks only
            // CondicoesPagamento, so an unfilled branch row is not rejected there.
            item.Filiais.Add(new entities.FilialOperacao()
            {
                Filial = new entities.Filial(),
                Deleted = false,
                OperacaoVenda = new entities.OperacaoVenda()
                {
                    ID = item.ID,
                    Codigo = item.Codigo,
                    Nome = item.Nome,
                },
                PercentualDesconto = 0
            });

            return item;
        }

        /// <summary>
        /// Returns item unchanged; it is the step Save runs before persisting.
        /// </summary>
        public entities.FilialOperacao Prepare(entities.FilialOperacao item)
        {

            return item;
        }

        public entities.FilialOperacao Save(entities.FilialOperacao item)
        {
            item = Prepare(item);
            // Returns the data layer's result directly, without re-reading it.
            item = this._data.FilialOperacao.Save(item);
            return item;
        }

        public void Delete(Guid id)
        {
            this._data.FilialOperacao.Delete(id);
        }
    }
}
