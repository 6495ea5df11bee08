/*
 * Business-layer access to financial subcategories, passing reads, counts, saves and deletes to
 * one data-layer object held in _data. Get loads a category and fills its Subcategorias list by
 * querying for records whose parent ID matches. PrepareNew builds an unsaved child entry in memory
 * under a parent and allows only two levels. Save runs Prepare before handing the item to the data
 * layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.data;

using ralmelio.entities;

namespace ralmelio.biz
{
    public class SubcategoriaFinanceira : Base
    {
        ralmelio.data.CategoriaFinanceira _data;

        /// <summary>
        /// Setting credentials also sets them on the data object that saves the subcategories.
        /// </summary>
        public override Guid Credentials
        {
            get => _data.Credentials;
            set => CategoriaFinanceira.SetCredentials(_data, value);
        }

        /// <summary>
        /// The given data object is kept as is and used by every method and by Credentials.
        /// </summary>
        public SubcategoriaFinanceira(ralmelio.data.CategoriaFinanceira data)
        {
            _data = data;
        }

        public SubcategoriaFinanceira()
            : this(new ralmelio.data.CategoriaFinanceira())
        {
        }

        public entities.CategoriaFinanceira Get(Guid id)
        {
            // A null result is returned unchanged and no subcategory query is made.
            var result = this._data.Get(id);

            if (result != null)
            {
                // The filter matches only on the parent's ID, so only direct children are loaded.
                result.Subcategorias = this._data.GetAll(null, new entities.CategoriaFinanceira() { CategoriaSuperior = new entities.CategoriaFinanceira() { ID = id } }, null, null, null);
            }

            return result;
        }

        public List<entities.CategoriaFinanceira> GetAll(string chaves, entities.CategoriaFinanceira filtro, entities.CategoriaFinanceira filtroDe, entities.CategoriaFinanceira filtroAte, List<entities.CategoriaFinanceira> filtroEm)
        {
            var result = this._data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm);

            return result;
        }
        public List<entities.CategoriaFinanceira> GetAll(string chaves, entities.CategoriaFinanceira filtro, entities.CategoriaFinanceira filtroDe, entities.CategoriaFinanceira filtroAte, List<entities.CategoriaFinanceira> filtroEm, string sortExpression, int skip, int take)
        {
            var result = this._data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);

            return result;
        }
        public int Count(string chaves, entities.CategoriaFinanceira filtro, entities.CategoriaFinanceira filtroDe, entities.CategoriaFinanceira filtroAte, List<entities.CategoriaFinanceira> filtroEm)
        {
            var result = this._data.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);

            return result;
        }

        public entities.CategoriaFinanceira PrepareNew(entities.CategoriaFinanceira categoriaSuperior)
        {
            if (categoriaSuperior == null)
                throw new BusinessException("Não é possível preparar um registro nulo.");

            // ToNullIfEmpty makes an empty Guid count as no parent, so only a parent that already
            // has a parent with a real ID is rejected.
            if (categoriaSuperior.CategoriaSuperior?.ID.ToNullIfEmpty().HasValue == true)
                throw new BusinessException("A categoria somente pode possuír apenas dois níveis de categorias financeiras.");

            // The parent becomes non-analytical because it now holds a child.
            categoriaSuperior.Subcategorias = categoriaSuperior.Subcategorias ?? new List<entities.CategoriaFinanceira>();
            categoriaSuperior.IndicaAnalitica = false;

            // The Count is read before Add runs, so a parent with Codigo "3" and two subcategories
            // gets a child coded "3.3".
            categoriaSuperior.Subcategorias.Add(new entities.CategoriaFinanceira()
            {
                ID = Guid.NewGuid(),
                Codigo = string.Format("{0}.{1}", categoriaSuperior.Codigo, (categoriaSuperior.Subcategorias.Count + 1)),
                Nome = string.Empty,
                CategoriaSuperior = new entities.CategoriaFinanceira()
                {
                    ID = categoriaSuperior.ID,
                    Codigo = categoriaSuperior.Codigo,
                    Nome = categoriaSuperior.Nome,
                },
                Tipo = categoriaSuperior.Tipo,
                IndicaAnalitica = true,
                Ativo = true
            });

            // The same parent object is returned with its list changed, and nothing is saved here.
            return categoriaSuperior;
        }

        public entities.CategoriaFinanceira Prepare(entities.CategoriaFinanceira item)
        {
            return item;
        }

        public entities.CategoriaFinanceira Save(entities.CategoriaFinanceira item)
        {
            // Prepare currently returns the item unchanged.
            item = this.Prepare(item);

            item = this._data.Save(item);

            return item;
        }

        public void Delete(Guid id)
        {
            this._data.Delete(id);
        }

    }
}
