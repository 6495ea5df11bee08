/*
 * Business-layer wrapper for the settlements of a payable title, reached through
 * `_data.TituloPagar.LiquidacaoTituloPagar`. The getters and counts hand their filters, sort, skip
 * and take straight to that data object and return its result. `PrepareNew` only builds an unsaved
 * payment settlement in memory and appends it to the title. `Save` and `Delete` write directly
 * through the same data object.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.biz
{
    // Child Biz Class
    public class LiquidacaoTituloPagar : Base
    {
        // Constructors
        private ralmelio.data.FaturaPagar _data;
        /// <summary>
        /// Takes the data object from the caller, so a parent such as `TituloPagar` can share one
        /// instance with this class.
        /// </summary>
        public LiquidacaoTituloPagar(ralmelio.data.FaturaPagar data)
        {
            _data = data;
        }
        /// <summary>
        /// With no argument, a fresh data object is created for this instance alone.
        /// </summary>
        public LiquidacaoTituloPagar() : this(new ralmelio.data.FaturaPagar()) { }
        // Getters
        public ralmelio.entities.LiquidacaoTituloPagar Get(Guid id)
        {
            var _return = _data.TituloPagar.LiquidacaoTituloPagar.Get(id);
            return _return;
        }
        public List<ralmelio.entities.LiquidacaoTituloPagar> GetAll(ralmelio.entities.LiquidacaoTituloPagar filtro)
        {
            var _return = _data.TituloPagar.LiquidacaoTituloPagar.GetAll(filtro);
            return _return;
        }
        public List<ralmelio.entities.LiquidacaoTituloPagar> GetAll(ralmelio.entities.LiquidacaoTituloPagar filtro, string sortExpression, int skip, int take)
        {
            var _return = _data.TituloPagar.LiquidacaoTituloPagar.GetAll(filtro, sortExpression, skip, take);
            return _return;
        }
        public int Count(ralmelio.entities.LiquidacaoTituloPagar filtro)
        {
            var _return = _data.TituloPagar.LiquidacaoTituloPagar.Count(filtro);
            return _return;
        }
        /// <summary>
        /// `filtroDe` and `filtroAte` are passed unchanged alongside `filtro`; how they narrow the
        /// query is decided by the data layer.
        /// </summary>
        public List<ralmelio.entities.LiquidacaoTituloPagar> GetAll(ralmelio.entities.LiquidacaoTituloPagar filtro, ralmelio.entities.LiquidacaoTituloPagar filtroDe, ralmelio.entities.LiquidacaoTituloPagar filtroAte)
        {
            var _return = _data.TituloPagar.LiquidacaoTituloPagar.GetAll(filtro, filtroDe, filtroAte);
            return _return;
        }
        public List<ralmelio.entities.LiquidacaoTituloPagar> GetAll(ralmelio.entities.LiquidacaoTituloPagar filtro, ralmelio.entities.LiquidacaoTituloPagar filtroDe, ralmelio.entities.LiquidacaoTituloPagar filtroAte, string sortExpression, int skip, int take)
        {
            var _return = _data.TituloPagar.LiquidacaoTituloPagar.GetAll(filtro, filtroDe, filtroAte, sortExpression, skip, take);
            return _return;
        }
        public int Count(ralmelio.entities.LiquidacaoTituloPagar filtro, ralmelio.entities.LiquidacaoTituloPagar filtroDe, ralmelio.entities.LiquidacaoTituloPagar filtroAte)
        {
            var _return = _data.TituloPagar.LiquidacaoTituloPagar.Count(filtro, filtroDe, filtroAte);
            return _return;
        }
        // Setters
        public ralmelio.entities.TituloPagar PrepareNew(ralmelio.entities.TituloPagar titulo)
        {
            // Defaults give a full payment dated today for the whole open balance, so a title with
            // `ValorEmAberto` 150.00 gets a 150.00 `Pagamento`; `Titulo` carries only the ID.
            var _novo = new ralmelio.entities.LiquidacaoTituloPagar
            {
                ID = Guid.NewGuid(),
                Titulo = new ralmelio.entities.TituloPagar { ID = titulo.ID },
                Data = DateTime.Today,
                IndicaAbatimento = false,
                Tipo = ralmelio.entities.LiquidacaoTituloTipo.Pagamento,
                Valor = titulo.ValorEmAberto,
            };
            // A null list is replaced before adding; the same title object is returned with the
            // settlement appended, and nothing is persisted here.
            titulo.Liquidacoes = titulo.Liquidacoes ?? new List<ralmelio.entities.LiquidacaoTituloPagar>();
            titulo.Liquidacoes.Add(_novo);
            return titulo;
        }
        public ralmelio.entities.LiquidacaoTituloPagar Prepare(ralmelio.entities.LiquidacaoTituloPagar item)
        {
            // Returns the item as given, with no checks or changes.
            return item;
        }
        public ralmelio.entities.LiquidacaoTituloPagar Save(ralmelio.entities.LiquidacaoTituloPagar item)
        {
            // Writes the settlement without calling `Prepare`; bank movements for settlements are
            // kept in step by `TituloPagar.Save`, not here.
            item = _data.TituloPagar.LiquidacaoTituloPagar.Save(item);
            return item;
        }
        public void Delete(Guid id)
        {
            _data.TituloPagar.LiquidacaoTituloPagar.Delete(id);
        }
    }
}
