/*
 * Business layer for Colecao entities that adds validation on top of the data layer. Each method
 * builds a new ralmelio.data.Colecao carrying this object's Credentials and forwards its arguments
 * to the matching data call. The overloads without temporada pass null in its place, so they act
 * like the three-argument forms called with a null season. Save runs Prepare first, so an item
 * whose Nome fails the check never reaches the data layer.
 */
using System;
using System.Collections.Generic;

using ralmelio.data;
using ralmelio.entities;

namespace ralmelio.biz
{
    /// <summary>
    /// Credentials is not declared here, so it comes from Base and must be set before any method is
    /// called.
    /// </summary>
    public class Colecao : Base
    {
        #region Get


        /// <summary>
        /// Busca um objeto pelo id.
        /// </summary>
        public ralmelio.entities.Colecao Get(Guid id)
        {
            // A fresh data object is made on every call, so no data-layer state is kept between
            // calls.
            var data = new ralmelio.data.Colecao() { Credentials = this.Credentials };
            var result = data.Get(id);

            return result;
        }

        #endregion

        #region GetAll

        /// <summary>
        /// Busca todos os objetos.
        /// </summary>
        public List<ralmelio.entities.Colecao> GetAll()
        {
            var data = new ralmelio.data.Colecao() { Credentials = this.Credentials };
            var result = data.GetAll();

            return result;
        }

        /// <summary>
        /// Busca todos os objetos paginados.
        /// </summary>
        public List<ralmelio.entities.Colecao> GetAll(string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.Colecao() { Credentials = this.Credentials };
            var result = data.GetAll(sortExpression, skip, take);

            return result;
        }

        /// <summary>
        /// Conta todos os objetos.
        /// </summary>
        public int Count()
        {
            var data = new ralmelio.data.Colecao() { Credentials = this.Credentials };
            var result = data.Count();

            return result;
        }

        /// <summary>
        /// Busca todos os objetos para uma entidade 'filtro' passada.
        /// </summary>
        public List<ralmelio.entities.Colecao> GetAll(string chave, bool? ativo)
        {
            var data = new ralmelio.data.Colecao() { Credentials = this.Credentials };
            // Passing null as the season makes this the same as GetAll(chave, ativo, null).
            var result = data.GetAll(chave, ativo, null);

            return result;
        }

        /// <summary>
        /// Busca todos os objetos para uma entidade 'filtro' passada e de maneira paginada.
        /// </summary>
        public List<ralmelio.entities.Colecao> GetAll(string chave, bool? ativo, string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.Colecao() { Credentials = this.Credentials };
            // Paged form of the call above, again with a null season; sortExpression, skip and
            // take go through unchanged.
            var result = data.GetAll(chave, ativo, null, sortExpression, skip, take);

            return result;
        }

        /// <summary>
        /// Conta todos os objetos para uma entidade 'filtro' passada.
        /// </summary>
        public int Count(string chave, bool? ativo)
        {
            var data = new ralmelio.data.Colecao() { Credentials = this.Credentials };
            // Same arguments as GetAll(chave, ativo), so a count can be paired with that list or
            // its paged form.
            var result = data.Count(chave, ativo, null);

            return result;
        }

        public List<ralmelio.entities.Colecao> GetAll(string chave, bool? ativo, Temporada? temporada)
        {
            var data = new ralmelio.data.Colecao() { Credentials = this.Credentials };
            var result = data.GetAll(chave, ativo, temporada);

            return result;
        }

        /// <summary>
        /// Nothing here checks skip or take; the data layer receives them exactly as given.
        /// </summary>
        public List<ralmelio.entities.Colecao> GetAll(string chave, bool? ativo, Temporada? temporada, string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.Colecao() { Credentials = this.Credentials };
            var result = data.GetAll(chave, ativo, temporada, sortExpression, skip, take);

            return result;
        }

        public int Count(string chave, bool? ativo, Temporada? temporada)
        {
            var data = new ralmelio.data.Colecao() { Credentials = this.Credentials };
            var result = data.Count(chave, ativo, temporada);

            return result;
        }

        #endregion

        #region Save

        public ralmelio.entities.Colecao Save(ralmelio.entities.Colecao item)
        {
            var data = new ralmelio.data.Colecao() { Credentials = this.Credentials };
            // Prepare must run before data.Save, because if it throws, Save is never reached and
            // nothing is stored.
            item = this.Prepare(item);
            item = data.Save(item);

            return item;
        }

        /// <summary>
        /// Public, so callers can validate an item without saving it. It returns the same item
        /// unchanged, and a null item throws when Nome is read.
        /// </summary>
        public ralmelio.entities.Colecao Prepare(ralmelio.entities.Colecao item)
        {
            // IsNullOrWhiteSpace rejects null, an empty string and blanks only, so a Nome of "   "
            // throws here.
            if (string.IsNullOrWhiteSpace(item.Nome)) throw new BusinessException("O nome da coleção deve ser preenchido.");
            return item;
        }

        #endregion

        #region Delete

        /// <summary>
        /// The id is forwarded with no check that it exists.
        /// </summary>
        public void Delete(Guid id)
        {
            var data = new ralmelio.data.Colecao() { Credentials = this.Credentials };
            data.Delete(id);
        }

        #endregion
    }
}
