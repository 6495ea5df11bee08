using System;
using System.Collections.Generic;

using ralmelio.data;
using ralmelio.entities;

namespace ralmelio.biz
{
    /// <summary>
    /// Business-layer facade for barcodes. Every method builds a fresh data-layer object carrying
    /// this instance's Credentials, so the caller's credentials reach each query and no data object
    /// is shared between calls.
    /// </summary>
    public class CodigoBarra : Base
    {
        #region Get

        /// <summary>
        /// Busca um objeto pelo id.
        /// </summary>
        public ralmelio.entities.CodigoBarra Get(Guid id)
        {
            var data = new ralmelio.data.CodigoBarra() { Credentials = this.Credentials };
            var result = data.Get(id);

            return result;
        }

        /// <summary>
        /// Busca um objeto pelo código de barras.
        /// </summary>
        public ralmelio.entities.CodigoBarra Get(string codigoBarra)
        {
            var data = new ralmelio.data.CodigoBarra() { Credentials = this.Credentials };
            var result = data.Get(codigoBarra);

            return result;
        }

        #endregion

        #region GetAll

        /// <summary>
        /// Busca todos os objetos.
        /// </summary>
        public List<ralmelio.entities.CodigoBarra> GetAll()
        {
            var data = new ralmelio.data.CodigoBarra() { Credentials = this.Credentials };
            var result = data.GetAll();

            return result;
        }

        /// <summary>
        /// Busca todos os objetos paginados.
        /// </summary>
        public List<ralmelio.entities.CodigoBarra> GetAll(string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.CodigoBarra() { Credentials = this.Credentials };
            var result = data.GetAll(sortExpression, skip, take);

            return result;
        }

        /// <summary>
        /// Busca todos os objetos para uma entidade 'filtro' passada.
        /// </summary>
        public List<ralmelio.entities.CodigoBarra> GetAll(entities.CodigoBarra filtro)
        {
            var data = new ralmelio.data.CodigoBarra() { Credentials = this.Credentials };
            var result = data.GetAll(filtro);

            return result;
        }

        /// <summary>
        /// Conta todos os objetos para uma entidade 'filtro' passada.
        /// </summary>
        public int Count(entities.CodigoBarra filtro)
        {
            var data = new ralmelio.data.CodigoBarra() { Credentials = this.Credentials };
            var result = data.Count(filtro);

            return result;
        }

        /// <summary>
        /// Busca todos os objetos para uma entidade 'filtro' passada e de maneira paginada.
        /// </summary>
        public List<ralmelio.entities.CodigoBarra> GetAll(entities.CodigoBarra filtro, string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.CodigoBarra() { Credentials = this.Credentials };
            var result = data.GetAll(filtro, sortExpression, skip, take);

            return result;
        }

        #endregion

        #region Save

        /// <summary>
        /// Saves without any business validation, unlike Colecao.Save; the returned entity replaces
        /// the argument, so callers should use the return value.
        /// </summary>
        public ralmelio.entities.CodigoBarra Save(ralmelio.entities.CodigoBarra item)
        {
            var data = new ralmelio.data.CodigoBarra() { Credentials = this.Credentials };
            item = data.Save(item);

            return item;
        }

        #endregion

        #region Delete

        public void Delete(Guid id)
        {
            var data = new ralmelio.data.CodigoBarra() { Credentials = this.Credentials };
            data.Delete(id);
        }

        #endregion
    }
}
