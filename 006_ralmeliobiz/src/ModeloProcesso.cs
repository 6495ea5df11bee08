/*
 * Read-only business access to process models: it has lookups and counts but no save or delete.
 * Each method creates a new ralmelio.data.ModeloProcesso, copies this object's Credentials into
 * it, and returns the data layer's result unchanged. A change to Credentials therefore takes
 * effect from the next call.
 */
using System;
using System.Collections.Generic;
namespace ralmelio.biz
{
    public class ModeloProcesso : Base
    {
        public ralmelio.entities.ModeloProcesso Get(Guid id)
        {
            // A fresh data object per call means credentials are read at call time, and no data
            // object outlives the call.
            var data = new ralmelio.data.ModeloProcesso { Credentials = this.Credentials };
            var returnValue = data.Get(id);
            return returnValue;
        }

        public List<ralmelio.entities.ModeloProcesso> GetAll(string chave, ralmelio.entities.ModeloProcesso filtro, ralmelio.entities.ModeloProcesso filtroDe, ralmelio.entities.ModeloProcesso filtroAte, List<ralmelio.entities.ModeloProcesso> filtroEm)
        {
            var data = new ralmelio.data.ModeloProcesso { Credentials = this.Credentials };
            var returnValue = data.GetAll(chave, filtro, filtroDe, filtroAte, filtroEm);
            return returnValue;
        }

        /// <summary>
        /// Takes the same filters as the other overload, plus a sort expression and skip/take
        /// paging, all passed to the data layer.
        /// </summary>
        public List<ralmelio.entities.ModeloProcesso> GetAll(string chave, ralmelio.entities.ModeloProcesso filtro, ralmelio.entities.ModeloProcesso filtroDe, ralmelio.entities.ModeloProcesso filtroAte, List<ralmelio.entities.ModeloProcesso> filtroEm, string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.ModeloProcesso { Credentials = this.Credentials };
            var returnValue = data.GetAll(chave, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);
            return returnValue;
        }

        public int Count(string chave, ralmelio.entities.ModeloProcesso filtro, ralmelio.entities.ModeloProcesso filtroDe, ralmelio.entities.ModeloProcesso filtroAte, List<ralmelio.entities.ModeloProcesso> filtroEm)
        {
            var data = new ralmelio.data.ModeloProcesso { Credentials = this.Credentials };
            int returnValue = data.Count(chave, filtro, filtroDe, filtroAte, filtroEm);
            return returnValue;
        }

    }
}
