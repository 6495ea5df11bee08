/*
 * Business layer for basic variants that forwards each read, count, save and delete to a
 * data.VarianteBasica store. Each method creates a fresh store and passes it the Credentials
 * inherited from Base. Prepare holds the only business rules (a name and a type with a non-empty
 * ID). Save does not call Prepare, so those checks run only when a caller invokes Prepare before
 * Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.biz
{
    public class VarianteBasica : Base
    {
        #region Methods

        public entities.VarianteBasica Get(Guid id)
        {
            // A new store per call means no state is shared between calls apart from the
            // Credentials copied in here.
            var lData = new data.VarianteBasica { Credentials = Credentials };
            return lData.Get(id);
        }

        public List<entities.VarianteBasica> GetAll()
        {
            var lData = new data.VarianteBasica { Credentials = Credentials };
            return lData.GetAll();
        }

        public List<entities.VarianteBasica> GetAll(string sortExpression, int skip, int take)
        {
            var lData = new data.VarianteBasica { Credentials = Credentials };
            return lData.GetAll(sortExpression, skip, take);
        }

        public Int32 Count()
        {
            var lData = new data.VarianteBasica { Credentials = Credentials };
            return lData.Count();
        }

        /// <summary>
        /// The key and active-flag filter are passed through unchanged; a null ativo is handed to
        /// the store as is.
        /// </summary>
        public List<entities.VarianteBasica> GetAll(String chave, bool? ativo)
        {
            var lData = new data.VarianteBasica { Credentials = Credentials };
            return lData.GetAll(chave, ativo);
        }

        public List<entities.VarianteBasica> GetAll(String chave, bool? ativo, String sortExpression, Int32 skip, Int32 take)
        {
            var lData = new data.VarianteBasica { Credentials = Credentials };
            return lData.GetAll(chave, ativo, sortExpression, skip, take);
        }

        public Int32 Count(String chave, bool? ativo)
        {
            var lData = new data.VarianteBasica { Credentials = Credentials };
            return lData.Count(chave, ativo);
        }

        /// <summary>
        /// Throws BusinessException when the name is null or empty, or when the type is missing or
        /// has an empty Guid. Otherwise it returns the same instance unchanged.
        /// </summary>
        public entities.VarianteBasica Prepare(entities.VarianteBasica item)
        {
            if (string.IsNullOrEmpty(item.Nome))
                throw new BusinessException("O nome da variante básica deve ser preenchido.");

            if (item.Tipo == null || item.Tipo.ID == Guid.Empty)
                throw new BusinessException("O tipo variante básica deve ser definido.");

            return item;
        }

        /// <summary>
        /// The store's Save result replaces the caller's item, so callers should use the returned
        /// instance.
        /// </summary>
        public entities.VarianteBasica Save(entities.VarianteBasica item)
        {
            var lData = new data.VarianteBasica { Credentials = Credentials };
            item = lData.Save(item);
            return item;
        }

        public void Delete(Guid id)
        {
            var lData = new data.VarianteBasica { Credentials = Credentials };
            lData.Delete(id);
        }

        #endregion
    }
}
