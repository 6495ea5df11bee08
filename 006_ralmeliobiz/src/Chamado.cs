/*
 * Forwards ticket queries, counts and grouped aggregates to a single data.Chamado object and adds
 * a small write pipeline. Save calls Prepare, which returns the item unchanged, then Validate,
 * which rejects only null. It then persists the item and reads the record back by ID. Credentials
 * are stored on the data object.
 */
using ralmelio.data;
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace ralmelio.biz {
    public class Chamado : Base {

        #region Constructors
        private data.Chamado _data;

        public override Guid Credentials {
            get {
                return _data.Credentials;
            }
            set {
                _data.Credentials = value;
            }
        }

        public Chamado(data.Chamado data) {
            _data = data;
        }

        public Chamado() : this(new data.Chamado()) { }

        #endregion

        #region Reader Methods

        #region Fill Entity Methods

        public entities.Chamado Get(Guid id) {

            entities.Chamado _item = _data.Get(id);

            return _item;
        }
        #endregion

        #region Fill List Methods

        /// <summary>
        /// A call with no arguments carries skip 0 and take 20, so at most a twenty-row page is
        /// requested unless take is passed.
        /// </summary>
        public List<entities.Chamado> GetAll(string chaves = null, entities.Chamado filtro = null, entities.Chamado filtroDe = null, entities.Chamado filtroAte = null, List<entities.Chamado> filtroEm = null, string sortExpression = null, int skip = 0, int take = 20) {

            List<entities.Chamado> _list = _data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);

            return _list;
        }

        public int Count(string chaves, entities.Chamado filtro, entities.Chamado filtroDe, entities.Chamado filtroAte, List<entities.Chamado> filtroEm) {

            int _count = _data.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);

            return _count;
        }

        #endregion

        #endregion

        #region Writer Methods

        /// <summary>
        /// Unsaved ticket with a new ID, empty Nome and Codigo, and Ativo set to true.
        /// </summary>
        public entities.Chamado PrepareNew() {
            entities.Chamado _item = new entities.Chamado() {
                ID = Guid.NewGuid(),
                Nome = String.Empty,
                Codigo = String.Empty,
                Ativo = true
            };

            return _item;
        }

        /// <summary>
        /// Null is the only case rejected, and it throws BusinessException.
        /// </summary>
        public void Validate(entities.Chamado item) {
            if (item == null)
                throw new BusinessException("Nenhuma demanda foi informada para a sua preparação.");
        }

        public entities.Chamado Prepare(entities.Chamado item) {

            return item;
        }

        /// <summary>
        /// The order matters. Validate follows Prepare, so any replacement made there is what gets
        /// checked, and the Get afterwards returns the stored version rather than the caller's
        /// object.
        /// </summary>
        public entities.Chamado Save(entities.Chamado item) {

            item = Prepare(item);

            Validate(item);

            item = _data.Save(item);

            item = Get(item.ID);

            return item;
        }

        /// <summary>
        /// There is no existence check; the ID goes straight to the data layer.
        /// </summary>
        public void Delete(Guid id) {

            _data.Delete(id);
        }
        #endregion

        /// <summary>
        /// Pass-through for aggregate queries, where expressoes, agrupamentos and ordem are
        /// interpreted by the data layer.
        /// </summary>
        public List<Dictionary<string, object>> GroupAll(string chaves = null, entities.Chamado filtro = null, entities.Chamado filtroDe = null, entities.Chamado filtroAte = null, List<entities.Chamado> filtroEm = null, string[] expressoes = null, string[] agrupamentos = null, string[] ordem = null) {
            List<Dictionary<string, object>> _itens = _data.GroupAll(chaves, filtro, filtroDe, filtroAte, filtroEm, expressoes, agrupamentos, ordem);
            return _itens;
        }
    }
}
