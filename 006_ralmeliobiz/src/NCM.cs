/*
 * Business access to NCM records: get by ID, list with or without sorting and paging, count, save
 * and delete. Each method builds a new data-layer NCM and copies this instance's current
 * Credentials onto it, so no connection state is kept between calls. The short list and count
 * overloads pass null for filtroDe, filtroAte and filtroEm and delegate to the full versions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.data;
using ralmelio.entities;

namespace ralmelio.biz
{
    public class NCM : Base
    {
        public ralmelio.entities.NCM Get(System.Guid id)
        {
            var data = new ralmelio.data.NCM
            {
                Credentials = this.Credentials
            };

            return data.Get(id);
        }

        /// <summary>
        /// Only chaves and filtro narrow the result; the range and set filters go as null.
        /// </summary>
        public List<ralmelio.entities.NCM> GetAll(string chaves, ralmelio.entities.NCM filtro)
        {
            return GetAll(chaves, filtro, null, null, null);
        }
        public List<ralmelio.entities.NCM> GetAll(string chaves, ralmelio.entities.NCM filtro, string sortExpression, int skip, int take)
        {
            return GetAll(chaves, filtro, null, null, null, sortExpression, skip, take);
        }
        public int Count(string chaves, ralmelio.entities.NCM filtro)
        {
            return Count(chaves, filtro, null, null, null);
        }

        /// <summary>
        /// No validation is done here. The returned item is what the data layer gives back, which
        /// can differ from the one passed in.
        /// </summary>
        public ralmelio.entities.NCM Save(ralmelio.entities.NCM item)
        {
            var data = new ralmelio.data.NCM
            {
                Credentials = this.Credentials
            };

            item = data.Save(item);

            return item;
        }

        public List<entities.NCM> GetAll(string chaves, ralmelio.entities.NCM filtro, ralmelio.entities.NCM filtroDe, ralmelio.entities.NCM filtroAte, List<ralmelio.entities.NCM> filtroEm)
        {
            var data = new ralmelio.data.NCM
            {
                Credentials = this.Credentials
            };

            return data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
        }

        /// <summary>
        /// The sort expression, skip and take are passed on unchanged, with no default ordering.
        /// </summary>
        public List<ralmelio.entities.NCM> GetAll(string chaves, ralmelio.entities.NCM filtro, ralmelio.entities.NCM filtroDe, ralmelio.entities.NCM filtroAte, List<ralmelio.entities.NCM> filtroEm, string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.NCM
            {
                Credentials = this.Credentials
            };

            return data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);
        }

        /// <summary>
        /// Takes the same filters as the unpaged list, so its count matches that list.
        /// </summary>
        public int Count(string chaves, ralmelio.entities.NCM filtro, ralmelio.entities.NCM filtroDe, ralmelio.entities.NCM filtroAte, List<ralmelio.entities.NCM> filtroEm)
        {
            var data = new ralmelio.data.NCM
            {
                Credentials = this.Credentials
            };

            return data.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);
        }

        /// <summary>
        /// Deletes by ID under the credentials current at the time of the call.
        /// </summary>
        public void Delete(System.Guid id)
        {
            var data = new ralmelio.data.NCM
            {
                Credentials = this.Credentials
            };

            data.Delete(id);
        }
    }
}
