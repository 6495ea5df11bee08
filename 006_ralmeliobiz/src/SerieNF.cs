using System;
using System.Collections.Generic;

namespace ralmelio.biz
{
	/// <summary>
    /// Provê acesso a lógica de regra de negócio da SerieNF.
	/// </summary>
	public class SerieNF : Base
	{		
		/// <summary>
        /// Recupera um objeto do tipo SerieNF a partir de sua chave.
		/// </summary>
		/// <param name="id">A chave do objeto a ser retornado.</param>
		public ralmelio.entities.SerieNF Get(Guid id)
		{
			// Each call builds a new data-layer object and gives it this instance's credentials,
			// so the query runs under the caller's identity.
			var data = new ralmelio.data.SerieNF() { Credentials = this.Credentials };
			return data.Get(id);
		}		

       	public List<ralmelio.entities.SerieNF> GetAll()
        {
			var data = new ralmelio.data.SerieNF() { Credentials = this.Credentials };
			return data.GetAll();
        }		

		/// <summary>
		/// The skip and take values page the result, and sortExpression goes to the data layer
		/// unchanged.
		/// </summary>
		public List<ralmelio.entities.SerieNF> GetAll(string sortExpression, int skip, int take)
        {
			var data = new ralmelio.data.SerieNF() { Credentials = this.Credentials };
			return data.GetAll(sortExpression, skip, take);
        }

        public int Count() {
			var data = new ralmelio.data.SerieNF() { Credentials = this.Credentials };
			return data.Count();
		}
        /// <summary>
        /// The search key chave and the nullable ativo flag are passed to the data layer as given.
        /// </summary>
        public List<ralmelio.entities.SerieNF> GetAll(string chave, bool? ativo)
        {
            var data = new ralmelio.data.SerieNF
                                {
                                    Credentials = this.Credentials
                                };
            return data.GetAll(chave, ativo);
        }
        public List<ralmelio.entities.SerieNF> GetAll(string chave, bool? ativo, string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.SerieNF
            {
                Credentials = this.Credentials
            };
            return data.GetAll(chave, ativo, sortExpression, skip, take);
        }

        /// <summary>
        /// This overload also passes filtro, which carries field criteria on top of chave and
        /// ativo.
        /// </summary>
        public List<ralmelio.entities.SerieNF> GetAll(string chave, bool? ativo, string sortExpression, int skip, int take, ralmelio.entities.SerieNF filtro)
        {
            var data = new ralmelio.data.SerieNF
            {
                Credentials = this.Credentials
            };
            return data.GetAll(chave, ativo, sortExpression, skip, take, filtro);
        }

        /// <summary>
        /// It takes the same chave and ativo as the unpaged GetAll, so the total matches the rows
        /// that query lists.
        /// </summary>
        public int Count(string chave, bool? ativo)
        {
            var data = new ralmelio.data.SerieNF
            {
                Credentials = this.Credentials
            };
            return data.Count(chave, ativo);
        }

		/// <summary>
		/// Checks required fields and throws BusinessException with a user-facing message at the
		/// first rule broken. It returns the same item.
		/// </summary>
		public ralmelio.entities.SerieNF Prepare(ralmelio.entities.SerieNF item)
		{
			// A name made only of spaces counts as empty.
			if (string.IsNullOrWhiteSpace(item.Nome)) throw new BusinessException("O nome da serie NF deve ser preenchido.");
			// A null Especie fails this check. So does one whose ID ToNullIfEmpty turns into no
			// value.
			if (item.Especie == null || !item.Especie.ID.ToNullIfEmpty().HasValue) throw new BusinessException("A especie da serie NF deve ser preenchido.");
			return item;
		}

		/// <summary>
        /// Insere/Atualiza um objeto do tipo SerieNF na base de dados.
		/// </summary>
		/// <param name="item">Objeto do tipo a ser persistido no repositório de dados.</param>	
		public ralmelio.entities.SerieNF Save(ralmelio.entities.SerieNF item)
		{
			var data = new ralmelio.data.SerieNF() { Credentials = this.Credentials };
			// Prepare runs before data.Save, so an item that fails its checks throws before
			// anything reaches the data layer.
			item = this.Prepare(item);
			return data.Save(item);
		}
		/// <summary>
        /// Exclui um registro do tipo SerieNF da base de dados a partir de sua chave.
		/// </summary>
		/// <param name="id">A chave do objeto a ser deletado.</param>		
		public void Delete(Guid id)
		{
			var data = new ralmelio.data.SerieNF() { Credentials = this.Credentials };
			data.Delete(id);
		}		
	}
}
