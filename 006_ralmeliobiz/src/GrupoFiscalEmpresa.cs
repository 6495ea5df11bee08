using System;
using System.Collections.Generic;

namespace ralmelio.biz
{
	/// <summary>
    /// Provê acesso a lógica de regra de negócio da GrupoFiscalEmpresa.
	/// </summary>
	public class GrupoFiscalEmpresa : Base
	{		
		/// <summary>
        /// Recupera um objeto do tipo GrupoFiscalEmpresa a partir de sua chave.
		/// </summary>
		/// <param name="id">A chave do objeto a ser retornado.</param>
		public ralmelio.entities.GrupoFiscalEmpresa Get(Guid id)
		{
			// Each call builds a new data-layer object and gives it this instance's credentials,
			// so the query runs under the caller's identity.
			var data = new ralmelio.data.GrupoFiscalEmpresa() { Credentials = this.Credentials };
			return data.Get(id);
		}		


        /// <summary>
        /// Recupera uma lista de objetos do tipo GrupoFiscalEmpresa apartir de uma chave de busca (opcional) e um filtro (opcional).
        /// </summary>
        /// <param name="chaves">Chave de busca para filtrar os resultados.</param>		
		public List<ralmelio.entities.GrupoFiscalEmpresa> GetAll(string chaves, ralmelio.entities.GrupoFiscalEmpresa filtro) {
			// Passes null for filtroDe, filtroAte and filtroEm, so only chaves and filtro reach
			// the data layer as criteria.
			return this.GetAll(chaves, filtro, null, null, null);
		}

        public List<ralmelio.entities.GrupoFiscalEmpresa> GetAll(string chaves, ralmelio.entities.GrupoFiscalEmpresa filtro, string sortExpression, Int32 skip, Int32 take)
        {
            // It is the paged form of the two-filter overload and also passes null for the three
            // extra filters.
            return this.GetAll(chaves, filtro, null, null, null, sortExpression, skip, take);
        }

        public int Count(string chaves, ralmelio.entities.GrupoFiscalEmpresa filtro)
        {
            // Uses the same nulls as the two-filter GetAll, so its total matches that list before
            // paging.
            return this.Count(chaves, filtro, null, null, null);
        }

		
        public List<ralmelio.entities.GrupoFiscalEmpresa> GetAll(string chaves, ralmelio.entities.GrupoFiscalEmpresa filtro, ralmelio.entities.GrupoFiscalEmpresa filtroDe, ralmelio.entities.GrupoFiscalEmpresa filtroAte, List<ralmelio.entities.GrupoFiscalEmpresa> filtroEm)
        {
            // Builds a data-layer object that carries the caller's credentials, and hands it all
            // five filter arguments unchanged.
            var data = new ralmelio.data.GrupoFiscalEmpresa() { Credentials = this.Credentials };
            return data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
        }

        public List<ralmelio.entities.GrupoFiscalEmpresa> GetAll(string chaves, ralmelio.entities.GrupoFiscalEmpresa filtro, ralmelio.entities.GrupoFiscalEmpresa filtroDe, ralmelio.entities.GrupoFiscalEmpresa filtroAte, List<ralmelio.entities.GrupoFiscalEmpresa> filtroEm, string sortExpression, Int32 skip, Int32 take)
        {
            var data = new ralmelio.data.GrupoFiscalEmpresa() { Credentials = this.Credentials };
            return data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);
        }

        /// <summary>
        /// Takes the same five filters as GetAll, so the total matches the rows listed before
        /// paging.
        /// </summary>
        public int Count(string chaves, ralmelio.entities.GrupoFiscalEmpresa filtro, ralmelio.entities.GrupoFiscalEmpresa filtroDe, ralmelio.entities.GrupoFiscalEmpresa filtroAte, List<ralmelio.entities.GrupoFiscalEmpresa> filtroEm)
        {
            var data = new ralmelio.data.GrupoFiscalEmpresa() { Credentials = this.Credentials };
            return data.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);
        }

	}
}
