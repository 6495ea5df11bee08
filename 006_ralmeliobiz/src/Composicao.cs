using System;
using System.Collections.Generic;

using ralmelio.data;
using ralmelio.entities;

namespace ralmelio.biz
{
    /// <summary>
    /// Business-layer facade for fabric compositions. It filters by keyword and active flag only,
    /// with no season, and saves without any validation.
    /// </summary>
    public class Composicao : Base
    {
        #region Get


        /// <summary>
        /// Busca um objeto pelo id.
        /// </summary>
        public ralmelio.entities.Composicao Get(Guid id)
        {
            var data = new ralmelio.data.Composicao() { Credentials = this.Credentials };
            var result = data.Get(id);

            return result;
        }

        #endregion

        #region GetAll

        /// <summary>
        /// Busca todos os objetos.
        /// </summary>
        public List<ralmelio.entities.Composicao> GetAll()
        {
            var data = new ralmelio.data.Composicao() { Credentials = this.Credentials };
            var result = data.GetAll();

            return result;
        }

        /// <summary>
        /// Busca todos os objetos paginados.
        /// </summary>
        public List<ralmelio.entities.Composicao> GetAll(string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.Composicao() { Credentials = this.Credentials };
            var result = data.GetAll(sortExpression, skip, take);

            return result;
        }

        /// <summary>
        /// Conta todos os objetos.
        /// </summary>
        public int Count()
        {
            var data = new ralmelio.data.Composicao() { Credentials = this.Credentials };
            var result = data.Count();

            return result;
        }

        /// <summary>
        /// Busca todos os objetos para uma entidade 'filtro' passada.
        /// </summary>
        public List<ralmelio.entities.Composicao> GetAll(string chave, bool? ativo)
        {
            // A null ativo is forwarded as is; the nullable flag lets the caller leave the active
            // filter unset.
            var data = new ralmelio.data.Composicao() { Credentials = this.Credentials };
            var result = data.GetAll(chave, ativo);

            return result;
        }

        /// <summary>
        /// Busca todos os objetos para uma entidade 'filtro' passada e de maneira paginada.
        /// </summary>
        public List<ralmelio.entities.Composicao> GetAll(string chave, bool? ativo, string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.Composicao() { Credentials = this.Credentials };
            var result = data.GetAll(chave, ativo, sortExpression, skip, take);

            return result;
        }

        /// <summary>
        /// Conta todos os objetos para uma entidade 'filtro' passada.
        /// </summary>
        public int Count(string chave, bool? ativo)
        {
            // Count with the same keyword and flag as GetAll, so the total matches the filtered
            // list when paging.
            var data = new ralmelio.data.Composicao() { Credentials = this.Credentials };
            var result = data.Count(chave, ativo);

            return result;
        }

        #endregion

        #region Save

        /// <summary>
        /// Nothing is checked before the data-layer save; the returned entity replaces the
        /// argument, so callers should use the return value.
        /// </summary>
        public ralmelio.entities.Composicao Save(ralmelio.entities.Composicao item)
        {
            var data = new ralmelio.data.Composicao() { Credentials = this.Credentials };
            item = data.Save(item);

            return item;
        }

        #endregion

        #region Delete

        public void Delete(Guid id)
        {
            var data = new ralmelio.data.Composicao() { Credentials = this.Credentials };
            data.Delete(id);
        }

        #endregion
    }
}
