/*
 * Handles integration services and the events recorded for them, using one data class,
 * data.ServicoIntegracao, for both. Each method creates a new data object with the Credentials
 * from Base. Most methods only forward, but two combine calls. SetUltimoEvento writes the
 * service's last-event link and then re-reads the service. SaveNewEventoIntegracao stamps a
 * creation time, saves the event, links it as its service's last event and reloads that service
 * onto the event. GetAllLoja returns untyped rows as string-to-object dictionaries.
 */
using System;
using System.Collections.Generic;

using ralmelio.entities;
using ralmelio.data;

namespace ralmelio.biz
{
    public class ServicoIntegracao : Base
    {
        public entities.ServicoIntegracao Get(Guid id)
        {
            var dao = new data.ServicoIntegracao() { Credentials = Credentials };

            var item = dao.Get(id);

            return item;
        }

        public List<entities.ServicoIntegracao> GetAll()
        {
            var dao = new data.ServicoIntegracao() { Credentials = Credentials };
            return dao.GetAll();
        }

        public List<entities.ServicoIntegracao> GetAll(string sortExpression, int skip, int take)
        {
            var dao = new data.ServicoIntegracao() { Credentials = Credentials };
            return dao.GetAll(sortExpression, skip, take);
        }

        /// <summary>
        /// Without a direction list, this still calls the data layer's direction-aware GetAll and
        /// passes null for the list. The paged and Count overloads below do the same, so both
        /// method families share one query path.
        /// </summary>
        public List<entities.ServicoIntegracao> GetAll(string chaves, entities.ServicoIntegracao filtro)
        {
            var dao = new data.ServicoIntegracao() { Credentials = Credentials };
            return dao.GetAll(chaves, filtro, null);
        }

        public List<entities.ServicoIntegracao> GetAll(string chaves, entities.ServicoIntegracao filtro, string sortExpression, int skip, int take)
        {
            var dao = new data.ServicoIntegracao() { Credentials = Credentials };
            return dao.GetAll(chaves, filtro, null, sortExpression, skip, take);
        }

        public int Count(string chaves, entities.ServicoIntegracao filtro)
        {
            var dao = new data.ServicoIntegracao() { Credentials = Credentials };
            return dao.Count(chaves, filtro, null);
        }

        /// <summary>
        /// The direction list is passed through as given; the data layer decides how an empty list
        /// differs from null.
        /// </summary>
        public List<entities.ServicoIntegracao> GetAll(string chaves, entities.ServicoIntegracao filtro, List<entities.ServicoIntegracaoDirecao> direcoes)
        {
            var dao = new data.ServicoIntegracao() { Credentials = Credentials };
            return dao.GetAll(chaves, filtro, direcoes);
        }

        public List<entities.ServicoIntegracao> GetAll(string chaves, entities.ServicoIntegracao filtro, List<entities.ServicoIntegracaoDirecao> direcoes, string sortExpression, int skip, int take)
        {
            var dao = new data.ServicoIntegracao() { Credentials = Credentials };
            return dao.GetAll(chaves, filtro, direcoes, sortExpression, skip, take);
        }

        public int Count(string chaves, entities.ServicoIntegracao filtro, List<entities.ServicoIntegracaoDirecao> direcoes)
        {
            var dao = new data.ServicoIntegracao() { Credentials = Credentials };
            return dao.Count(chaves, filtro, direcoes);
        }


        public entities.ServicoIntegracao Save(entities.ServicoIntegracao item)
        {
            var dao = new data.ServicoIntegracao() { Credentials = Credentials };

            item = dao.Save(item);
            
            return item;
        }

        public void Delete(Guid id)
        {
            var dao = new data.ServicoIntegracao() { Credentials = Credentials };
            dao.Delete(id);
        }

        /// <summary>
        /// Writes the link first, then reads the service again, so the caller gets its state after
        /// the update rather than the copy it held before. The result is whatever Get returns for
        /// id.
        /// </summary>
        public entities.ServicoIntegracao SetUltimoEvento(Guid id, Guid ultimoEventoID)
        {
            var dao = new data.ServicoIntegracao() { Credentials = Credentials };
            dao.SetUltimoEvento(id, ultimoEventoID);
            return dao.Get(id);
        }

        public entities.EventoServicoIntegracao GetEventoIntegracao(Guid id)
        {
            var dao = new data.ServicoIntegracao() { Credentials = Credentials };
            var eventoIntegracao = dao.GetEventoIntegracao(id);
            return eventoIntegracao;
        }

        public List<entities.EventoServicoIntegracao> GetAllEventoIntegracao(Guid servicoIntegracaoID, string sortExpression, int skip, int take)
        {
            var dao = new data.ServicoIntegracao() { Credentials = Credentials };
            var eventosIntegracao = dao.GetAllEventoIntegracao(servicoIntegracaoID, sortExpression, skip, take);
            return eventosIntegracao;
        }

        /// <summary>
        /// Searches events by keys, filter fields and a FaixaDatas range on execution time; sort
        /// and paging are forwarded unchanged.
        /// </summary>
        public List<entities.EventoServicoIntegracao> GetAllEventoIntegracao(string chaves, entities.EventoServicoIntegracao filtro, entities.FaixaDatas periodoExecucao, string sortExpression, int skip, int take)
        {
            var dao = new data.ServicoIntegracao() { Credentials = Credentials };
            var eventosIntegracao = dao.GetAllEventoIntegracao(chaves, filtro, periodoExecucao, sortExpression, skip, take);
            return eventosIntegracao;
        }

        /// <summary>
        /// Saves an event as given, with no timestamp and no last-event update;
        /// SaveNewEventoIntegracao adds both.
        /// </summary>
        public entities.EventoServicoIntegracao SaveEventoIntegracao(entities.EventoServicoIntegracao item)
        {
            var dao = new data.ServicoIntegracao() { Credentials = Credentials };
            item = dao.SaveEventoIntegracao(item);
            return item;
        }
        /// <summary>
        /// The order matters: the event must be saved first so it has the ID that SetUltimoEvento
        /// then stores on the service.
        /// </summary>
        public entities.EventoServicoIntegracao SaveNewEventoIntegracao(entities.EventoServicoIntegracao item)
        {
            var dao = new data.ServicoIntegracao() { Credentials = Credentials };
            // A CriadoEm the caller already set is kept; otherwise the current local time is used.
            if ((item != null) && ((item != null) && !item.CriadoEm.HasValue)) item.CriadoEm = DateTime.Now;
            item = dao.SaveEventoIntegracao(item);
            // An event with no service is saved without touching any service. Otherwise its
            // service is replaced by a fresh Get, so the returned event carries the service as
            // stored after the link was written.
            if (item.ServicoIntegracao != null)
            {
                dao.SetUltimoEvento(item.ServicoIntegracao.ID, item.ID);
                item.ServicoIntegracao = this.Get(item.ServicoIntegracao.ID);
            }
            return item;
        }

        public void DeleteEventoIntegracao(Guid id)
        {
            var dao = new data.ServicoIntegracao() { Credentials = Credentials };
            dao.DeleteEventoIntegracao(id);
        }

        /// <summary>
        /// Rows come back as dictionaries keyed by string, so callers read each value by name and
        /// cast it themselves.
        /// </summary>
        public List<System.Collections.Generic.Dictionary<string, object>> GetAllLoja(string chaves)
        {
            var dao = new data.ServicoIntegracao() { Credentials = Credentials };
            return dao.GetAllLoja(chaves);
        }
    }
}
