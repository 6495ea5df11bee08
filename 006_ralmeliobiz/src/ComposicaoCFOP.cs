/*
 * Thin business-layer wrapper over the data-layer ComposicaoCFOP: each method builds a fresh data
 * object carrying this instance's Credentials and returns its result as is. There is no
 * parameterless GetAll, so listing always takes the full filter set: key text, an example entity,
 * from and to range entities, and a list of entities.
 */
using System;
using System.Collections.Generic;

namespace ralmelio.biz
{
	/// <summary>
    /// Provê acesso a lógica de regra de negócio da ComposicaoCFOP.
	/// </summary>
	public class ComposicaoCFOP : Base
	{		
		/// <summary>
        /// Recupera um objeto do tipo ComposicaoCFOP a partir de sua chave.
		/// </summary>
		/// <param name="id">A chave do objeto a ser retornado.</param>
		public ralmelio.entities.ComposicaoCFOP Get(Guid id)
		{
			var data = new ralmelio.data.ComposicaoCFOP() { Credentials = this.Credentials };
			return data.Get(id);
		}		

       public List<ralmelio.entities.ComposicaoCFOP> GetAll(string chaves, ralmelio.entities.ComposicaoCFOP filtro, ralmelio.entities.ComposicaoCFOP filtroDe, ralmelio.entities.ComposicaoCFOP filtroAte, List<ralmelio.entities.ComposicaoCFOP> filtroEm)
        {
            var data = new ralmelio.data.ComposicaoCFOP() { Credentials = this.Credentials };
            return data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
        }

        /// <summary>
        /// Takes the same filters as the overload above plus sort and paging values, all passed
        /// through unchanged. Count below accepts the identical filter set, so a caller can get the
        /// total for these pages with the same arguments.
        /// </summary>
        public List<ralmelio.entities.ComposicaoCFOP> GetAll(string chaves, ralmelio.entities.ComposicaoCFOP filtro, ralmelio.entities.ComposicaoCFOP filtroDe, ralmelio.entities.ComposicaoCFOP filtroAte, List<ralmelio.entities.ComposicaoCFOP> filtroEm, string sortExpression, Int32 skip, Int32 take)
        {
            var data = new ralmelio.data.ComposicaoCFOP() { Credentials = this.Credentials };
            return data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);
        }

        public int Count(string chaves, ralmelio.entities.ComposicaoCFOP filtro, ralmelio.entities.ComposicaoCFOP filtroDe, ralmelio.entities.ComposicaoCFOP filtroAte, List<ralmelio.entities.ComposicaoCFOP> filtroEm)
        {
            var data = new ralmelio.data.ComposicaoCFOP() { Credentials = this.Credentials };
            return data.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);
        }
	}
}
