/*
 * Read-only business access to SubstituicaoTributaria records: lookup by ID, listing, paging and
 * counting, with no save or delete. Each method creates a new data.SubstituicaoTributaria holding
 * this object's Credentials and returns its result unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;
using ralmelio.data;
using System;

namespace ralmelio.biz
{
    public class SubstituicaoTributaria : Base
    {
        public SubstituicaoTributaria()
        {

        }
        

        public entities.SubstituicaoTributaria Get(Guid id)
        {
            // A new data object per call, so the current Credentials value is used each time.
            data.SubstituicaoTributaria data = new data.SubstituicaoTributaria() { Credentials = this.Credentials };
            entities.SubstituicaoTributaria SubstituicaoTributaria = data.Get(id);
            return SubstituicaoTributaria;
        }

        /// <summary>
        /// Unfiltered list of every record the data layer returns.
        /// </summary>
        public List<entities.SubstituicaoTributaria> GetAll()
        {
            data.SubstituicaoTributaria data = new data.SubstituicaoTributaria() { Credentials = this.Credentials };
            List<entities.SubstituicaoTributaria> lista = data.GetAll();
            return lista;
        }

        /// <summary>
        /// Paged form: sortExpression, skip and take are passed through without checks.
        /// </summary>
        public List<entities.SubstituicaoTributaria> GetAll(string sortExpression, int skip, int take)
        {
            data.SubstituicaoTributaria data = new data.SubstituicaoTributaria() { Credentials = this.Credentials };
            List<entities.SubstituicaoTributaria> lista = data.GetAll(sortExpression, skip, take);
            return lista;
        }

        /// <summary>
        /// Unfiltered count, the counterpart of the parameterless GetAll.
        /// </summary>
        public int Count()
        {
            data.SubstituicaoTributaria data = new data.SubstituicaoTributaria() { Credentials = this.Credentials };
            int count = data.Count();
            return count;
        }

        /// <summary>
        /// Filtered by a key string and a filter entity, with matching done in the data layer.
        /// </summary>
        public List<entities.SubstituicaoTributaria> GetAll(string chave, entities.SubstituicaoTributaria filtro)
        {
            data.SubstituicaoTributaria data = new data.SubstituicaoTributaria() { Credentials = this.Credentials };
            List<entities.SubstituicaoTributaria> ListaSubstituicaoTributaria = data.GetAll(chave, filtro);
            return ListaSubstituicaoTributaria;
        }

        /// <summary>
        /// Same filters as the two-argument GetAll, plus paging passed straight through.
        /// </summary>
        public List<entities.SubstituicaoTributaria> GetAll(string chave, entities.SubstituicaoTributaria filtro, string sortExpression, int skip, int take)
        {
            data.SubstituicaoTributaria data = new data.SubstituicaoTributaria() { Credentials = this.Credentials };
            List<entities.SubstituicaoTributaria> ListaSubstituicaoTributaria = data.GetAll(chave, filtro, sortExpression, skip, take);
            return ListaSubstituicaoTributaria;
        }

        /// <summary>
        /// Counts with the same chave and filtro as the filtered GetAll, so totals and pages line
        /// up when both get equal arguments.
        /// </summary>
        public int Count(string chave, entities.SubstituicaoTributaria filtro)
        {
            data.SubstituicaoTributaria data = new data.SubstituicaoTributaria() { Credentials = this.Credentials };
            int count = data.Count(chave, filtro);
            return count;
        }
    }
}
