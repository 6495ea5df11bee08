/*
 * Business-layer access to grupos. Every method builds a fresh data-layer Grupo that carries this
 * object's Credentials, forwards its arguments and returns the data layer's result unchanged. The
 * only local rule is the name check in Prepare, which Save runs before storing.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace ralmelio.biz
{
    public class Grupo : Base
    {
        public ralmelio.entities.Grupo Get(Guid id)
        {
            var data = new ralmelio.data.Grupo() { Credentials = this.Credentials };
            var result = data.Get(id);
            return result;
        }

        /// <summary>
        /// Unfiltered list, handed back exactly as the data layer returns it.
        /// </summary>
        public List<ralmelio.entities.Grupo> GetAll()
        {
            var data = new ralmelio.data.Grupo() { Credentials = this.Credentials };
            var result = data.GetAll();
            return result;
        }

        public List<ralmelio.entities.Grupo> GetAll(string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.Grupo() { Credentials = this.Credentials };
            var result = data.GetAll(sortExpression, skip, take);
            return result;
        }

        public int Count()
        {
            var data = new ralmelio.data.Grupo() { Credentials = this.Credentials };
            var result = data.Count();
            return result;
        }

        /// <summary>
        /// chave and ativo are forwarded as given, so a null ativo reaches the data layer as null.
        /// </summary>
        public List<ralmelio.entities.Grupo> GetAll(string chave, bool? ativo)
        {
            var data = new ralmelio.data.Grupo() { Credentials = this.Credentials };
            var result = data.GetAll(chave, ativo);
            return result;
        }

        public List<ralmelio.entities.Grupo> GetAll(string chave, bool? ativo, string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.Grupo() { Credentials = this.Credentials };
            var result = data.GetAll(chave, ativo, sortExpression, skip, take);
            return result;
        }

        /// <summary>
        /// Takes the same chave and ativo as GetAll, without the sort and paging arguments.
        /// </summary>
        public int Count(string chave, bool? ativo)
        {
            var data = new ralmelio.data.Grupo() { Credentials = this.Credentials };
            var result = data.Count(chave, ativo);
            return result;
        }

        /// <summary>
        /// Rejects a null, empty or whitespace-only Nome with BusinessException; otherwise returns
        /// the same item untouched.
        /// </summary>
        public ralmelio.entities.Grupo Prepare(ralmelio.entities.Grupo item)
        {
            if (string.IsNullOrWhiteSpace(item.Nome))
                throw new BusinessException("O nome do grupo deve ser preenchido.");

            return item;
        }

        /// <summary>
        /// Checks the item with Prepare, hands it to the data layer and returns what the data layer returns.
        /// </summary>
        public ralmelio.entities.Grupo Save(ralmelio.entities.Grupo item)
        {
            // Validation comes before the data object is even created, so an invalid grupo throws
            // before any data-layer work.
            item = Prepare(item);
            var data = new ralmelio.data.Grupo() { Credentials = this.Credentials };
            item = data.Save(item);
            return item;
        }

        public void Delete(Guid id)
        {
            // The id goes straight to the data layer; no check runs here first.
            var data = new ralmelio.data.Grupo() { Credentials = this.Credentials };
            data.Delete(id);
        }
    }
}
