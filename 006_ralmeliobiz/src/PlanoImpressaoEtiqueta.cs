/*
 * Business layer for PlanoImpressaoEtiqueta records. It loads a record together with its
 * EtiquetaProduto rows, lists and counts records, looks up products, and saves, deletes and sets
 * the printed flag. Most methods build a fresh ralmelio.data.PlanoImpressaoEtiqueta that carries
 * Credentials, which is read from the field _data. Child rows go instead through the
 * EtiquetaProduto helper, which the constructor builds on that same field object, so the
 * Credentials setter reaches both paths.
 */
using System.Linq;

namespace ralmelio.biz
{
    public class PlanoImpressaoEtiqueta : Base
    {
        private ralmelio.data.PlanoImpressaoEtiqueta _data;

        /// <summary>
        /// Writes both the data object and its EtiquetaProduto member, so child-row queries made
        /// through the helper carry the same value as the parent queries.
        /// </summary>
        public override System.Guid Credentials
        {
            get
            {
                return _data.Credentials;
            }
            set
            {
                _data.Credentials = value;
                _data.EtiquetaProduto.Credentials = value;
            }
        }

        public PlanoImpressaoEtiqueta(ralmelio.data.PlanoImpressaoEtiqueta data)
        {
            _data = data;
            // The helper shares this data object instead of getting its own, which is how the
            // Credentials setter reaches it.
            EtiquetaProduto = new EtiquetaProduto(_data);
        }

        public PlanoImpressaoEtiqueta()
            : this(new ralmelio.data.PlanoImpressaoEtiqueta())
        {
        }

        public ralmelio.entities.PlanoImpressaoEtiqueta GetPendente(System.Guid impressoraID)
        {
            // The local _data hides the field; this.Credentials still reads the field's value
            // through the override above.
            ralmelio.data.PlanoImpressaoEtiqueta _data = new ralmelio.data.PlanoImpressaoEtiqueta { Credentials = this.Credentials };
            var item = _data.GetPendente(impressoraID);
            // When the data layer finds no pending record for the Impressora id, null is returned
            // and no child rows are loaded.
            if (item != null)
            {
                var headerFilter = new ralmelio.entities.PlanoImpressaoEtiqueta { ID = item.ID };
                // The header filter carries only the record ID. Quantidade = 0 is also set in the
                // child filter here, which Get does not do.
                var items = EtiquetaProduto.GetAll("", new ralmelio.entities.EtiquetaProduto { PlanoImpressaoEtiqueta = headerFilter, Quantidade = 0 });
                // OrderBy is stable, so rows with the same CodigoProduto keep the order the data
                // layer gave them.
                item.Etiquetas = items.OrderBy(a => a.CodigoProduto).ToList();
            }
            return item;
        }

        public ralmelio.entities.PlanoImpressaoEtiqueta Get(System.Guid id)
        {
            ralmelio.data.PlanoImpressaoEtiqueta _data = new ralmelio.data.PlanoImpressaoEtiqueta { Credentials = this.Credentials };
            var item = _data.Get(id);
            if (item != null)
            {
                var headerFilter = new ralmelio.entities.PlanoImpressaoEtiqueta { ID = id };
                var items = EtiquetaProduto.GetAll("", new ralmelio.entities.EtiquetaProduto { PlanoImpressaoEtiqueta = headerFilter });
                item.Etiquetas = items.OrderBy(a => a.CodigoProduto).ToList();
            }
            return item;
        }

        public System.Collections.Generic.List<ralmelio.entities.PlanoImpressaoEtiqueta> GetAll()
        {
            ralmelio.data.PlanoImpressaoEtiqueta _data = new ralmelio.data.PlanoImpressaoEtiqueta { Credentials = this.Credentials };
            var items = _data.GetAll();
            return items;
        }

        /// <summary>
        /// This is a paged list with no filter; the parameterless Count takes no filter either.
        /// </summary>
        public System.Collections.Generic.List<ralmelio.entities.PlanoImpressaoEtiqueta> GetAll(string sortExpression, int skip, int take)
        {
            ralmelio.data.PlanoImpressaoEtiqueta _data = new ralmelio.data.PlanoImpressaoEtiqueta { Credentials = this.Credentials };
            var items = _data.GetAll(sortExpression, skip, take);
            return items;
        }

        public int Count()
        {
            ralmelio.data.PlanoImpressaoEtiqueta _data = new ralmelio.data.PlanoImpressaoEtiqueta { Credentials = this.Credentials };
            var count = _data.Count();
            return count;
        }

        public System.Collections.Generic.List<ralmelio.entities.PlanoImpressaoEtiqueta> GetAll(string chaves, ralmelio.entities.PlanoImpressaoEtiqueta filtro, string sortExpression, int skip, int take)
        {
            ralmelio.data.PlanoImpressaoEtiqueta _data = new ralmelio.data.PlanoImpressaoEtiqueta { Credentials = this.Credentials };
            var items = _data.GetAll(chaves, filtro, sortExpression, skip, take);
            return items;
        }

        public int Count(string chaves, ralmelio.entities.PlanoImpressaoEtiqueta filtro)
        {
            ralmelio.data.PlanoImpressaoEtiqueta _data = new ralmelio.data.PlanoImpressaoEtiqueta { Credentials = this.Credentials };
            var count = _data.Count(chaves, filtro);
            return count;
        }

        public System.Collections.Generic.List<ralmelio.entities.EtiquetaProduto> GetProdutos(string codigoBarra, ralmelio.entities.Produto filtro, System.Nullable<System.Guid> priceTableID, int qtde)
        {
            ralmelio.data.EtiquetaProduto _data = new ralmelio.data.EtiquetaProduto { Credentials = this.Credentials };
            var items = _data.GetProdutos(codigoBarra, filtro, priceTableID, qtde);
            // Sorts by CodigoProduto, then Cor, then Grade. Rows sharing a CodigoProduto are
            // ordered by Cor, and only rows equal in both are ordered by Grade.
            return items.OrderBy(a => a.CodigoProduto).ThenBy(a => a.Cor).ThenBy(a => a.Grade).ToList();
        }

        public ralmelio.entities.PlanoImpressaoEtiqueta Save(ralmelio.entities.PlanoImpressaoEtiqueta item)
        {
            ralmelio.data.PlanoImpressaoEtiqueta _data = new ralmelio.data.PlanoImpressaoEtiqueta { Credentials = this.Credentials };
            item = _data.Save(item);
            return item;
        }

        public void Delete(System.Guid id)
        {
            ralmelio.data.PlanoImpressaoEtiqueta _data = new ralmelio.data.PlanoImpressaoEtiqueta { Credentials = this.Credentials };
            _data.Delete(id);
        }

        public void SetImpresso(System.Guid id, bool impresso)
        {
            ralmelio.data.PlanoImpressaoEtiqueta _data = new ralmelio.data.PlanoImpressaoEtiqueta { Credentials = this.Credentials };
            _data.SetImpresso(id, impresso);
        }

        /// <summary>
        /// The property is public and settable, so replacing it changes which helper Get and
        /// GetPendente use. The Credentials setter writes only the field's data object, so a
        /// replacement built on another data object does not receive that value.
        /// </summary>
        public EtiquetaProduto EtiquetaProduto { get; set; }
    }
}
