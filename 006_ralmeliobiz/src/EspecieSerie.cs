using System;
using System.Collections.Generic;

namespace ralmelio.biz
{
	/// <summary>
    /// Provê acesso a lógica de regra de negócio da EspecieSerie.
	/// </summary>
	public class EspecieSerie : Base
	{		
		/// <summary>
        /// Recupera um objeto do tipo EspecieSerie a partir de sua chave.
		/// </summary>
		/// <param name="id">A chave do objeto a ser retornado.</param>
		public ralmelio.entities.EspecieSerie Get(Guid id)
		{
			// Each call builds a new data-layer object and gives it this instance's credentials,
			// so the query runs under the caller's identity.
			var data = new ralmelio.data.EspecieSerie() { Credentials = this.Credentials };
			return data.Get(id);
		}		

       	public List<ralmelio.entities.EspecieSerie> GetAll()
        {
			var data = new ralmelio.data.EspecieSerie() { Credentials = this.Credentials };
			return data.GetAll();
        }		

		/// <summary>
		/// The skip and take values page the result, and sortExpression goes to the data layer
		/// unchanged.
		/// </summary>
		public List<ralmelio.entities.EspecieSerie> GetAll(string sortExpression, int skip, int take)
        {
			var data = new ralmelio.data.EspecieSerie() { Credentials = this.Credentials };
			return data.GetAll(sortExpression, skip, take);
        }

        public int Count() {
			var data = new ralmelio.data.EspecieSerie() { Credentials = this.Credentials };
			return data.Count();
		}
        public List<ralmelio.entities.EspecieSerie> GetAll(string chave, bool? ativo)
        {
            var data = new ralmelio.data.EspecieSerie
                                {
                                    Credentials = this.Credentials
                                };
            return data.GetAll(chave, ativo);
        }
        public List<ralmelio.entities.EspecieSerie> GetAll(string chave, bool? ativo, string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.EspecieSerie
            {
                Credentials = this.Credentials
            };
            return data.GetAll(chave, ativo, sortExpression, skip, take);
        }
        /// <summary>
        /// It takes the same chave and ativo as the unpaged GetAll, so the total matches the rows
        /// that query lists.
        /// </summary>
        public int Count(string chave, bool? ativo)
        {
            var data = new ralmelio.data.EspecieSerie
            {
                Credentials = this.Credentials
            };
            return data.Count(chave, ativo);
        }
		/// <summary>
		/// Checks required fields and throws BusinessException with a user-facing message at the
		/// first rule broken. A value made only of spaces counts as empty.
		/// </summary>
		public ralmelio.entities.EspecieSerie Prepare(ralmelio.entities.EspecieSerie item)
		{
			if (string.IsNullOrWhiteSpace(item.Nome)) throw new BusinessException("O nome da especie serie deve ser preenchido.");
			// NumeroModeloFiscal is held as a string, so it is checked for blank text rather than
			// for zero.
			if (string.IsNullOrWhiteSpace(item.NumeroModeloFiscal)) throw new BusinessException("O numero do modelo fiscal da especie serie deve ser preenchido.");
			return item;
		}

		/// <summary>
        /// Insere/Atualiza um objeto do tipo EspecieSerie na base de dados.
		/// </summary>
		/// <param name="item">Objeto do tipo a ser persistido no repositório de dados.</param>	
		public ralmelio.entities.EspecieSerie Save(ralmelio.entities.EspecieSerie item)
		{
			var data = new ralmelio.data.EspecieSerie() { Credentials = this.Credentials };
			return data.Save(item);
		}
		/// <summary>
        /// Exclui um registro do tipo EspecieSerie da base de dados a partir de sua chave.
		/// </summary>
		/// <param name="id">A chave do objeto a ser deletado.</param>		
		public void Delete(Guid id)
		{
			var data = new ralmelio.data.EspecieSerie() { Credentials = this.Credentials };
			data.Delete(id);
		}		
	}
}
