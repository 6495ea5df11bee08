/*
 * Business access to TipoEntradaSaida records: lookup, listing, paging, counting, saving and
 * deleting. Each method creates a new data.TipoEntradaSaida with this object's Credentials and
 * returns its result unchanged. Filtered queries take a key string and a nullable ativo flag, both
 * passed as given to the data layer.
 */
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;
using ralmelio.data;
using System;

namespace ralmelio.biz
{
    public class TipoEntradaSaida : Base
    {
        public TipoEntradaSaida()
        {

        }

        public entities.TipoEntradaSaida Get(Guid id)
        {
            // A new data object per call picks up the current Credentials.
            data.TipoEntradaSaida data = new data.TipoEntradaSaida() { Credentials = this.Credentials };
            entities.TipoEntradaSaida TipoEntradaSaida = data.Get(id);
            return TipoEntradaSaida;
        }

        /// <summary>
        /// Unfiltered list of all records returned by the data layer.
        /// </summary>
        public List<entities.TipoEntradaSaida> GetAll()
        {
            data.TipoEntradaSaida data = new data.TipoEntradaSaida() { Credentials = this.Credentials };
            List<entities.TipoEntradaSaida> lista = data.GetAll();
            return lista;
        }

        /// <summary>
        /// Paging arguments go through without validation.
        /// </summary>
        public List<entities.TipoEntradaSaida> GetAll(string sortExpression, int skip, int take)
        {
            data.TipoEntradaSaida data = new data.TipoEntradaSaida() { Credentials = this.Credentials };
            List<entities.TipoEntradaSaida> lista = data.GetAll(sortExpression, skip, take);
            return lista;
        }

        /// <summary>
        /// Unfiltered count matching the parameterless GetAll.
        /// </summary>
        public int Count()
        {
            data.TipoEntradaSaida data = new data.TipoEntradaSaida() { Credentials = this.Credentials };
            int count = data.Count();
            return count;
        }


        /// <summary>
        /// ativo is nullable and passed as is, including null. Its meaning for the filter is
        /// decided in the data layer.
        /// </summary>
        public List<entities.TipoEntradaSaida> GetAll(string chave, bool? ativo)
        {
            data.TipoEntradaSaida data = new data.TipoEntradaSaida() { Credentials = this.Credentials };
            List<entities.TipoEntradaSaida> listaTipoEntradaSaida = data.GetAll(chave, ativo);
            return listaTipoEntradaSaida;
        }

        /// <summary>
        /// Same chave and ativo filters as above, plus sort and paging.
        /// </summary>
        public List<entities.TipoEntradaSaida> GetAll(string chave, bool? ativo, string sortExpression, int skip, int take)
        {
            data.TipoEntradaSaida data = new data.TipoEntradaSaida() { Credentials = this.Credentials };
            List<entities.TipoEntradaSaida> listaTipoEntradaSaida = data.GetAll(chave, ativo, sortExpression, skip, take);
            return listaTipoEntradaSaida;
        }

        /// <summary>
        /// Pairs with the filtered GetAll overloads to get a total for paging.
        /// </summary>
        public int Count(string chave, bool? ativo)
        {
            data.TipoEntradaSaida data = new data.TipoEntradaSaida() { Credentials = this.Credentials };
            int count = data.Count(chave, ativo);
            return count;
        }

        public entities.TipoEntradaSaida Save(entities.TipoEntradaSaida item)
        {
            // The entity is persisted as given, with no preparation step, and the data layer's
            // returned entity replaces it.
            data.TipoEntradaSaida data = new data.TipoEntradaSaida() { Credentials = this.Credentials };
            item = data.Save(item);
            return item;
        }

        public void Delete(Guid id)
        {
            // Forwarded directly, with no existence check here.
            data.TipoEntradaSaida data = new data.TipoEntradaSaida() { Credentials = this.Credentials };
            data.Delete(id);
        }
    }
}
