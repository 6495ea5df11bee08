/*
 * Forwards unit reads, counts, saves and deletes to a new ralmelio.data.Unidade created with the
 * inherited Credentials on each call, with arguments unchanged. Lists come unfiltered or filtered
 * by chave and ativo, each with a paged overload and a matching Count. getAllUnidadeSEFAZ is a
 * separate parameterless list query forwarded the same way. Prepare checks the name, and Save does
 * not call it.
 */
using System.Collections.Generic;
using ralmelio.entities;
using System;

namespace ralmelio.biz
{
    public class Unidade : Base
    {
        public ralmelio.entities.Unidade Get(System.Guid id)
        {
            var data = new ralmelio.data.Unidade { Credentials = Credentials };
            ralmelio.entities.Unidade item = data.Get(id);

            return item;
        }

        public List<ralmelio.entities.Unidade> GetAll()
        {
            var data = new ralmelio.data.Unidade { Credentials = Credentials };
            List<ralmelio.entities.Unidade> list = data.GetAll();

            return list;
        }

        /// <summary>
        /// Paging arguments pass straight through; Count() returns the total to page against.
        /// </summary>
        public List<ralmelio.entities.Unidade> GetAll(string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.Unidade { Credentials = Credentials };
            List<ralmelio.entities.Unidade> list = data.GetAll(sortExpression, skip, take);

            return list;
        }

        public int Count()
        {
            var data = new ralmelio.data.Unidade { Credentials = Credentials };
            int count = data.Count();

            return count;
        }

        /// <summary>
        /// chave and ativo are forwarded as given, including a null ativo.
        /// </summary>
        public List<ralmelio.entities.Unidade> GetAll(string chave, bool? ativo)
        {
            var data = new ralmelio.data.Unidade { Credentials = Credentials };
            List<ralmelio.entities.Unidade> list = data.GetAll(chave, ativo);

            return list;
        }

        public List<ralmelio.entities.Unidade> GetAll(string chave, bool? ativo, string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.Unidade { Credentials = Credentials };
            List<ralmelio.entities.Unidade> list = data.GetAll(chave, ativo, sortExpression, skip, take);

            return list;
        }

        public int Count(string chave, bool? ativo)
        {
            var data = new ralmelio.data.Unidade { Credentials = Credentials };
            int count = data.Count(chave, ativo);

            return count;
        }

        /// <summary>
        /// Takes no filter or paging and has no Count counterpart here, so the data layer alone
        /// decides which units are returned.
        /// </summary>
        public System.Collections.Generic.List<ralmelio.entities.Unidade> getAllUnidadeSEFAZ()
        {
            var data = new ralmelio.data.Unidade { Credentials = Credentials };
            System.Collections.Generic.List<ralmelio.entities.Unidade> list = data.getAllUnidadeSEFAZ();

            return list;
        }

        /// <summary>
        /// Uses IsNullOrEmpty rather than the IsNullOrWhiteSpace seen in the other classes here, so
        /// a name like "  " passes and only null or "" throws BusinessException.
        /// </summary>
        public ralmelio.entities.Unidade Prepare(ralmelio.entities.Unidade item)
        {
            if (string.IsNullOrEmpty(item.Nome))
                throw new BusinessException("O nome da unidade deve ser preenchido.");

            return item;
        }

        /// <summary>
        /// Writes the item directly without Prepare and returns the entity the data layer hands
        /// back.
        /// </summary>
        public ralmelio.entities.Unidade Save(ralmelio.entities.Unidade item)
        {
            var data = new ralmelio.data.Unidade { Credentials = Credentials };
            item = data.Save(item);

            return item;
        }

        public void Delete(Guid id)
        {
            var data = new ralmelio.data.Unidade { Credentials = Credentials };
            data.Delete(id);
        }

    }
}
