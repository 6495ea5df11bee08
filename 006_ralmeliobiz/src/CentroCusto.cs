/*
 * Passes single-record reads, list and paged queries, counts, saves and deletes for
 * entities.CentroCusto straight to data.CentroCusto, adding no rules of its own. Every method
 * builds a fresh data object and copies this.Credentials into it just before the call. Whatever
 * Credentials holds at call time is what the data layer sees, and nothing is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.biz
{
    public class CentroCusto : Base
    {
        public entities.CentroCusto Get(Guid id)
        {
            data.CentroCusto data = new data.CentroCusto() { Credentials = this.Credentials };
            entities.CentroCusto result = data.Get(id);

            return result;
        }
        
        public List<entities.CentroCusto> GetAll()
        {
            data.CentroCusto data = new data.CentroCusto() { Credentials = this.Credentials };
            List<entities.CentroCusto> result = data.GetAll();

            return result;
        }

        /// <summary>
        /// sortExpression, skip and take are passed through unchanged, so the paging rules and the
        /// sort syntax are whatever data.CentroCusto.GetAll applies.
        /// </summary>
        public List<entities.CentroCusto> GetAll(string sortExpression, int skip, int take)
        {
            data.CentroCusto data = new data.CentroCusto() { Credentials = this.Credentials };
            List<entities.CentroCusto> result = data.GetAll(sortExpression, skip, take);

            return result;
        }
        
        public int Count()
        {
            data.CentroCusto data = new data.CentroCusto() { Credentials = this.Credentials };
            int result = data.Count();
            
            return result;
        }

        /// <summary>
        /// The chave string and the filtro entity are forwarded together; how they narrow the list
        /// is decided inside the data layer.
        /// </summary>
        public List<entities.CentroCusto> GetAll(string chave, entities.CentroCusto filtro)
        {
            data.CentroCusto data = new data.CentroCusto() { Credentials = this.Credentials };
            List<entities.CentroCusto> result = data.GetAll(chave, filtro);

            return result;
        }

        public List<entities.CentroCusto> GetAll(string chave, entities.CentroCusto filtro, string sortExpression, int skip, int take)
        {
            data.CentroCusto data = new data.CentroCusto() { Credentials = this.Credentials };
            List<entities.CentroCusto> result = data.GetAll(chave, filtro, sortExpression, skip, take);

            return result;
        }

        /// <summary>
        /// Takes the same chave and filtro pair as the filtered GetAll overloads.
        /// </summary>
        public int Count(string chave, entities.CentroCusto filtro)
        {
            data.CentroCusto data = new data.CentroCusto() { Credentials = this.Credentials };
            int result = data.Count(chave, filtro);

            return result;
        }

        /// <summary>
        /// The item returned by data.Save replaces the argument, so callers should use the return
        /// value rather than assume their own instance was changed.
        /// </summary>
        public entities.CentroCusto Save(entities.CentroCusto item)
        {
            data.CentroCusto data = new data.CentroCusto { Credentials = this.Credentials };
            item = data.Save(item);

            return item;
        }

        /// <summary>
        /// Returns nothing; a failure can only show up as whatever the data call throws.
        /// </summary>
        public void Delete(Guid id)
        {
            data.CentroCusto data = new data.CentroCusto { Credentials = this.Credentials };
            data.Delete(id);
        }
    }
}
