/*
 * Business access to product prices. Each method creates a new data.PrecoProduto carrying this
 * object's Credentials as they are at call time. The two lookup overloads build a filter entity
 * and return the first match from GetAll, or null when nothing matches.
 * ItemPedidoCompra.PrepareNew uses them as a variant-level lookup with a product-level fallback.
 */
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;
using ralmelio.data;
using System;

namespace ralmelio.biz
{
    public class PrecoProduto : Base
    {
        public PrecoProduto()
        {

        }

        public entities.PrecoProduto Save(entities.PrecoProduto item)
        {
            // A fresh data object per call, so a change to Credentials applies from the next call
            // on.
            data.PrecoProduto data = new data.PrecoProduto() { Credentials = this.Credentials };
            item = data.Save(item);
            return item;
        }

        public entities.PrecoProduto Get(Guid id)
        {
            data.PrecoProduto data = new data.PrecoProduto() { Credentials = this.Credentials };
            entities.PrecoProduto PrecoProduto = data.Get(id);
            return PrecoProduto;
        }

        /// <summary>
        /// The filter sets product, variant and price table. If several rows match, the first one
        /// returned by the data layer is used.
        /// </summary>
        public entities.PrecoProduto Get(Guid produtoID, Guid varianteID, Guid tabelaPrecoID)
        {
            entities.PrecoProduto filtro = new entities.PrecoProduto()
            {
                Produto = new entities.Produto() { ID = produtoID },
                Variante = new entities.Variante() { ID = varianteID },
                TabelaPreco = new entities.TabelaPreco() { ID = tabelaPrecoID }
            };

            return this.GetAll(filtro).FirstOrDefault();
        }

        /// <summary>
        /// Leaves Variante unset in the filter, so matching depends on how the data layer handles a
        /// missing variant.
        /// </summary>
        public entities.PrecoProduto Get(Guid produtoID, Guid tabelaPrecoID)
        {
            entities.PrecoProduto filtro = new entities.PrecoProduto()
            {
                Produto = new entities.Produto() { ID = produtoID },
                TabelaPreco = new entities.TabelaPreco() { ID = tabelaPrecoID }
            };

            return this.GetAll(filtro).FirstOrDefault();
        }

        /// <summary>
        /// Passes the filter straight to the data layer and returns its list.
        /// </summary>
        public List<entities.PrecoProduto> GetAll(entities.PrecoProduto filtro)
        {
            data.PrecoProduto data = new data.PrecoProduto() { Credentials = this.Credentials };
            List<entities.PrecoProduto> lista = data.GetAll(filtro);
            return lista;
        }

        public void Delete(Guid id)
        {
            data.PrecoProduto data = new data.PrecoProduto() { Credentials = this.Credentials };
            data.Delete(id);
        }
    }
}
