/*
 * Business-layer access to lookbooks. Each method builds a fresh ralmelio.data.Lookbook carrying
 * this instance's Credentials, forwards its arguments and returns the data layer's result
 * unchanged. Get is the one exception: it also loads the looks of the found lookbook. Sorting,
 * paging and key/filter searches pass straight through.
 */
namespace ralmelio.biz
{
    using ralmelio.data;
    using ralmelio.entities;
    using System;
    using System.Collections.Generic;

    public class Lookbook : ralmelio.biz.Base
    {
        public ralmelio.entities.Lookbook Get(System.Guid id)
        {
            // A new data object is created per call, so nothing carries over between calls except
            // Credentials.
            var data = new ralmelio.data.Lookbook() { Credentials = this.Credentials };
            var item = data.Get(id);
            // If no lookbook matches the id, null is returned and Looks stays unset.
            if (item != null)
            {
                // The filter is a Look whose Lookbook holds only the found item's ID, and the
                // resulting list is attached to the returned item.
                item.Looks = data.GetAllLook(new ralmelio.entities.Look()
                {
                    Lookbook = new entities.Lookbook() { ID = item.ID }
                });
            }
            return item;
        }
		
		
        public List<ralmelio.entities.Lookbook> GetAll()
        {
            var data = new ralmelio.data.Lookbook() { Credentials = this.Credentials };
            var lista = data.GetAll();
            return lista;
        }
		
        /// <summary>
        /// sortExpression, skip and take are not checked here; any limits on them are applied by
        /// the data layer.
        /// </summary>
        public List<ralmelio.entities.Lookbook> GetAll(System.String sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.Lookbook() { Credentials = this.Credentials };
            var lista = data.GetAll(sortExpression, skip, take);
            return lista;
        }
		
		
        public int Count()
        {
            var data = new ralmelio.data.Lookbook() { Credentials = this.Credentials };
            var lista = data.Count();
            return lista;
        }

        public List<ralmelio.entities.Lookbook> GetAll(System.String chave, ralmelio.entities.Lookbook filtro)
        {
            var data = new ralmelio.data.Lookbook() { Credentials = this.Credentials };
            var lista = data.GetAll(chave, filtro);
            return lista;
        }

        public List<ralmelio.entities.Lookbook> GetAll(System.String chave, ralmelio.entities.Lookbook filtro, System.String sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.Lookbook() { Credentials = this.Credentials };
            var lista = data.GetAll(chave, filtro, sortExpression, skip, take);
            return lista;
        }

        public int Count(System.String chave, ralmelio.entities.Lookbook filtro)
        {
            var data = new ralmelio.data.Lookbook() { Credentials = this.Credentials };
            var lista = data.Count(chave, filtro);
            return lista;
        }

        /// <summary>
        /// The argument is replaced by whatever instance data.Save returns, so callers should use
        /// the return value.
        /// </summary>
        public ralmelio.entities.Lookbook Save(ralmelio.entities.Lookbook item)
        {
            var data = new ralmelio.data.Lookbook() { Credentials = this.Credentials };
            item = data.Save(item);
            return item;
        }

        public void Delete(System.Guid id)
        {
            var data = new ralmelio.data.Lookbook() { Credentials = this.Credentials };
            data.Delete(id);
        }
    }
}
