using System;

namespace ralmelio.biz
{

	/// <summary>
	/// Classe de regras de negocio para Tipos de Cliente - existente apenas nessa caminho.
	/// </summary>
	public class TipoClienteOperacao : Base
	{ 
		/// <summary>
		/// All calls go through the TipoClienteOperacao accessor of this shared data object, so the
		/// caller's credentials must already be set on it; this class never assigns Credentials
		/// itself.
		/// </summary>
		private ralmelio.data.OperacaoVenda _data;
		public TipoClienteOperacao(ralmelio.data.OperacaoVenda data)
		{
			_data = data;
		}

                /// <summary>
                /// The parameterless form builds its own data object, which is not shared with any
                /// other business class.
                /// </summary>
                public TipoClienteOperacao() :this(new ralmelio.data.OperacaoVenda())
                {
		}

		/// <summary>
		/// Recupera um(a) TipoClienteOperacao pela chave.
		/// </summary>
		public ralmelio.entities.TipoClienteOperacao Get(System.Guid id)
		{
            ralmelio.entities.TipoClienteOperacao item = _data.TipoClienteOperacao.Get(id);
			return item; 
		}

		/// <summary>
		/// Recupera uma lista de TipoClienteOperacao.
		/// </summary>
		public System.Collections.Generic.List<ralmelio.entities.TipoClienteOperacao> GetAll(ralmelio.entities.TipoClienteOperacao filtro)
		{
			// Passing null for filtroDe, filtroAte and filtroEm leaves the filter entity as the
			// only criterion.
			return GetAll(filtro, null, null, null);
		}

		/// <summary>
		/// Recupera uma lista de TipoClienteOperacao ordenada e paginada.
		/// </summary>
		public System.Collections.Generic.List<ralmelio.entities.TipoClienteOperacao> GetAll(ralmelio.entities.TipoClienteOperacao filtro, string sortExpression, int skip, int take)
		{
			// Skip and take go to the data layer as given, with no check here; for example skip 20
			// and take 10 would ask for the third page of ten.
			return GetAll(filtro, null, null, null, sortExpression, skip, take);
		}

		/// <summary>
		/// Recupera a contagem de uma lista de TipoClienteOperacao.
		/// </summary>
		public int Count(ralmelio.entities.TipoClienteOperacao filtro)
		{
			return Count(filtro, null, null, null);
		}
	
        
		/// <summary>
		/// Recupera uma lista de TipoClienteOperacao com parametros extendidos.
		/// </summary>
        public System.Collections.Generic.List<ralmelio.entities.TipoClienteOperacao> GetAll(ralmelio.entities.TipoClienteOperacao filtro, ralmelio.entities.TipoClienteOperacao filtroDe, ralmelio.entities.TipoClienteOperacao filtroAte, System.Collections.Generic.List<ralmelio.entities.TipoClienteOperacao> filtroEm)
        {
            // The result comes straight from the data layer, so an empty list or null is returned
            // exactly as that layer gives it.
            System.Collections.Generic.List<ralmelio.entities.TipoClienteOperacao> itens = _data.TipoClienteOperacao.GetAll(filtro, filtroDe, filtroAte, filtroEm);
            return itens;
        }
        
        /// <summary>
        /// Recupera uma lista de TipoClienteOperacao ordenada e paginada com parametros extendidos.
        /// </summary>
        public System.Collections.Generic.List<ralmelio.entities.TipoClienteOperacao> GetAll(ralmelio.entities.TipoClienteOperacao filtro, ralmelio.entities.TipoClienteOperacao filtroDe, ralmelio.entities.TipoClienteOperacao filtroAte, System.Collections.Generic.List<ralmelio.entities.TipoClienteOperacao> filtroEm, string sortExpression, int skip, int take)
        {
            System.Collections.Generic.List<ralmelio.entities.TipoClienteOperacao> itens = _data.TipoClienteOperacao.GetAll(filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);
            return itens;
        }

        /// <summary>
        /// Recupera a contagem de uma lista de TipoClienteOperacao com parametros extendidos.
        /// </summary>
        public int Count(ralmelio.entities.TipoClienteOperacao filtro, ralmelio.entities.TipoClienteOperacao filtroDe, ralmelio.entities.TipoClienteOperacao filtroAte, System.Collections.Generic.List<ralmelio.entities.TipoClienteOperacao> filtroEm)
        {
            int count = _data.TipoClienteOperacao.Count(filtro, filtroDe, filtroAte, filtroEm);
			return count;
		}

		/// <summary>
		/// Grava os dados do(a) TipoClienteOperacao no objeto pai.
		/// </summary>
		public ralmelio.entities.OperacaoVenda PrepareNew(ralmelio.entities.OperacaoVenda item)
		{

     
            // A null list on the parent is replaced first, so Add never runs on null and any
            // entries already there are kept.
            item.TiposCliente = item.TiposCliente ?? new System.Collections.Generic.List<ralmelio.entities.TipoClienteOperacao>();
            // Each call adds one more blank entry, so calling it twice leaves two new entries on
            // the parent.
            item.TiposCliente.Add(new ralmelio.entities.TipoClienteOperacao
            {
                TipoCliente = new ralmelio.entities.TipoCliente(),
                Deleted = false,
                OperacaoVenda = new ralmelio.entities.OperacaoVenda
                {
                    ID = item.ID,
                    Codigo = item.Codigo,
				    Nome = item.Nome
                },
                PercentualDesconto = 0.0f
            });

			return item; 
		}

		/// <summary>
		/// Grava os dados do(a) TipoClienteOperacao antes da preparação para gravar.
		/// </summary>
		public ralmelio.entities.TipoClienteOperacao Prepare(ralmelio.entities.TipoClienteOperacao item)
		{
			// Save always calls this hook, so per-item rules added here run before every write.
			return item;
		}

		/// <summary>
		/// Grava os dados do(a) TipoClienteOperacao.
		/// </summary>
		public ralmelio.entities.TipoClienteOperacao Save(ralmelio.entities.TipoClienteOperacao item)
		{
			// prepara
			item = Prepare(item);

			// grava
            item = _data.TipoClienteOperacao.Save(item);

			return item;
		}

		/// <summary>
		/// Apaga o(a) TipoClienteOperacao.
		/// </summary>
		public void Delete(System.Guid id)
		{
			// Deletion is by key only; the parent list is not touched here.
			_data.TipoClienteOperacao.Delete(id);
		}
	}
}
