/*
 * Every method of this business class for romaneio positions forwards to the
 * data.Romaneio.ItemRomaneio.PosicaoRomaneio store, with no validation and no recalculation.
 * Saving or deleting a position here does not update the owning item's Quantidade; only
 * ItemRomaneio.Save recomputes that. The class usually receives the data object of the
 * ItemRomaneio that creates it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.data;
using ralmelio.entities;

namespace ralmelio.biz
{
    public class PosicaoRomaneio : Base
    {
      
        /// <summary>
        /// Writes to the same three data levels as the item and romaneio classes, so a shared data
        /// object ends up with one value.
        /// </summary>
        public override Guid Credentials
        {
            get => _data.Credentials;
            set
            {
                _data.Credentials = value;
                _data.ItemRomaneio.Credentials = value;
                _data.ItemRomaneio.PosicaoRomaneio.Credentials = value;
            }
        }

      
        #region [ Initializers ]

        /// <summary>
        /// When built by ItemRomaneio, this is the same instance that class holds, not a copy.
        /// </summary>
        private data.Romaneio _data;

        public PosicaoRomaneio(data.Romaneio data)
        {
            _data = data;
        }

        public PosicaoRomaneio()
            : this(new data.Romaneio())
        {
        }

        #endregion

        #region [ Methods ]

        public entities.PosicaoRomaneio Get(Guid id)
        {
            var item = _data.ItemRomaneio.PosicaoRomaneio.Get(id);
          
            return item;
        }

        /// <summary>
        /// Overloads without range filters pass null for filtroDe and filtroAte.
        /// </summary>
        public List<entities.PosicaoRomaneio> GetAll(entities.PosicaoRomaneio filtro)
        {
            return GetAll(filtro, null, null);
        }

        public List<entities.PosicaoRomaneio> GetAll(entities.PosicaoRomaneio filtro, string sortExpression, int skip, int take)
        {
            return GetAll(filtro, null, null, sortExpression, skip, take);
        }

        public int Count(entities.PosicaoRomaneio filtro)
        {
            return Count(filtro, null, null);
        }

        public List<entities.PosicaoRomaneio> GetAll(entities.PosicaoRomaneio filtro, entities.PosicaoRomaneio filtroDe, entities.PosicaoRomaneio filtroAte)
        {
            var items = _data.ItemRomaneio.PosicaoRomaneio.GetAll(filtro, filtroDe, filtroAte);
            return items;
        }

        public List<entities.PosicaoRomaneio> GetAll(entities.PosicaoRomaneio filtro, entities.PosicaoRomaneio filtroDe, entities.PosicaoRomaneio filtroAte, string sortExpression, int skip, int take)
        {
            var items = _data.ItemRomaneio.PosicaoRomaneio.GetAll(filtro, filtroDe, filtroAte, sortExpression, skip, take);
            return items;
        }

        public int Count(entities.PosicaoRomaneio filtro, entities.PosicaoRomaneio filtroDe, entities.PosicaoRomaneio filtroAte)
        {
            var count = _data.ItemRomaneio.PosicaoRomaneio.Count(filtro, filtroDe, filtroAte);
            return count;
        }
        /// <summary>
        /// Returns whatever object the data layer returns, not necessarily the argument.
        /// </summary>
        public entities.PosicaoRomaneio Save(entities.PosicaoRomaneio item)
        {
            item = _data.ItemRomaneio.PosicaoRomaneio.Save(item);
            return item;
        }

        public void Delete(Guid id)
        {
            // Removes only the position; the item's stored quantity is left as it was.
            _data.ItemRomaneio.PosicaoRomaneio.Delete(id);
        }

        #endregion

    }

  
 }
