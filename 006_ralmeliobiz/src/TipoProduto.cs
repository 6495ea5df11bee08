/*
 * Forwards product-type operations to a new ralmelio.data.TipoProduto that receives the inherited
 * Credentials on each call, so no data object is shared between methods. Reads come unfiltered or
 * filtered by chave and ativo, each with a paged overload and a Count that takes the same filters.
 * Prepare is the single validation step, and callers invoke it separately from Save.
 */
using System;

using System.Collections.Generic;
using ralmelio.entities;
using ralmelio.data;



namespace ralmelio.biz
{
    public class TipoProduto : Base
    {
        public ralmelio.entities.TipoProduto Get(System.Guid id)
        {
            var data = new ralmelio.data.TipoProduto { Credentials = Credentials };
            ralmelio.entities.TipoProduto tipoproduto = data.Get(id);

            return tipoproduto;
        }

        public List<ralmelio.entities.TipoProduto> GetAll()
        {
            var data = new ralmelio.data.TipoProduto { Credentials = Credentials };
            List<ralmelio.entities.TipoProduto> list = data.GetAll();

            return list;
        }

        /// <summary>
        /// Paging arguments pass through untouched; pair this with Count() for the total.
        /// </summary>
        public List<ralmelio.entities.TipoProduto> GetAll(string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.TipoProduto { Credentials = Credentials };
            List<ralmelio.entities.TipoProduto> list = data.GetAll(sortExpression, skip, take);

            return list;
        }

        public int Count()
        {
            var data = new ralmelio.data.TipoProduto { Credentials = Credentials };
            int count = data.Count();

            return count;
        }

        /// <summary>
        /// chave and the nullable ativo go to the data layer as given, including null.
        /// </summary>
        public List<ralmelio.entities.TipoProduto> GetAll(string chave, bool? ativo)
        {
            var data = new ralmelio.data.TipoProduto { Credentials = Credentials };
            List<ralmelio.entities.TipoProduto> list = data.GetAll(chave, ativo);

            return list;
        }

        public List<ralmelio.entities.TipoProduto> GetAll(string chave, bool? ativo, string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.TipoProduto { Credentials = Credentials };
            List<ralmelio.entities.TipoProduto> list = data.GetAll(chave, ativo, sortExpression, skip, take);

            return list;
        }

        public int Count(string chave, bool? ativo)
        {
            var data = new ralmelio.data.TipoProduto { Credentials = Credentials };
            int count = data.Count(chave, ativo);

            return count;
        }

        /// <summary>
        /// Throws BusinessException when Nome is null, empty or only whitespace; a valid item comes
        /// back as the same unchanged reference.
        /// </summary>
        public ralmelio.entities.TipoProduto Prepare(ralmelio.entities.TipoProduto item)
        {
            if (string.IsNullOrWhiteSpace(item.Nome))
                throw new BusinessException("O nome do tipo produto deve ser preenchido.");

            return item;
        }

        /// <summary>
        /// Writes the item without running Prepare and returns the entity the data layer gives
        /// back.
        /// </summary>
        public ralmelio.entities.TipoProduto Save(ralmelio.entities.TipoProduto item)
        {
            var data = new ralmelio.data.TipoProduto { Credentials = Credentials };
            item = data.Save(item);

            return item;
        }

        public void Delete(Guid id)
        {
            var data = new ralmelio.data.TipoProduto { Credentials = Credentials };
            data.Delete(id);
        }

    }
}
