/*
 * Thin business layer for TipoGrade records. Each method creates a new data.TipoGrade carrying
 * this instance's Credentials and returns its result as is. Save applies no validation or defaults
 * before writing. The parameterless GetAll, the paged GetAll and Count hide the Base versions with
 * new.
 */
using System;
using System.Collections.Generic;

namespace ralmelio.biz
{
    public class TipoGrade : Base
    {
        public new entities.TipoGrade Get(Guid id)
        {
            data.TipoGrade data = new data.TipoGrade { Credentials = Credentials };

            var item = data.Get(id);

            return item;
        }

        /// <summary>
        /// Unfiltered listing; the chave and ativo overloads below narrow it.
        /// </summary>
        public new List<entities.TipoGrade> GetAll()
        {
            data.TipoGrade data = new data.TipoGrade { Credentials = Credentials };

            var items = data.GetAll();

            return items;
        }

        /// <summary>
        /// skip and take go straight to the data layer, with no bounds checked here.
        /// </summary>
        public new List<entities.TipoGrade> GetAll(string sortExpression, int skip, int take)
        {
            data.TipoGrade data = new data.TipoGrade { Credentials = Credentials };

            var items = data.GetAll(sortExpression, skip, take);

            return items;
        }

        public new int Count()
        {
            data.TipoGrade data = new data.TipoGrade { Credentials = Credentials };

            var count = data.Count();

            return count;
        }

        public List<entities.TipoGrade> GetAll(string chave, bool? ativo)
        {
            data.TipoGrade data = new data.TipoGrade { Credentials = Credentials };
            var items = data.GetAll(chave, ativo);

            return items;
        }

        public List<entities.TipoGrade> GetAll(string chave, bool? ativo, string sortExpression, int skip, int take)
        {
            data.TipoGrade data = new data.TipoGrade { Credentials = Credentials };
            var items = data.GetAll(chave, ativo, sortExpression, skip, take);

            return items;
        }

        /// <summary>
        /// Takes the same chave and ativo arguments as the filtered GetAll overloads.
        /// </summary>
        public int Count(string chave, bool? ativo)
        {
            data.TipoGrade data = new data.TipoGrade { Credentials = Credentials };
            var count = data.Count(chave, ativo);

            return count;
        }

        /// <summary>
        /// Returns the object data.Save gives back, so callers should use the return value rather
        /// than the instance they passed in.
        /// </summary>
        public new entities.TipoGrade Save(entities.TipoGrade item)
        {
            data.TipoGrade data = new data.TipoGrade { Credentials = Credentials };

            item = data.Save(item);

            return item;
        }

        /// <summary>
        /// Passes the id straight to the data layer with no checks here.
        /// </summary>
        public new void Delete(Guid id)
        {
            data.TipoGrade data = new data.TipoGrade { Credentials = Credentials };

            data.Delete(id);
        }
    }
}
