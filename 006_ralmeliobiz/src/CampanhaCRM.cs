/*
 * Exposes campaign records (entities.CampanhaCRM) by forwarding each request to a data.CampanhaCRM
 * object. Every method creates a new data object, gives it the Credentials inherited from Base and
 * returns the data layer's result unchanged. The class adds no validation and keeps no state of
 * its own. The filtered GetAll and Count overloads take the same ten filter arguments, so one call
 * can fetch a page and another can count the total over the same criteria.
 */
using System;
using System.Collections.Generic;

using ralmelio.entities;
using ralmelio.data;

namespace ralmelio.biz
{
    public class CampanhaCRM : Base
    {
        /// <summary>
        /// Returns whatever the data layer yields for this id; no null check or post-processing
        /// happens here.
        /// </summary>
        public entities.CampanhaCRM Get(Guid id)
        {
            data.CampanhaCRM dao = new data.CampanhaCRM() { Credentials = this.Credentials };
            return dao.Get(id);
        }

        public List<entities.CampanhaCRM> GetAll()
        {
            data.CampanhaCRM dao = new data.CampanhaCRM() { Credentials = this.Credentials };
            return dao.GetAll();
        }

        /// <summary>
        /// Paged listing where sortExpression, skip and take pass straight through: skip 20 with
        /// take 10 asks for the third page of ten. No bounds are checked here.
        /// </summary>
        public List<entities.CampanhaCRM> GetAll(string sortExpression, int skip, int take)
        {
            data.CampanhaCRM dao = new data.CampanhaCRM() { Credentials = this.Credentials };
            return dao.GetAll(sortExpression, skip, take);
        }

        public int Count()
        {
            data.CampanhaCRM dao = new data.CampanhaCRM() { Credentials = this.Credentials };
            return dao.Count();
        }

        public List<entities.CampanhaCRM> GetAll(string chaves, entities.CampanhaCRM filtro, FaixaDatas faixaInicio, FaixaDatas faixaTermino, FaixaPercentuais faixaValorNivel1, FaixaPercentuais faixaValorNivel2, FaixaPercentuais faixaValorNivel3, FaixaPercentuais faixaValorNivel4, FaixaPercentuais faixaValorNivel5, FaixaDatas faixaNotificacao)
        {
            data.CampanhaCRM dao = new data.CampanhaCRM() { Credentials = this.Credentials };
            return dao.GetAll(chaves, filtro, faixaInicio, faixaTermino, faixaValorNivel1, faixaValorNivel2, faixaValorNivel3, faixaValorNivel4, faixaValorNivel5, faixaNotificacao);
        }

        /// <summary>
        /// Takes the same filters as the unpaged overload, plus sort and paging. Call Count with
        /// identical filter arguments to get the total for the pager.
        /// </summary>
        public List<entities.CampanhaCRM> GetAll(string chaves, entities.CampanhaCRM filtro, FaixaDatas faixaInicio, FaixaDatas faixaTermino, FaixaPercentuais faixaValorNivel1, FaixaPercentuais faixaValorNivel2, FaixaPercentuais faixaValorNivel3, FaixaPercentuais faixaValorNivel4, FaixaPercentuais faixaValorNivel5, FaixaDatas faixaNotificacao, string sortExpression, int skip, int take)
        {
            data.CampanhaCRM dao = new data.CampanhaCRM() { Credentials = this.Credentials };
            return dao.GetAll(chaves, filtro, faixaInicio, faixaTermino, faixaValorNivel1, faixaValorNivel2, faixaValorNivel3, faixaValorNivel4, faixaValorNivel5, faixaNotificacao, sortExpression, skip, take);
        }

        public int Count(string chaves, entities.CampanhaCRM filtro, FaixaDatas faixaInicio, FaixaDatas faixaTermino, FaixaPercentuais faixaValorNivel1, FaixaPercentuais faixaValorNivel2, FaixaPercentuais faixaValorNivel3, FaixaPercentuais faixaValorNivel4, FaixaPercentuais faixaValorNivel5, FaixaDatas faixaNotificacao)
        {
            data.CampanhaCRM dao = new data.CampanhaCRM() { Credentials = this.Credentials };
            return dao.Count(chaves, filtro, faixaInicio, faixaTermino, faixaValorNivel1, faixaValorNivel2, faixaValorNivel3, faixaValorNivel4, faixaValorNivel5, faixaNotificacao);
        }

        /// <summary>
        /// Saves with no preparation step and returns the entity the data layer hands back, so
        /// callers should use the return value rather than their argument.
        /// </summary>
        public entities.CampanhaCRM Save(entities.CampanhaCRM item)
        {
            data.CampanhaCRM dao = new data.CampanhaCRM() { Credentials = this.Credentials };
            return dao.Save(item);
        }

        /// <summary>
        /// Removal is left entirely to the data layer; nothing here checks that the id exists.
        /// </summary>
        public void Delete(Guid id)
        {
            data.CampanhaCRM dao = new data.CampanhaCRM() { Credentials = this.Credentials };
            dao.Delete(id);
        }
    }
}
