/*
 * Business-layer access to linhas. Each call makes a fresh data-layer Linha with this object's
 * Credentials, forwards its arguments and returns the result unchanged. Prepare holds the one name
 * rule, and Save passes the item to the data layer and returns what comes back.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace ralmelio.biz
{
    public class Linha : Base
    {
        public ralmelio.entities.Linha Get(Guid id)
        {
            var data = new ralmelio.data.Linha() { Credentials = this.Credentials };
            var result = data.Get(id);
            return result;
        }

        /// <summary>
        /// Unfiltered list with no sort or paging arguments.
        /// </summary>
        public List<ralmelio.entities.Linha> GetAll()
        {
            var data = new ralmelio.data.Linha() { Credentials = this.Credentials };
            var result = data.GetAll();
            return result;
        }

        public List<ralmelio.entities.Linha> GetAll(string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.Linha() { Credentials = this.Credentials };
            var result = data.GetAll(sortExpression, skip, take);
            return result;
        }

        public int Count()
        {
            var data = new ralmelio.data.Linha() { Credentials = this.Credentials };
            var result = data.Count();
            return result;
        }

        /// <summary>
        /// chave and ativo go to the data layer as separate arguments, unlike Look, which wraps
        /// ativo in a filter entity.
        /// </summary>
        public List<ralmelio.entities.Linha> GetAll(string chave, bool? ativo)
        {
            var data = new ralmelio.data.Linha() { Credentials = this.Credentials };
            var result = data.GetAll(chave, ativo);
            return result;
        }

        public List<ralmelio.entities.Linha> GetAll(string chave, bool? ativo, string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.Linha() { Credentials = this.Credentials };
            var result = data.GetAll(chave, ativo, sortExpression, skip, take);
            return result;
        }

        /// <summary>
        /// Same chave and ativo as GetAll, without the sort and paging arguments.
        /// </summary>
        public int Count(string chave, bool? ativo)
        {
            var data = new ralmelio.data.Linha() { Credentials = this.Credentials };
            var result = data.Count(chave, ativo);
            return result;
        }

        /// <summary>
        /// Throws BusinessException for a null, empty or whitespace-only Nome and otherwise returns
        /// the same item unchanged.
        /// </summary>
        public ralmelio.entities.Linha Prepare(ralmelio.entities.Linha item)
        {
            if (string.IsNullOrWhiteSpace(item.Nome))
                throw new BusinessException("O nome da linha deve ser preenchido.");

            return item;
        }

        public ralmelio.entities.Linha Save(ralmelio.entities.Linha item)
        {
            var data = new ralmelio.data.Linha() { Credentials = this.Credentials };
            // The item returned by the data layer replaces the argument and is what the caller
            // gets back.
            item = data.Save(item);
            return item;
        }

        public void Delete(Guid id)
        {
            var data = new ralmelio.data.Linha() { Credentials = this.Credentials };
            // The id goes directly to the data layer with no check here.
            data.Delete(id);
        }
    }
}
