/*
 * Gives business-layer callers access to services by forwarding each call to a fresh
 * ralmelio.data.Servico that carries the inherited Credentials, with arguments passed unchanged.
 * Get is the one method that does extra work: it joins a second query that loads the service's
 * prices through the price-list data layer. No state is kept between calls apart from Credentials,
 * so the methods can be called in any order.
 */
#region [ using ]

using System.Collections.Generic;
using ralmelio.entities;

#endregion

namespace ralmelio.biz
{
    public class Servico : Base
    {
        /// <summary>
        /// Returns null when no service matches id, and in that case the price query is skipped.
        /// </summary>
        public ralmelio.entities.Servico Get(System.Guid id)
        {
            var servicoData = new
            ralmelio.data.Servico { Credentials = Credentials };

            ralmelio.entities.Servico servico = servicoData.Get(id);

            if (servico != null)
            {
                var tabelaPrecoData = new
                ralmelio.data.TabelaPreco { Credentials = Credentials };

                // The filter is a new PrecoServico whose Servico carries only the ID, which
                // narrows the price query to this service; the result replaces whatever Precos
                // held.
                servico.Precos = tabelaPrecoData.GetAllPrecoServico(new ralmelio.entities.PrecoServico() { Servico = new ralmelio.entities.Servico() { ID = servico.ID } });
            }

            return servico;
        }

        public List<ralmelio.entities.Servico> GetAll()
        {
            var data = new ralmelio.data.Servico { Credentials = Credentials };
            List<ralmelio.entities.Servico> list = data.GetAll();

            return list;
        }

        /// <summary>
        /// sortExpression, skip and take go straight through to the data layer; Count() gives the
        /// total for sizing pages.
        /// </summary>
        public List<ralmelio.entities.Servico> GetAll(string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.Servico { Credentials = Credentials };
            List<ralmelio.entities.Servico> list = data.GetAll(sortExpression, skip, take);

            return list;
        }

        public int Count()
        {
            var data = new ralmelio.data.Servico { Credentials = Credentials };
            int count = data.Count();

            return count;
        }

        public List<ralmelio.entities.Servico> GetAll(string chave, ralmelio.entities.Servico filtro)
        {
            var data = new ralmelio.data.Servico { Credentials = Credentials };
            List<ralmelio.entities.Servico> list = data.GetAll(chave, filtro);

            return list;
        }

        /// <summary>
        /// Paged form of the filtered list; Count(chave, filtro) with the same arguments gives its
        /// total.
        /// </summary>
        public List<ralmelio.entities.Servico> GetAll(string chave, ralmelio.entities.Servico filtro, string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.Servico { Credentials = Credentials };
            List<ralmelio.entities.Servico> list = data.GetAll(chave, filtro, sortExpression, skip, take);

            return list;
        }

        public int Count(string chave, ralmelio.entities.Servico filtro)
        {
            var data = new ralmelio.data.Servico { Credentials = Credentials };
            int count = data.Count(chave, filtro);

            return count;
        }

        /// <summary>
        /// No validation runs here; the item goes directly to the data layer, and the entity it
        /// returns is handed back.
        /// </summary>
        public ralmelio.entities.Servico Save(ralmelio.entities.Servico item)
        {
            var servicoData = new
              ralmelio.data.Servico { Credentials = Credentials };

            ralmelio.entities.Servico servico = servicoData.Save(item);

            return servico;
        }


        public void Delete(System.Guid id)
        {
            var data = new ralmelio.data.Servico { Credentials = Credentials };
            data.Delete(id);
        }

    }
}
