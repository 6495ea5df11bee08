/*
 * Forwards consumer-feedback reads, writes and deletes to data.FeedbackConsumidor. Each call
 * creates a new data object carrying the Credentials inherited from Base. No value is checked or
 * changed here, and each result is returned exactly as the data layer gives it. The filtered
 * GetAll and Count overloads share one fourteen-argument filter, so a paged list and its total can
 * be built from the same arguments.
 */
using System;
using System.Collections.Generic;

using ralmelio.entities;
using ralmelio.data;

namespace ralmelio.biz
{
    public class FeedbackConsumidor : Base
    {
        public entities.FeedbackConsumidor Get(Guid id)
        {
            data.FeedbackConsumidor dao = new data.FeedbackConsumidor() { Credentials = this.Credentials };
            return dao.Get(id);
        }

        public List<entities.FeedbackConsumidor> GetAll()
        {
            data.FeedbackConsumidor dao = new data.FeedbackConsumidor() { Credentials = this.Credentials };
            return dao.GetAll();
        }

        public List<entities.FeedbackConsumidor> GetAll(string sortExpression, int skip, int take)
        {
            data.FeedbackConsumidor dao = new data.FeedbackConsumidor() { Credentials = this.Credentials };
            return dao.GetAll(sortExpression, skip, take);
        }

        public int Count()
        {
            data.FeedbackConsumidor dao = new data.FeedbackConsumidor() { Credentials = this.Credentials };
            return dao.Count();
        }

        /// <summary>
        /// Filters reach the data layer in the same order: five key strings, five optional IDs and
        /// four optional flags. These cover the client, vendedor, filial, campanha CRM and produto.
        /// The data layer decides how each filter matches, including what a null means.
        /// </summary>
        public List<entities.FeedbackConsumidor> GetAll(string chaves, string chavesVendedor, string chavesFilial, string chavesCampanhaCRM, string chavesProduto, Guid? clienteID, Guid? vendedorID, Guid? filialID, Guid? campanhaCRMID, Guid? produtoID, bool? indicaVendedor, bool? indicaFilial, bool? indicaCampanhaCRM, bool? indicaProduto)
        {
            data.FeedbackConsumidor dao = new data.FeedbackConsumidor() { Credentials = this.Credentials };
            return dao.GetAll(chaves, chavesVendedor, chavesFilial, chavesCampanhaCRM, chavesProduto, clienteID, vendedorID, filialID, campanhaCRMID, produtoID, indicaVendedor, indicaFilial, indicaCampanhaCRM, indicaProduto);
        }

        /// <summary>
        /// Adds sortExpression, skip and take after the fourteen filters. Skip 0 with take 25 asks
        /// for the first 25 matches, and neither value is checked here.
        /// </summary>
        public List<entities.FeedbackConsumidor> GetAll(string chaves, string chavesVendedor, string chavesFilial, string chavesCampanhaCRM, string chavesProduto, Guid? clienteID, Guid? vendedorID, Guid? filialID, Guid? campanhaCRMID, Guid? produtoID, bool? indicaVendedor, bool? indicaFilial, bool? indicaCampanhaCRM, bool? indicaProduto, string sortExpression, int skip, int take)
        {
            data.FeedbackConsumidor dao = new data.FeedbackConsumidor() { Credentials = this.Credentials };
            return dao.GetAll(chaves, chavesVendedor, chavesFilial, chavesCampanhaCRM, chavesProduto, clienteID, vendedorID, filialID, campanhaCRMID, produtoID, indicaVendedor, indicaFilial, indicaCampanhaCRM, indicaProduto, sortExpression, skip, take);
        }

        /// <summary>
        /// Give the same fourteen arguments as the list call so the count matches what the pages
        /// show.
        /// </summary>
        public int Count(string chaves, string chavesVendedor, string chavesFilial, string chavesCampanhaCRM, string chavesProduto, Guid? clienteID, Guid? vendedorID, Guid? filialID, Guid? campanhaCRMID, Guid? produtoID, bool? indicaVendedor, bool? indicaFilial, bool? indicaCampanhaCRM, bool? indicaProduto)
        {
            data.FeedbackConsumidor dao = new data.FeedbackConsumidor() { Credentials = this.Credentials };
            return dao.Count(chaves, chavesVendedor, chavesFilial, chavesCampanhaCRM, chavesProduto, clienteID, vendedorID, filialID, campanhaCRMID, produtoID, indicaVendedor, indicaFilial, indicaCampanhaCRM, indicaProduto);
        }

        /// <summary>
        /// No validation before saving. Use the returned entity, which is whatever the data layer
        /// gives back.
        /// </summary>
        public entities.FeedbackConsumidor Save(entities.FeedbackConsumidor item)
        {
            data.FeedbackConsumidor dao = new data.FeedbackConsumidor() { Credentials = this.Credentials };
            return dao.Save(item);
        }

        /// <summary>
        /// Deletion by id goes straight to the data layer with no check that the record exists.
        /// </summary>
        public void Delete(Guid id)
        {
            data.FeedbackConsumidor dao = new data.FeedbackConsumidor() { Credentials = this.Credentials };
            dao.Delete(id);
        }
    }
}
