/*
 * Forwards reads, counts, saves and deletes of a sales operation's payment-condition links to the
 * CondicaoPagamentoOperacao member of a data.OperacaoVenda object. The short GetAll and Count
 * overloads pass null for the filtroDe, filtroAte and filtroEm filters and call the full
 * overloads, which hand every argument to the data layer unchanged. PrepareNew adds a blank link
 * row to an operation, and Save runs Prepare before the data-layer save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using entities = ralmelio.entities;
using biz = ralmelio.biz;
using ralmelio.data;



namespace ralmelio.biz
{
    public class CondicaoPagamentoOperacao : Base
    {

        /// <summary>
        /// Data object whose CondicaoPagamentoOperacao member does every query; OperacaoVenda
        /// passes in its own instance, so credentials set on the parent reach this member too.
        /// </summary>
        private data.OperacaoVenda _data;

        public CondicaoPagamentoOperacao(data.OperacaoVenda data)
            : base()
        {
            this._data = data;
        }

        public CondicaoPagamentoOperacao() : this(new data.OperacaoVenda()) { }

        public entities.CondicaoPagamentoOperacao Get(Guid id)
        {
            var model = this._data.CondicaoPagamentoOperacao.Get(id);
            return model;
        }

        public List<entities.CondicaoPagamentoOperacao> GetAll(entities.CondicaoPagamentoOperacao filtro)
        {
            return this.GetAll(filtro, null, null, null);
        }

        /// <summary>
        /// No default sort is applied here; sortExpression, skip and take reach the data layer as
        /// given.
        /// </summary>
        public List<entities.CondicaoPagamentoOperacao> GetAll(entities.CondicaoPagamentoOperacao filtro, string sortExpression, int skip, int take)
        {
            return this.GetAll(filtro, null, null, null, sortExpression, skip, take);
        }

        public int Count(entities.CondicaoPagamentoOperacao filtro)
        {
            return this.Count(filtro, null, null, null);
        }

        public List<entities.CondicaoPagamentoOperacao> GetAll(entities.CondicaoPagamentoOperacao filtro, entities.CondicaoPagamentoOperacao filtroDe, entities.CondicaoPagamentoOperacao filtroAte, List<entities.CondicaoPagamentoOperacao> filtroEm)
        {
            List<entities.CondicaoPagamentoOperacao> result = this._data.CondicaoPagamentoOperacao.GetAll(filtro, filtroDe, filtroAte, filtroEm);
            return result;
        }

        public List<entities.CondicaoPagamentoOperacao> GetAll(entities.CondicaoPagamentoOperacao filtro, entities.CondicaoPagamentoOperacao filtroDe, entities.CondicaoPagamentoOperacao filtroAte, List<entities.CondicaoPagamentoOperacao> filtroEm, string sortExpression, int skip, int take)
        {
            List<entities.CondicaoPagamentoOperacao> result = this._data.CondicaoPagamentoOperacao.GetAll(filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);
            return result;
        }

        public int Count(entities.CondicaoPagamentoOperacao filtro, entities.CondicaoPagamentoOperacao filtroDe, entities.CondicaoPagamentoOperacao filtroAte, List<entities.CondicaoPagamentoOperacao> filtroEm)
        {
            int count = this._data.CondicaoPagamentoOperacao.Count(filtro, filtroDe, filtroAte, filtroEm);
            return count;
        }

        public entities.OperacaoVenda PrepareNew(entities.OperacaoVenda item)
        {
            // Creates the list when it is null so the Add below works on an operation that has no
            // conditions yet.
            item.CondicoesPagamento = item.CondicoesPagamento ?? new List<entities.CondicaoPagamentoOperacao>();

            // The placeholder has an empty CondicaoPagamento and a zero discount, and points to a
            // new OperacaoVenda holding only the ID, Codigo and Nome of item.
            // OperacaoVenda.Prepare throws on a row whose condition ID is empty unless the row is
            // marked Deleted, so this placeholder must be filled or deleted before that check.
            item.CondicoesPagamento.Add(new entities.CondicaoPagamentoOperacao()
            {              
                CondicaoPagamento = new entities.CondicaoPagamento(),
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
        /// Returns item unchanged; Save calls it first, so checks placed here run on every save.
        /// </summary>
        public entities.CondicaoPagamentoOperacao Prepare(entities.CondicaoPagamentoOperacao item)
        {

            return item;
        }

        public entities.CondicaoPagamentoOperacao Save(entities.CondicaoPagamentoOperacao item)
        {
            item = Prepare(item);
            // The result is whatever the data layer returns; it is not re-read through Get.
            item = this._data.CondicaoPagamentoOperacao.Save(item);
            return item;
        }

        public void Delete(Guid id)
        {
            this._data.CondicaoPagamentoOperacao.Delete(id);
        }
    }
}
