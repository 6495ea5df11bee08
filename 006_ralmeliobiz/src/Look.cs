/*
 * Business-layer access to looks, where every method builds a fresh data-layer Look with this
 * object's Credentials. Get also attaches the look's products. The chave, ativo and lookbookID
 * overloads turn their loose arguments into a Look filter entity before calling the data layer.
 * Each Count builds the same filter as its matching GetAll, with no paging. Save and Delete
 * forward directly.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace ralmelio.biz
{
    public class Look : Base
    {
        public ralmelio.entities.Look Get(Guid id)
        {
            var data = new ralmelio.data.Look() { Credentials = this.Credentials };
            var result = data.Get(id);
            // Products load only for a found look; an unknown id returns null.
            if (result != null)
            {
                // Products are fetched with a LookProduto filter whose Look holds only the found
                // look's ID.
                result.Produtos = data.GetAllProduto(new entities.LookProduto() { Look = new entities.Look() { ID = result.ID } });
            }
            return result;
        }

        public List<ralmelio.entities.Look> GetAll()
        {
            var data = new ralmelio.data.Look() { Credentials = this.Credentials };
            var result = data.GetAll();
            return result;
        }

        public List<ralmelio.entities.Look> GetAll(string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.Look() { Credentials = this.Credentials };
            var result = data.GetAll(sortExpression, skip, take);
            return result;
        }

        public int Count()
        {
            var data = new ralmelio.data.Look() { Credentials = this.Credentials };
            var result = data.Count();
            return result;
        }

        public List<ralmelio.entities.Look> GetAll(string chave, bool? ativo)
        {
            var data = new ralmelio.data.Look() { Credentials = this.Credentials };
            // ativo is wrapped in a Look filter with only Ativo set; a null ativo stays null
            // inside the filter.
            var filtro = new entities.Look { Ativo = ativo };
            var result = data.GetAll(chave, filtro);
            return result;
        }

        public List<ralmelio.entities.Look> GetAll(string chave, bool? ativo, string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.Look() { Credentials = this.Credentials };
            // Same filter as the overload above, with sorting and paging passed through.
            var filtro = new entities.Look { Ativo = ativo };
            var result = data.GetAll(chave, filtro, sortExpression, skip, take);
            return result;
        }

        public int Count(string chave, bool? ativo)
        {
            var data = new ralmelio.data.Look() { Credentials = this.Credentials };
            // The filter is built exactly as in GetAll so the count matches the listed rows.
            var filtro = new entities.Look { Ativo = ativo };
            var result = data.Count(chave, filtro);
            return result;
        }

        public List<ralmelio.entities.Look> GetAll(string chave, bool? ativo, Guid? lookbookID)
        {
            var data = new ralmelio.data.Look() { Credentials = this.Credentials };
            // A null lookbookID leaves Lookbook null in the filter; otherwise Lookbook carries
            // only that ID. For example, ativo true with no lookbookID gives a filter with Ativo
            // true and Lookbook null.
            var filtro = new entities.Look { Ativo = ativo, Lookbook = lookbookID != null ? new entities.Lookbook() { ID = lookbookID.Value } : null };
            var result = data.GetAll(chave, filtro);
            return result;
        }

        public List<ralmelio.entities.Look> GetAll(string chave, bool? ativo, Guid? lookbookID, string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.Look() { Credentials = this.Credentials };
            var filtro = new entities.Look { Ativo = ativo, Lookbook = lookbookID != null ? new entities.Lookbook() { ID = lookbookID.Value } : null };
            var result = data.GetAll(chave, filtro, sortExpression, skip, take);
            return result;
        }

        public int Count(string chave, bool? ativo, Guid? lookbookID)
        {
            var data = new ralmelio.data.Look() { Credentials = this.Credentials };
            // Built the same way as in the two GetAll overloads above so Count applies the same
            // filter.
            var filtro = new entities.Look { Ativo = ativo, Lookbook = lookbookID != null ? new entities.Lookbook() { ID = lookbookID.Value } : null };
            var result = data.Count(chave, filtro);
            return result;
        }

        public ralmelio.entities.Look Save(ralmelio.entities.Look item)
        {
            var data = new ralmelio.data.Look() { Credentials = this.Credentials };
            // The data layer's returned item is what Save gives back to the caller.
            item = data.Save(item);
            return item;
        }

        public void Delete(Guid id)
        {
            var data = new ralmelio.data.Look() { Credentials = this.Credentials };
            // The id goes straight to the data layer; no check or product handling happens here.
            data.Delete(id);
        }
    }
}
