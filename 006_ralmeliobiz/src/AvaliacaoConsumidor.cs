/*
 * Exposes consumer evaluations by forwarding reads, counts and deletes to a single
 * data.AvaliacaoConsumidor object, and adds validation only on the write path. Save runs its
 * checks in a fixed order: the argument, the customer, the evaluation value, the duplicate
 * identifier, then the kind-specific visitor. Only after all of them pass does it hand the item to
 * the data layer, so a rejected item is never persisted. ValidaAvaliacaoVisitor holds no state,
 * and a new one is created for each Save.
 */
using ralmelio.data;
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace ralmelio.biz {
    public class AvaliacaoConsumidor: Base {

        #region Constructors
        /// <summary>
        /// Data-access object used by every method, either supplied by the caller or created by the
        /// parameterless constructor.
        /// </summary>
        private data.AvaliacaoConsumidor _data;
        
        public AvaliacaoConsumidor(data.AvaliacaoConsumidor data) {
            _data = data;
        }

        public AvaliacaoConsumidor() : this(new data.AvaliacaoConsumidor()) { }

        #endregion

        #region Reader Methods

        #region Fill Entity Methods
        public entities.AvaliacaoConsumidor Get(Guid id) {

            entities.AvaliacaoConsumidor _item = _data.Get(id);
            
            return _item;
        }
        #endregion

        #region Fill List Methods

        public List<entities.AvaliacaoConsumidor> GetAll() {

            List<entities.AvaliacaoConsumidor> _list = _data.GetAll();

            return _list;
        }

        public List<entities.AvaliacaoConsumidor> GetAll(string sortExpression, int skip, int take) {

            List<entities.AvaliacaoConsumidor> _list = _data.GetAll(sortExpression, skip, take);

            return _list;
        }

        public int Count() {

            int _count = _data.Count();

            return _count;
        }

        /// <summary>
        /// The nullable filters are forwarded unchanged, and the data layer decides how a null
        /// filter is treated. Count takes the same six filters, so it can be paired with the paged
        /// overload to give a total for paging.
        /// </summary>
        public List<entities.AvaliacaoConsumidor> GetAll(Guid? clienteID, Guid? vendedorID, Guid? filialID, Guid? campanhaCRMID, Guid? produtoID, Avaliacao? avaliacao) {
                       
            return _data.GetAll(clienteID, vendedorID, filialID, campanhaCRMID, produtoID, avaliacao);
        }

        public List<entities.AvaliacaoConsumidor> GetAll(Guid? clienteID, Guid? vendedorID, Guid? filialID, Guid? campanhaCRMID, Guid? produtoID, Avaliacao? avaliacao, string sortExpression, int skip, int take) {
                       
            return _data.GetAll(clienteID, vendedorID, filialID, campanhaCRMID, produtoID, avaliacao, sortExpression, skip, take);
        }

        public int Count(Guid? clienteID, Guid? vendedorID, Guid? filialID, Guid? campanhaCRMID, Guid? produtoID, Avaliacao? avaliacao) {
                       
            int _count = _data.Count(clienteID, vendedorID, filialID, campanhaCRMID, produtoID, avaliacao);

            return _count;
        }

        #endregion

        #endregion

        #region Writer Methods

        public entities.AvaliacaoConsumidor Save(entities.AvaliacaoConsumidor item) {
            if (item == null)
                throw new ArgumentNullException(nameof(item));

            if (item.Cliente == null)
                throw new BusinessException("Avaliação não possui cliente");

            if (item.Avaliacao == null)
                throw new BusinessException("Avaliação inválida");

            // An empty ID skips the lookup. Any non-empty ID that Get already finds is rejected,
            // so Save only accepts evaluations that are not yet stored, and passing an existing
            // one throws instead of updating it.
            if(item.ID != Guid.Empty) {
                var _avaliaca = Get(item.ID);
                if(_avaliaca != null)
                    throw new BusinessException(String.Format("Avalidação com identificador {0} já existe", _avaliaca.ID));
            }

            // Each visit overload requires the reference that belongs to one evaluation kind
            // (campaign, product, branch or seller) and throws BusinessException when it is null.
            var _validaAvaliacaoVisitor = new ValidaAvaliacaoVisitor();
            item.Accept(_validaAvaliacaoVisitor);

            item = _data.Save(item);

            return item;
        }

        /// <summary>
        /// Forwarded without any check, since no validation runs on delete.
        /// </summary>
        public void Delete(Guid id) {
            _data.Delete(id);
        }

        #endregion

    }

    /// <summary>
    /// Each overload tests a single reference and throws BusinessException when it is null; when
    /// the reference is set, the item passes unchanged.
    /// </summary>
    internal class ValidaAvaliacaoVisitor : IAvaliacaoConsumidorVisitor {
        public void visit(AvaliacaoCampanhaCRM avaliacao) {
            if (avaliacao.CampanhaCRM == null)
                throw new BusinessException("Campanha da avaliação não informada.");
        }

        public void visit(AvaliacaoProduto avaliacao) {
            if (avaliacao.Produto == null)
                throw new BusinessException("Produto da avaliação não informada.");
        }

        public void visit(AvaliacaoFilial avaliacao) {
            if (avaliacao.Filial == null)
                throw new BusinessException("Filial da avaliação não informada.");
        }

        public void visit(AvaliacaoVendedor avaliacao) {
            if (avaliacao.Vendedor == null)
                throw new BusinessException("Vendedor da avaliação não informada.");
        }
    }
}
