/*
 * Forwards variant-type operations to a new ralmelio.data.TipoVariante created with the inherited
 * Credentials for every call, with all arguments unchanged. Listing is offered unfiltered and
 * filtered by chave and ativo, each with a paged overload and a Count over the same filters for
 * sizing pages. Prepare enforces a required name and is independent of Save, so callers who want
 * the check must call it before saving.
 */
using System;
using System.Collections.Generic;
using ralmelio.entities;
using ralmelio.data;

namespace ralmelio.biz
{
    public class TipoVariante : Base
    {
        public ralmelio.entities.TipoVariante Get(System.Guid id)
        {
            var data = new ralmelio.data.TipoVariante { Credentials = Credentials };
            ralmelio.entities.TipoVariante tipovariante = data.Get(id);

            return tipovariante;
        }

        /// <summary>
        /// Throws BusinessException when Nome is null, empty or whitespace only; otherwise it
        /// returns the same item untouched.
        /// </summary>
        public ralmelio.entities.TipoVariante Prepare(ralmelio.entities.TipoVariante item)
        {
            if (string.IsNullOrWhiteSpace(item.Nome))
                throw new BusinessException("O nome do tipo variante deve ser preenchido.");

            return item;
        }

        public List<ralmelio.entities.TipoVariante> GetAll()
        {
            var data = new ralmelio.data.TipoVariante { Credentials = Credentials };
            List<ralmelio.entities.TipoVariante> list = data.GetAll();

            return list;
        }

        /// <summary>
        /// sortExpression, skip and take reach the data layer unchanged; Count() gives the total.
        /// </summary>
        public List<ralmelio.entities.TipoVariante> GetAll(string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.TipoVariante { Credentials = Credentials };
            List<ralmelio.entities.TipoVariante> list = data.GetAll(sortExpression, skip, take);

            return list;
        }

        public int Count()
        {
            var data = new ralmelio.data.TipoVariante { Credentials = Credentials };
            int count = data.Count();

            return count;
        }

        /// <summary>
        /// A null ativo is passed along as null, and the data layer decides how to filter on it.
        /// </summary>
        public List<ralmelio.entities.TipoVariante> GetAll(string chave, bool? ativo)
        {
            var data = new ralmelio.data.TipoVariante { Credentials = Credentials };
            List<ralmelio.entities.TipoVariante> list = data.GetAll(chave, ativo);

            return list;
        }

        public List<ralmelio.entities.TipoVariante> GetAll(string chave, bool? ativo, string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.TipoVariante { Credentials = Credentials };
            List<ralmelio.entities.TipoVariante> list = data.GetAll(chave, ativo, sortExpression, skip, take);

            return list;
        }

        public int Count(string chave, bool? ativo)
        {
            var data = new ralmelio.data.TipoVariante { Credentials = Credentials };
            int count = data.Count(chave, ativo);

            return count;
        }

        /// <summary>
        /// Hands the item to the data layer without calling Prepare and returns the saved entity it
        /// produces.
        /// </summary>
        public ralmelio.entities.TipoVariante Save(ralmelio.entities.TipoVariante item)
        {
            var data = new ralmelio.data.TipoVariante { Credentials = Credentials };
            item = data.Save(item);

            return item;
        }

        public void Delete(Guid id)
        {
            var data = new ralmelio.data.TipoVariante { Credentials = Credentials };
            data.Delete(id);
        }

    }
}
