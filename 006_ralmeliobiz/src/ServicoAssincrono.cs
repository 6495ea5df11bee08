/*
 * Business-layer façade for asynchronous services and their events: each method creates a
 * ralmelio.data.ServicoAssincrono with this object's Credentials and returns its result, with no
 * credential checks of its own. Events are kept through the same data class, and a service can be
 * linked to its latest event. AttachUltimoEvento and SaveNewEvento write that link and then
 * re-read the service, so callers get the updated record. SaveEvento alone stores an event without
 * touching any service's link.
 */
namespace ralmelio.biz
{
    public class ServicoAssincrono : Base
    {
        public ralmelio.entities.ServicoAssincrono Get(System.Guid id)
        {
            return new ralmelio.data.ServicoAssincrono() { Credentials = this.Credentials }.Get(id);
        }
        public System.Collections.Generic.List<ralmelio.entities.ServicoAssincrono> GetAll()
        {
            return new ralmelio.data.ServicoAssincrono() { Credentials = this.Credentials }.GetAll();
        }

        public System.Collections.Generic.List<ralmelio.entities.ServicoAssincrono> GetAll(string sortExpression, int skip, int take)
        {
            return new ralmelio.data.ServicoAssincrono() { Credentials = this.Credentials }.GetAll(sortExpression, skip, take);
        }

        public System.Collections.Generic.List<ralmelio.entities.ServicoAssincrono> GetAll(string chaves, ralmelio.entities.ServicoAssincrono filtro)
        {
            return new ralmelio.data.ServicoAssincrono() { Credentials = this.Credentials }.GetAll(chaves, filtro);
        }

        public System.Collections.Generic.List<ralmelio.entities.ServicoAssincrono> GetAll(string chaves, ralmelio.entities.ServicoAssincrono filtro, string sortExpression, int skip, int take)
        {
            return new ralmelio.data.ServicoAssincrono() { Credentials = this.Credentials }.GetAll(chaves, filtro, sortExpression, skip, take);
        }

        public int Count(string chaves, ralmelio.entities.ServicoAssincrono filtro)
        {
            return new ralmelio.data.ServicoAssincrono() { Credentials = this.Credentials }.Count(chaves, filtro);
        }
        public ralmelio.entities.ServicoAssincrono Save(ralmelio.entities.ServicoAssincrono item)
        {
            return new ralmelio.data.ServicoAssincrono() { Credentials = this.Credentials }.Save(item);
        }
        
        public void Delete(System.Guid id)
        {
            new ralmelio.data.ServicoAssincrono() { Credentials = this.Credentials }.Delete(id);
        }
        
        /// <summary>
        /// Links ultimoEventoID to the service as its latest event, then reads the service back
        /// through the same data instance, so the returned entity reflects the link just written.
        /// </summary>
        public ralmelio.entities.ServicoAssincrono AttachUltimoEvento(System.Guid id, System.Guid ultimoEventoID)
        {
            var dados = new ralmelio.data.ServicoAssincrono() { Credentials = this.Credentials };

            dados.AttachUltimoEvento(id, ultimoEventoID);

            return dados.Get(id);
        }
        
        /// <summary>
        /// Grouped query: expressoes, agrupamentos and ordem pass through unchanged. Each result
        /// row comes back as a dictionary keyed by string, since the columns depend on those
        /// arguments.
        /// </summary>
        public System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> GroupAll(string chaves, ralmelio.entities.ServicoAssincrono filtro, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            return new ralmelio.data.ServicoAssincrono() { Credentials = this.Credentials }.GroupAll(chaves, filtro, expressoes, agrupamentos, ordem);
        }

        public ralmelio.entities.EventoServicoAssincrono GetEvento(System.Guid id)
        {
            return new ralmelio.data.ServicoAssincrono() { Credentials = this.Credentials }.GetEvento(id);
        }
        
        /// <summary>
        /// Pages the events of one service; sortExpression, skip and take are interpreted by the
        /// data layer.
        /// </summary>
        public System.Collections.Generic.List<ralmelio.entities.EventoServicoAssincrono> GetAllEvento(System.Guid servicoAssincronoID, string sortExpression, int skip, int take)
        {
            return new ralmelio.data.ServicoAssincrono() { Credentials = this.Credentials }.GetAllEvento(servicoAssincronoID, sortExpression, skip, take);
        }
        
        public ralmelio.entities.EventoServicoAssincrono SaveEvento(ralmelio.entities.EventoServicoAssincrono item)
        {
            return new ralmelio.data.ServicoAssincrono() { Credentials = this.Credentials }.SaveEvento(item);
        }
        
        /// <summary>
        /// Saves a new event and, when it names a service, makes it that service's latest event.
        /// The event is saved first so that item.ID is the value SaveEvento returned, and only then
        /// attached. For example, an event for service S is stored, S's latest event becomes that
        /// event's ID, and item.ServicoAssincrono is replaced by S as re-read after the link.
        /// </summary>
        public ralmelio.entities.EventoServicoAssincrono SaveNewEvento(ralmelio.entities.EventoServicoAssincrono item)
        {
            var dados = new ralmelio.data.ServicoAssincrono() { Credentials = this.Credentials };

            item = dados.SaveEvento(item);

            // With no service on the event, it is saved and returned without any link being set.
            if (item.ServicoAssincrono != null)
            {
                dados.AttachUltimoEvento(item.ServicoAssincrono.ID, item.ID);
                // Reloads through Get, which uses a new data instance, so the returned event
                // carries the service as stored after the link.
                item.ServicoAssincrono = this.Get(item.ServicoAssincrono.ID);
            }

            return item;
        }
        
        public void DeleteEvento(System.Guid id)
        {
            new ralmelio.data.ServicoAssincrono() { Credentials = this.Credentials }.DeleteEvento(id);
        }
    }
}
