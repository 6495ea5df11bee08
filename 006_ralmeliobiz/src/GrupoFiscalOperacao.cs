/*
 * Read-only business access to fiscal operation groups: fetch by ID, list with or without sorting
 * and paging, and count. No data object is kept as a field. Each method creates a new data-layer
 * GrupoFiscalOperacao carrying this instance's current Credentials, so a credential change made
 * after construction applies to the next call. The short list and count overloads pass null range
 * and set filters to the full versions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.data;
using ralmelio.entities;

namespace ralmelio.biz
{
    public class GrupoFiscalOperacao : Base
    {
        /// <summary>
        /// Returns whatever the data layer returns for the ID, built under the credentials held at
        /// the moment of the call.
        /// </summary>
        public ralmelio.entities.GrupoFiscalOperacao Get(System.Guid id)
        {
            var data = new ralmelio.data.GrupoFiscalOperacao
            {
                Credentials = this.Credentials
            };

            return data.Get(id);
        }

        /// <summary>
        /// filtroDe, filtroAte and filtroEm are passed as null, so only chaves and filtro apply.
        /// </summary>
        public List<ralmelio.entities.GrupoFiscalOperacao> GetAll(string chaves, ralmelio.entities.GrupoFiscalOperacao filtro)
        {
            return GetAll(chaves, filtro, null, null, null);
        }
        public List<ralmelio.entities.GrupoFiscalOperacao> GetAll(string chaves, ralmelio.entities.GrupoFiscalOperacao filtro, string sortExpression, int skip, int take)
        {
            return GetAll(chaves, filtro, null, null, null, sortExpression, skip, take);
        }
        public int Count(string chaves, ralmelio.entities.GrupoFiscalOperacao filtro)
        {
            return Count(chaves, filtro, null, null, null);
        }

        public List<entities.GrupoFiscalOperacao> GetAll(string chaves, ralmelio.entities.GrupoFiscalOperacao filtro, ralmelio.entities.GrupoFiscalOperacao filtroDe, ralmelio.entities.GrupoFiscalOperacao filtroAte, List<ralmelio.entities.GrupoFiscalOperacao> filtroEm)
        {
            var data = new ralmelio.data.GrupoFiscalOperacao
            {
                Credentials = this.Credentials
            };

            return data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
        }

        /// <summary>
        /// sortExpression, skip and take go to the data layer unchanged, with no default ordering
        /// added here.
        /// </summary>
        public List<ralmelio.entities.GrupoFiscalOperacao> GetAll(string chaves, ralmelio.entities.GrupoFiscalOperacao filtro, ralmelio.entities.GrupoFiscalOperacao filtroDe, ralmelio.entities.GrupoFiscalOperacao filtroAte, List<ralmelio.entities.GrupoFiscalOperacao> filtroEm, string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.GrupoFiscalOperacao
            {
                Credentials = this.Credentials
            };

            return data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);
        }

        /// <summary>
        /// Counts with the same filter set as the unpaged list, so a page count can be built from
        /// the two calls.
        /// </summary>
        public int Count(string chave, ralmelio.entities.GrupoFiscalOperacao filtro, ralmelio.entities.GrupoFiscalOperacao filtroDe, ralmelio.entities.GrupoFiscalOperacao filtroAte, List<ralmelio.entities.GrupoFiscalOperacao> filtroEm)
        {
            var data = new ralmelio.data.GrupoFiscalOperacao
            {
                Credentials = this.Credentials
            };

            return data.Count(chave, filtro, filtroDe, filtroAte, filtroEm);
        }
    }
}
