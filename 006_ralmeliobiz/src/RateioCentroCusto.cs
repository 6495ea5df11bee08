/*
 * Passes entities.RateioCentroCusto reads, queries, counts, saves and deletes to
 * data.RateioCentroCusto. Each method builds a fresh data object with this.Credentials, so the
 * value current at call time is used. Get is the one method with extra work: when the record is
 * found, it loads its Itens with a second call on the same data object. The list and paged queries
 * leave Itens as the data layer returns them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.biz
{
    public class RateioCentroCusto : Base
    {
        public entities.RateioCentroCusto Get(Guid id)
        {
            data.RateioCentroCusto data = new data.RateioCentroCusto() { Credentials = this.Credentials };
            entities.RateioCentroCusto result = data.Get(id);
            // Itens is loaded only for a found record and is keyed by result.ID; a missing id
            // returns null after one data call.
            if (result != null)
                result.Itens = data.GetAllItemRateioCentroCusto(result.ID);
            return result;
        }

        public List<entities.RateioCentroCusto> GetAll()
        {
            data.RateioCentroCusto data = new data.RateioCentroCusto() { Credentials = this.Credentials };
            List<entities.RateioCentroCusto> result = data.GetAll();

            return result;
        }

        /// <summary>
        /// Paging values go through unchanged, and the sort syntax is whatever
        /// data.RateioCentroCusto accepts.
        /// </summary>
        public List<entities.RateioCentroCusto> GetAll(string sortExpression, int skip, int take)
        {
            data.RateioCentroCusto data = new data.RateioCentroCusto() { Credentials = this.Credentials };
            List<entities.RateioCentroCusto> result = data.GetAll(sortExpression, skip, take);
            
            return result;
        }
        
        public int Count()
        {
            data.RateioCentroCusto data = new data.RateioCentroCusto() { Credentials = this.Credentials };
            int result = data.Count();

            return result;
        }

        /// <summary>
        /// chave and filtro are forwarded together, and Count(chave, filtro) takes the same pair.
        /// </summary>
        public List<entities.RateioCentroCusto> GetAll(string chave, entities.RateioCentroCusto filtro)
        {
            data.RateioCentroCusto data = new data.RateioCentroCusto() {Credentials = this.Credentials};
            List<entities.RateioCentroCusto> result = data.GetAll(chave, filtro);

            return result;
        }

        public List<entities.RateioCentroCusto> GetAll(string chave, entities.RateioCentroCusto filtro, string sortExpression, int skip, int take)
        {
            data.RateioCentroCusto data = new data.RateioCentroCusto() { Credentials = this.Credentials };
            List<entities.RateioCentroCusto> result = data.GetAll(chave, filtro, sortExpression, skip, take);
            
            return result;
        }

        public int Count(string chave, entities.RateioCentroCusto filtro)
        {
            data.RateioCentroCusto data = new data.RateioCentroCusto() { Credentials = this.Credentials };
            int result = data.Count(chave, filtro);

            return result;
        }

        /// <summary>
        /// The data layer's returned item replaces the argument, so callers should keep the return
        /// value.
        /// </summary>
        public entities.RateioCentroCusto Save(entities.RateioCentroCusto item)
        {
            data.RateioCentroCusto data = new data.RateioCentroCusto { Credentials = this.Credentials };
            item = data.Save(item);

            return item;
        }

        /// <summary>
        /// Uses a fresh data object with the current Credentials and returns nothing.
        /// </summary>
        public void Delete(Guid id)
        {
            data.RateioCentroCusto data = new data.RateioCentroCusto { Credentials = this.Credentials };
            data.Delete(id);
        }
    }
}
