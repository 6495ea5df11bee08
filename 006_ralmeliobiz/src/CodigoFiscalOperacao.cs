/*
 * Business-layer wrapper over the data-layer CodigoFiscalOperacao. Every method creates a new data
 * object, gives it this instance's Credentials from Base, and returns the data layer's result
 * unchanged, with no validation or caching here. The only state carried between calls is
 * Credentials, so it must be set before any call. The Count overloads take the same filter
 * arguments as the matching GetAll overloads, so a caller can pair them to page a filtered list.
 */
using System;
using System.Collections.Generic;

namespace ralmelio.biz
{
	/// <summary>
    /// Provê acesso a lógica de regra de negócio da CodigoFiscalOperacao.
	/// </summary>
	public class CodigoFiscalOperacao : Base
	{		
		/// <summary>
        /// Recupera um objeto do tipo CodigoFiscalOperacao a partir de sua chave.
		/// </summary>
		/// <param name="id">A chave do objeto a ser retornado.</param>
		public ralmelio.entities.CodigoFiscalOperacao Get(Guid id)
		{
			var data = new ralmelio.data.CodigoFiscalOperacao() { Credentials = this.Credentials };
			return data.Get(id);
		}		

       	public List<ralmelio.entities.CodigoFiscalOperacao> GetAll()
        {
			var data = new ralmelio.data.CodigoFiscalOperacao() { Credentials = this.Credentials };
			return data.GetAll();
        }		

		/// <summary>
		/// skip and take are forwarded exactly as given for paging, and no bounds checking is done
		/// at this layer.
		/// </summary>
		public List<ralmelio.entities.CodigoFiscalOperacao> GetAll(string sortExpression, int skip, int take)
        {
			var data = new ralmelio.data.CodigoFiscalOperacao() { Credentials = this.Credentials };
			return data.GetAll(sortExpression, skip, take);
        }

        public int Count() {
			var data = new ralmelio.data.CodigoFiscalOperacao() { Credentials = this.Credentials };
			return data.Count();
		}
        /// <summary>
        /// A null ativo or tipoMovimentacao is passed through untouched rather than being replaced
        /// with a default.
        /// </summary>
        public List<ralmelio.entities.CodigoFiscalOperacao> GetAll(string chave, bool? ativo, ralmelio.entities.IndicadorTipoMovimentacao? tipoMovimentacao) {
			var data = new ralmelio.data.CodigoFiscalOperacao() { Credentials = this.Credentials };
			return data.GetAll(chave, ativo, tipoMovimentacao);
		}
		
        public List<ralmelio.entities.CodigoFiscalOperacao> GetAll(string chave, bool? ativo, ralmelio.entities.IndicadorTipoMovimentacao? tipoMovimentacao, string sortExpression, Int32 skip, Int32 take)
        {
            var data = new ralmelio.data.CodigoFiscalOperacao() { Credentials = this.Credentials };
            return data.GetAll(chave, ativo, tipoMovimentacao, sortExpression, skip, take);
        }

		public int Count(string chave, bool? ativo, ralmelio.entities.IndicadorTipoMovimentacao? tipoMovimentacao) {
			var data = new ralmelio.data.CodigoFiscalOperacao() { Credentials = this.Credentials };
			return data.Count(chave, ativo, tipoMovimentacao);
		}
	}
}
