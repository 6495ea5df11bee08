/*
 * Business layer for settlements of receivable instalments, reached through the TituloReceber
 * store nested inside a data.FaturaReceber instance. Queries, counts, saves and deletes pass
 * straight to that store, and the overloads taking filtroDe and filtroAte forward those extra
 * filter entities unchanged. PrepareNew builds a settlement in memory on an instalment without
 * persisting it. Save writes only the settlement row; the account entries tied to settlements are
 * handled by TituloReceber.Save.
 */
namespace ralmelio.biz
{
    using ralmelio.data;
    using ralmelio.entities;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class LiquidacaoTituloReceber : Base
    {
        /// <summary>
        /// TituloReceber passes its own store here, so both managers work over one instance.
        /// </summary>
        private ralmelio.data.FaturaReceber _data;

        public LiquidacaoTituloReceber(
            ralmelio.data.FaturaReceber data)
        {
            this._data = data;
        }

        public LiquidacaoTituloReceber()
            : this(new ralmelio.data.FaturaReceber())
        {
        }

        public ralmelio.entities.LiquidacaoTituloReceber Get(Guid id)
        {
            // Returns whatever the store yields for the ID, with no related data attached.
            var item = this._data.TituloReceber.LiquidacaoTituloReceber.Get(id);
            return item;
        }

        public List<ralmelio.entities.LiquidacaoTituloReceber> GetAll(
            ralmelio.entities.LiquidacaoTituloReceber filtro)
        {
            var items = this._data.TituloReceber.LiquidacaoTituloReceber.GetAll(
                filtro);

            return items;
        }

        public List<ralmelio.entities.LiquidacaoTituloReceber> GetAll(
            ralmelio.entities.LiquidacaoTituloReceber filtro,
            string sortExpression,
            int skip,
            int take)
        {
            var items = this._data.TituloReceber.LiquidacaoTituloReceber.GetAll(
                filtro,
                sortExpression,
                skip,
                take);

            return items;
        }

        public int Count(
            ralmelio.entities.LiquidacaoTituloReceber filtro)
        {
            var count = this._data.TituloReceber.LiquidacaoTituloReceber.Count(
                filtro);

            return count;
        }

        /// <summary>
        /// Same filter shape as the paged overload below, but returns every match in the store's
        /// own order.
        /// </summary>
        public List<ralmelio.entities.LiquidacaoTituloReceber> GetAll(
            ralmelio.entities.LiquidacaoTituloReceber filtro,
            ralmelio.entities.LiquidacaoTituloReceber filtroDe,
            ralmelio.entities.LiquidacaoTituloReceber filtroAte)
        {
            var items = this._data.TituloReceber.LiquidacaoTituloReceber.GetAll(
                filtro,
                filtroDe,
                filtroAte);

            return items;
        }

        public List<ralmelio.entities.LiquidacaoTituloReceber> GetAll(
            ralmelio.entities.LiquidacaoTituloReceber filtro,
            ralmelio.entities.LiquidacaoTituloReceber filtroDe,
            ralmelio.entities.LiquidacaoTituloReceber filtroAte,
            string sortExpression,
            int skip,
            int take)
        {
            var items = this._data.TituloReceber.LiquidacaoTituloReceber.GetAll(
                filtro,
                filtroDe,
                filtroAte,
                sortExpression,
                skip,
                take);

            return items;
        }

        public int Count(
            ralmelio.entities.LiquidacaoTituloReceber filtro,
            ralmelio.entities.LiquidacaoTituloReceber filtroDe,
            ralmelio.entities.LiquidacaoTituloReceber filtroAte)
        {
            var count = this._data.TituloReceber.LiquidacaoTituloReceber.Count(
                filtro,
                filtroDe,
                filtroAte);

            return count;
        }

        public ralmelio.entities.TituloReceber PrepareNew(
            ralmelio.entities.TituloReceber titulo)
        {
            // By default the settlement pays the whole open amount today. With
            // titulo.ValorEmAberto of 150.00, Valor is 150.00, Tipo is Liquidacao and
            // IndicaAbatimento is false. Its Titulo is a new object holding only the instalment
            // ID.
            var item = new ralmelio.entities.LiquidacaoTituloReceber
            {
                ID = Guid.NewGuid(),
                Titulo = new ralmelio.entities.TituloReceber { ID = titulo.ID },
                Data = DateTime.Today,
                IndicaAbatimento = false,
                Tipo = ralmelio.entities.LiquidacaoTituloTipo.Liquidacao,
                Valor = titulo.ValorEmAberto,
            };

            // A null list is created first, so Add works on an instalment that was built or loaded
            // without settlements.
            titulo.Liquidacoes = titulo.Liquidacoes ?? new List<ralmelio.entities.LiquidacaoTituloReceber>();

            titulo.Liquidacoes.Add(item);

            // Nothing is saved; the caller gets back the same instalment with the new settlement
            // appended.
            return titulo;
        }

        public ralmelio.entities.LiquidacaoTituloReceber Prepare(
            ralmelio.entities.LiquidacaoTituloReceber item)
        {
            // Returns the item unchanged, and this class's Save does not call it.
            return item;
        }

        public ralmelio.entities.LiquidacaoTituloReceber Save(ralmelio.entities.LiquidacaoTituloReceber item)
        {
            // Writes the settlement as given, with no recalculation of the instalment's amounts.
            item = this._data.TituloReceber.LiquidacaoTituloReceber.Save(item);
            return item;
        }

        public void Delete(Guid id)
        {
            this._data.TituloReceber.LiquidacaoTituloReceber.Delete(id);
        }
    }
}
