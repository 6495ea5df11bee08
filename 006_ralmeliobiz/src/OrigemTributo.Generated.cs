using System;

namespace ralmelio.biz
{

	/// <summary>
	/// Classe de regras de negocio para OrigemTributo.
	/// </summary>
	public class OrigemTributo : Base
	{ 
		/// <summary>
		/// Recupera um(a) OrigemTributo pela chave.
		/// </summary>
		public ralmelio.entities.OrigemTributo Get(System.Guid id)
		{
			// Each call makes a new data object and copies the credentials from Base onto it, so a
			// change to Credentials applies from the next call.
			ralmelio.data.OrigemTributo data = new ralmelio.data.OrigemTributo();
            data.Credentials = Credentials;
            ralmelio.entities.OrigemTributo item = data.Get(id);
			return item; 
		}

		/// <summary>
		/// Recupera uma lista de OrigemTributo.
		/// </summary>
		public System.Collections.Generic.List<ralmelio.entities.OrigemTributo> GetAll(string chaves, ralmelio.entities.OrigemTributo filtro)
		{
			// The chaves argument is passed through with the filter while the range and list
			// filters are null.
			System.Collections.Generic.List<ralmelio.entities.OrigemTributo> itens = GetAll(chaves, filtro, null, null, null);
			return itens;
		}

		/// <summary>
		/// Recupera uma lista de OrigemTributo ordenada e paginada.
		/// </summary>
		public System.Collections.Generic.List<ralmelio.entities.OrigemTributo> GetAll(string chaves, ralmelio.entities.OrigemTributo filtro, string sortExpression, int skip, int take)
		{
			// Sorting and paging are passed on as given; skip 0 and take 25 would ask for the
			// first 25 rows.
			System.Collections.Generic.List<ralmelio.entities.OrigemTributo> itens = GetAll(chaves, filtro, null, null, null, sortExpression, skip, take);
			return itens;
		}

		/// <summary>
		/// Recupera a contagem de uma lista de OrigemTributo.
		/// </summary>
		public int Count(string chaves, ralmelio.entities.OrigemTributo filtro)
		{
			// This count uses the same criteria as the list call, so paired with that call it
			// gives the total number of rows to page through.
			int count = Count(chaves, filtro, null, null, null);
			return count;
		}
	
        
		/// <summary>
		/// Recupera uma lista de OrigemTributo com parametros extendidos.
		/// </summary>
        public System.Collections.Generic.List<ralmelio.entities.OrigemTributo> GetAll(string chaves, ralmelio.entities.OrigemTributo filtro, ralmelio.entities.OrigemTributo filtroDe, ralmelio.entities.OrigemTributo filtroAte, System.Collections.Generic.List<ralmelio.entities.OrigemTributo> filtroEm)
        {
			ralmelio.data.OrigemTributo data = new ralmelio.data.OrigemTributo();
            data.Credentials = Credentials;

            // The credentials must be set before this call, because the data object is newly built
            // and has none of its own.
            System.Collections.Generic.List<ralmelio.entities.OrigemTributo> itens = data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            return itens;
        }
        
        /// <summary>
        /// Recupera uma lista de OrigemTributo ordenada e paginada com parametros extendidos.
        /// </summary>
        public System.Collections.Generic.List<ralmelio.entities.OrigemTributo> GetAll(string chaves, ralmelio.entities.OrigemTributo filtro, ralmelio.entities.OrigemTributo filtroDe, ralmelio.entities.OrigemTributo filtroAte, System.Collections.Generic.List<ralmelio.entities.OrigemTributo> filtroEm, string sortExpression, int skip, int take)
        {
			ralmelio.data.OrigemTributo data = new ralmelio.data.OrigemTributo();
            data.Credentials = Credentials;

            System.Collections.Generic.List<ralmelio.entities.OrigemTributo> itens = data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);
            return itens;
        }

        /// <summary>
        /// Recupera a contagem de uma lista de OrigemTributo com parametros extendidos.
        /// </summary>
        public int Count(string chaves, ralmelio.entities.OrigemTributo filtro, ralmelio.entities.OrigemTributo filtroDe, ralmelio.entities.OrigemTributo filtroAte, System.Collections.Generic.List<ralmelio.entities.OrigemTributo> filtroEm)
        {
			ralmelio.data.OrigemTributo data = new ralmelio.data.OrigemTributo();
            data.Credentials = Credentials;

            // An empty result gives whatever count the data layer returns; nothing is added or
            // adjusted here.
            int count = data.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);
			return count;
		}

	}
}
