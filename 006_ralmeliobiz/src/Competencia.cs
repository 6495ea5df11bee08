/*
 * Gives access to Competencia records by forwarding each lookup and listing call unchanged to a
 * data.Competencia instance, which the parameterless constructor creates when none is supplied.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using ralmelio.data;
using ralmelio.entities;

namespace ralmelio.biz
{
    public class Competencia : Base
    {
        private data.Competencia _data;

        public Competencia(data.Competencia data)
        {
            _data = data;
        }

        public Competencia() : this(new data.Competencia()) { }
        
        public entities.Competencia Get(Guid id)
        {
            var result = _data.Get(id);

            return result;
        }

        /// <summary>
        /// The date is passed as given, and the data layer decides which record matches it.
        /// </summary>
        public entities.Competencia GetMes(DateTime data)
        {
            var result = _data.GetMes(data);

            return result;
        }

        public List<entities.Competencia> GetAll(entities.Competencia filtro, entities.Competencia filtroDe,
            entities.Competencia filtroAte)
        {
            var result = _data.GetAll(filtro, filtroDe, filtroAte);

            return result;
        }

        /// <summary>
        /// Paged listing: skip, take and the sort expression go straight to the data layer.
        /// </summary>
        public List<entities.Competencia> GetAll(string chave, bool? ativo, string sortExpression, int skip, int take)
        {
            var result = _data.GetAll(chave, ativo, sortExpression, skip, take);

            return result;
        }
    }
}
