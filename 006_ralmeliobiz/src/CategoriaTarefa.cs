/*
 * Business layer for task categories: it forwards queries, counts and grouped aggregates to one
 * data.CategoriaTarefa object and adds logic only when saving. Save runs Prepare, then Validate,
 * then the data-layer save, then re-reads the record by ID. Prepare returns its input, so Validate
 * sees exactly what the caller passed. Credentials are read from and written to the data object
 * directly.
 */
using ralmelio.entities;
using ralmelio.data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace ralmelio.biz {
    public class CategoriaTarefa : Base {

        #region Constructors
        private data.CategoriaTarefa _data;

        public override Guid Credentials {
            get {
                return _data.Credentials;
            }
            set {
                _data.Credentials = value;
            }
        }

        public CategoriaTarefa(data.CategoriaTarefa data) {
            _data = data;
        }

        public CategoriaTarefa() : this(new data.CategoriaTarefa()) { }

        #endregion

        #region Reader Methods

        #region Fill Entity Methods

        public entities.CategoriaTarefa Get(Guid id) {

            entities.CategoriaTarefa _item = _data.Get(id);

            return _item;
        }
        #endregion

        #region Fill List Methods

        /// <summary>
        /// Every parameter has a default, so GetAll() forwards no filters with skip 0 and take 20;
        /// callers who want more rows must pass take explicitly.
        /// </summary>
        public List<entities.CategoriaTarefa> GetAll(string chaves = null, entities.CategoriaTarefa filtro = null, entities.CategoriaTarefa filtroDe = null, entities.CategoriaTarefa filtroAte = null, List<entities.CategoriaTarefa> filtroEm = null, string sortExpression = null, int skip = 0, int take = 20) {

            List<entities.CategoriaTarefa> _list = _data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);

            return _list;
        }

        /// <summary>
        /// Takes the same filters as GetAll but without paging and without defaults, so every
        /// argument must be supplied.
        /// </summary>
        public int Count(string chaves, entities.CategoriaTarefa filtro, entities.CategoriaTarefa filtroDe, entities.CategoriaTarefa filtroAte, List<entities.CategoriaTarefa> filtroEm) {

            int _count = _data.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);

            return _count;
        }

        #endregion

        #endregion

        #region Writer Methods

        /// <summary>
        /// Unsaved category with a new ID, empty Nome and Codigo, and Ativo set to true.
        /// </summary>
        public entities.CategoriaTarefa PrepareNew() {
            entities.CategoriaTarefa _item = new entities.CategoriaTarefa() {
                ID = Guid.NewGuid(),
                Nome = String.Empty,
                Codigo = String.Empty,
                Ativo = true
            };

            return _item;
        }

        /// <summary>
        /// Rejects only null, by throwing BusinessException; the item's fields are not checked.
        /// </summary>
        public void Validate(entities.CategoriaTarefa item) {
            if (item == null)
                throw new BusinessException("Nenhuma demanda foi informada para a sua preparação.");
        }

        public entities.CategoriaTarefa Prepare(entities.CategoriaTarefa item) {

            return item;
        }

        public entities.CategoriaTarefa Save(entities.CategoriaTarefa item) {

            item = Prepare(item);

            // Runs after Prepare so it checks the item that is actually saved; a null item throws
            // here, before the data layer is reached.
            Validate(item);

            item = _data.Save(item);

            // Re-reads by ID so the caller gets the stored state rather than the object that was
            // passed in.
            item = Get(item.ID);

            return item;
        }

        public void Delete(Guid id) {

            _data.Delete(id);
        }
        #endregion

        /// <summary>
        /// Forwards the expressions, groupings and ordering to the data layer's GroupAll, and each
        /// dictionary in the result is one aggregated row.
        /// </summary>
        public List<Dictionary<string, object>> GroupAll(string chaves = null, entities.CategoriaTarefa filtro = null, entities.CategoriaTarefa filtroDe = null, entities.CategoriaTarefa filtroAte = null, List<entities.CategoriaTarefa> filtroEm = null, string[] expressoes = null, string[] agrupamentos = null, string[] ordem = null) {
            List<Dictionary<string, object>> _itens = _data.GroupAll(chaves, filtro, filtroDe, filtroAte, filtroEm, expressoes, agrupamentos, ordem);
            return _itens;
        }
    }
}
