using System;
using System.Collections.Generic;

namespace ralmelio.biz
{
	/// <summary>
    /// Provê acesso a lógica de regra de negócio da NaturezaOperacao.
	/// </summary>
	public class NaturezaOperacao : Base
	{		
		/// <summary>
        /// Recupera um objeto do tipo NaturezaOperacao a partir de sua chave.
		/// </summary>
		/// <param name="id">A chave do objeto a ser retornado.</param>
		public ralmelio.entities.NaturezaOperacao Get(Guid id)
		{
			// Each call builds a new data-layer object and gives it this instance's credentials,
			// so the query runs under the caller's identity.
			var data = new ralmelio.data.NaturezaOperacao() { Credentials = this.Credentials };
            var item = data.Get(id);
            // When the loaded item has a group with an ID, that group is replaced by a full load
            // through GrupoFiscalOperacao.Get. A missing group, or one without an ID, is left as
            // the data layer returned it.
            if ( item.GrupoFiscalOperacao?.ID.ToHasValue() ?? false ) item.GrupoFiscalOperacao = new GrupoFiscalOperacao().Get( item.GrupoFiscalOperacao.ID );
            return item;
		}		

       	public List<ralmelio.entities.NaturezaOperacao> GetAll()
        {
			var data = new ralmelio.data.NaturezaOperacao() { Credentials = this.Credentials };
			return data.GetAll();
        }		

		public List<ralmelio.entities.NaturezaOperacao> GetAll(string sortExpression, int skip, int take)
        {
			var data = new ralmelio.data.NaturezaOperacao() { Credentials = this.Credentials };
			return data.GetAll(sortExpression, skip, take);
        }

        public int Count() {
			var data = new ralmelio.data.NaturezaOperacao() { Credentials = this.Credentials };
			return data.Count();
		}
        /// <summary>
        /// The search key chave and the field filter filtro are passed to the data layer as given.
        /// </summary>
        public List<ralmelio.entities.NaturezaOperacao> GetAll(string chave, ralmelio.entities.NaturezaOperacao filtro)
        {
            var data = new ralmelio.data.NaturezaOperacao
                                {
                                    Credentials = this.Credentials
                                };
            return data.GetAll(chave, filtro);
        }

        public List<ralmelio.entities.NaturezaOperacao> GetAll(string chave, ralmelio.entities.NaturezaOperacao filtro, string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.NaturezaOperacao
            {
                Credentials = this.Credentials
            };
            return data.GetAll(chave, filtro, sortExpression, skip, take);
        }

        /// <summary>
        /// Takes the same chave and filtro as GetAll, so the total matches the rows listed before
        /// paging.
        /// </summary>
        public int Count(string chave, ralmelio.entities.NaturezaOperacao filtro)
        {
            var data = new ralmelio.data.NaturezaOperacao
            {
                Credentials = this.Credentials
            };
            return data.Count(chave, filtro);
        }
        /// <summary>
        /// Builds an unsaved record with defaults: a new Guid as ID, active, and the internal
        /// market. Nothing reaches the data layer here.
        /// </summary>
        public ralmelio.entities.NaturezaOperacao PrepareNew()
		{
			var item = 	new ralmelio.entities.NaturezaOperacao()
						{
							ID = Guid.NewGuid()
							,Ativo = true								
							,Mercado = ralmelio.entities.Mercado.MercadoInterno							
						};
			return item;
		}
		/// <summary>
		/// Returns the item as received, without changing it.
		/// </summary>
		public ralmelio.entities.NaturezaOperacao Prepare(ralmelio.entities.NaturezaOperacao item)
		{
			return item;
		}
		public void Validate(ralmelio.entities.NaturezaOperacao item)
		{
            // Throws BusinessException when Nome has no value.
            if ( !item.Nome.ToHasValue() ) throw new BusinessException("O nome da natureza deve ser preenchido.");
            // A null group is replaced by an empty one before the check, so a missing group and a
            // group without an ID fail with the same message.
            if ( !((item.GrupoFiscalOperacao ?? new entities.GrupoFiscalOperacao()).ID).ToHasValue() ) throw new BusinessException("O grupo fiscal de operação deve ser informado obrigatoriamente.");
		}
		/// <summary>
        /// Insere/Atualiza um objeto do tipo NaturezaOperacao na base de dados.
		/// </summary>
		/// <param name="item">Objeto do tipo a ser persistido no repositório de dados.</param>	
		public ralmelio.entities.NaturezaOperacao Save(ralmelio.entities.NaturezaOperacao item)
		{
			var data = new ralmelio.data.NaturezaOperacao() { Credentials = this.Credentials };
			
				// Validate runs first, so an invalid item throws before the data layer is called.
				this.Validate(item);				
				this.Prepare(item);

            // The object returned by the data layer replaces the argument and is what the caller
            // gets back.
            item = data.Save(item);
            return item;
		}
		/// <summary>
        /// Exclui um registro do tipo NaturezaOperacao da base de dados a partir de sua chave.
		/// </summary>
		/// <param name="id">A chave do objeto a ser deletado.</param>		
		public void Delete(Guid id)
		{
			var data = new ralmelio.data.NaturezaOperacao() { Credentials = this.Credentials };
			data.Delete(id);
		}		
	}
}
