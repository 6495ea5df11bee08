/*
 * Forwards client-type reads, counts, saves and deletes to a new ralmelio.data.TipoCliente built
 * with the inherited Credentials, passing every argument unchanged. Lists come in unfiltered and
 * filtered forms, each with a paged variant and a matching Count. A caller can therefore fetch a
 * page and its total with two calls that share the same filters. Prepare holds the only business
 * rule, which is that the name is required.
 */
#region [ using ]

using System;
using System.Collections.Generic;
using ralmelio.data;
using ralmelio.entities;

#endregion

namespace ralmelio.biz
{
    public class TipoCliente : Base
    {
        public ralmelio.entities.TipoCliente Get(System.Guid id)
        {
            var data = new ralmelio.data.TipoCliente { Credentials = Credentials };
            ralmelio.entities.TipoCliente tipocliente = data.Get(id);

            return tipocliente;
        }

        public List<ralmelio.entities.TipoCliente> GetAll()
        {
            var data = new ralmelio.data.TipoCliente { Credentials = Credentials };
            List<ralmelio.entities.TipoCliente> list = data.GetAll();

            return list;
        }

        /// <summary>
        /// sortExpression, skip and take are forwarded unchanged; Count() gives the matching total.
        /// </summary>
        public List<ralmelio.entities.TipoCliente> GetAll(string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.TipoCliente { Credentials = Credentials };
            List<ralmelio.entities.TipoCliente> list = data.GetAll(sortExpression, skip, take);

            return list;
        }

        public int Count()
        {
            var data = new ralmelio.data.TipoCliente { Credentials = Credentials };
            int count = data.Count();

            return count;
        }

        /// <summary>
        /// A null ativo is forwarded as is, and its handling is left to the data layer.
        /// </summary>
        public List<ralmelio.entities.TipoCliente> GetAll(string chave, bool? ativo)
        {
            var data = new ralmelio.data.TipoCliente { Credentials = Credentials };
            List<ralmelio.entities.TipoCliente> list = data.GetAll(chave, ativo);

            return list;
        }

        public List<ralmelio.entities.TipoCliente> GetAll(string chave, bool? ativo, string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.TipoCliente { Credentials = Credentials };
            List<ralmelio.entities.TipoCliente> list = data.GetAll(chave, ativo, sortExpression, skip, take);

            return list;
        }

        public int Count(string chave, bool? ativo)
        {
            var data = new ralmelio.data.TipoCliente { Credentials = Credentials };
            int count = data.Count(chave, ativo);

            return count;
        }

        /// <summary>
        /// Throws BusinessException when Nome is null, empty or whitespace only; otherwise it
        /// returns the same item unchanged.
        /// </summary>
        public ralmelio.entities.TipoCliente Prepare(ralmelio.entities.TipoCliente item)
        {
            if (String.IsNullOrWhiteSpace(item.Nome))
                throw new BusinessException("O nome do tipo de clientedeve ser preenchido.");

            return item;
        }

        /// <summary>
        /// Save does not call Prepare, so the name rule applies only when a caller runs Prepare
        /// first.
        /// </summary>
        public ralmelio.entities.TipoCliente Save(ralmelio.entities.TipoCliente item)
        {
            var data = new ralmelio.data.TipoCliente { Credentials = Credentials };
            item = data.Save(item);


            return item;
        }

        public void Delete(Guid id)
        {
            var data = new ralmelio.data.TipoCliente { Credentials = Credentials };
            data.Delete(id);
        }

    }
}
