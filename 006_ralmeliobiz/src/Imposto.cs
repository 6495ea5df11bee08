/*
 * Business-layer wrapper over the data-layer Imposto: every method creates a new data object,
 * copies this instance's Credentials into it and returns the data layer's answer without further
 * logic. Lookups come in three shapes: by key, the whole list, and a filtered list. The paged
 * GetAll and Count variants share their filter arguments.
 */
using System;
using System.Collections.Generic;

namespace ralmelio.biz
{
	/// <summary>
    /// Provê acesso a lógica de regra de negócio da Imposto.
	/// </summary>
	public class Imposto : Base
	{		
		/// <summary>
        /// Recupera um objeto do tipo Imposto a partir de sua chave.
		/// </summary>
		/// <param name="id">A chave do objeto a ser retornado.</param>
		public ralmelio.entities.Imposto Get(Guid id)
		{
			var data = new ralmelio.data.Imposto() { Credentials = this.Credentials };
			return data.Get(id);
		}		

       	public List<ralmelio.entities.Imposto> GetAll()
        {
			var data = new ralmelio.data.Imposto() { Credentials = this.Credentials };
			return data.GetAll();
        }		

		public List<ralmelio.entities.Imposto> GetAll(string sortExpression, int skip, int take)
        {
			var data = new ralmelio.data.Imposto() { Credentials = this.Credentials };
			return data.GetAll(sortExpression, skip, take);
        }

        public int Count() {
			var data = new ralmelio.data.Imposto() { Credentials = this.Credentials };
			return data.Count();
		}
        /// <summary>
        /// The filter consists of a free-text key, an example Imposto entity and a FaixaPercentuais
        /// value given as faixaAliquotaPadrao, and all three reach the data layer unchanged.
        /// </summary>
        public List<ralmelio.entities.Imposto> GetAll(string chave, ralmelio.entities.Imposto filtro, entities.FaixaPercentuais faixaAliquotaPadrao)
        {
            var data = new ralmelio.data.Imposto
                                {
                                    Credentials = this.Credentials
                                };
            return data.GetAll(chave, filtro, faixaAliquotaPadrao);
        }

        public List<ralmelio.entities.Imposto> GetAll(string chave, ralmelio.entities.Imposto filtro, entities.FaixaPercentuais faixaAliquotaPadrao, string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.Imposto
            {
                Credentials = this.Credentials
            };
            return data.GetAll(chave, filtro, faixaAliquotaPadrao, sortExpression, skip, take);
        }

        /// <summary>
        /// Call with the same three filters as the paged GetAll to obtain the total row count for
        /// pagination.
        /// </summary>
        public int Count(string chave, ralmelio.entities.Imposto filtro, entities.FaixaPercentuais faixaAliquotaPadrao)
        {
            var data = new ralmelio.data.Imposto
            {
                Credentials = this.Credentials
            };
            return data.Count(chave, filtro, faixaAliquotaPadrao);
        }
	}
}
