using System;

namespace ralmelio.biz
{

	/// <summary>
	/// Classe de regras de negocio para Pagamentos - existente apenas nesse caminho.
	/// </summary>
	public class PagamentoPedidoVarejo : Base
	{ 
		/// <summary>
		/// Payments share the order data object; calls go through its PagamentoPedidoVarejo
		/// accessor, which the PedidoVarejo Credentials setter fills.
		/// </summary>
		private ralmelio.data.PedidoVarejo _data;
		public PagamentoPedidoVarejo(ralmelio.data.PedidoVarejo data)
		{
			_data = data;
		}

        /// <summary>
        /// On its own this builds a new data object, not linked to any order's credentials.
        /// </summary>
        public PagamentoPedidoVarejo() :this(new ralmelio.data.PedidoVarejo())    
        {
		}

		/// <summary>
		/// Recupera uma lista de PagamentoPedidoVarejo.
		/// </summary>
		public System.Collections.Generic.List<ralmelio.entities.PagamentoPedidoVarejo> GetAll(ralmelio.entities.PagamentoPedidoVarejo filtro)
		{
			return GetAll(filtro, null, null);
		}

		/// <summary>
		/// Recupera uma lista de PagamentoPedidoVarejo ordenada e paginada.
		/// </summary>
		public System.Collections.Generic.List<ralmelio.entities.PagamentoPedidoVarejo> GetAll(string chaves, ralmelio.entities.PagamentoPedidoVarejo filtro, string sortExpression, int skip, int take)
		{
			// The chaves argument is dropped; only the filter, sort and paging are passed on.
			return GetAll(filtro, null, null, sortExpression, skip, take);
		}

		/// <summary>
		/// Recupera a contagem de uma lista de PagamentoPedidoVarejo.
		/// </summary>
		public int Count(ralmelio.entities.PagamentoPedidoVarejo filtro)
		{
			// Null range filters leave the filter entity as the only criterion, usually the parent
			// order.
			return Count(filtro, null, null);
		}
	
        
		/// <summary>
		/// Recupera uma lista de PagamentoPedidoVarejo com parametros extendidos.
		/// </summary>
        public System.Collections.Generic.List<ralmelio.entities.PagamentoPedidoVarejo> GetAll(ralmelio.entities.PagamentoPedidoVarejo filtro, ralmelio.entities.PagamentoPedidoVarejo filtroDe, ralmelio.entities.PagamentoPedidoVarejo filtroAte)
        {
            System.Collections.Generic.List<ralmelio.entities.PagamentoPedidoVarejo> itens = _data.PagamentoPedidoVarejo.GetAll(filtro, filtroDe, filtroAte);
            return itens;
        }
        
        /// <summary>
        /// Recupera uma lista de PagamentoPedidoVarejo ordenada e paginada com parametros extendidos.
        /// </summary>
        public System.Collections.Generic.List<ralmelio.entities.PagamentoPedidoVarejo> GetAll(ralmelio.entities.PagamentoPedidoVarejo filtro, ralmelio.entities.PagamentoPedidoVarejo filtroDe, ralmelio.entities.PagamentoPedidoVarejo filtroAte, string sortExpression, int skip, int take)
        {
            System.Collections.Generic.List<ralmelio.entities.PagamentoPedidoVarejo> itens = _data.PagamentoPedidoVarejo.GetAll(filtro, filtroDe, filtroAte, sortExpression, skip, take);
            return itens;
        }

        /// <summary>
        /// Recupera a contagem de uma lista de PagamentoPedidoVarejo com parametros extendidos.
        /// </summary>
        public int Count(ralmelio.entities.PagamentoPedidoVarejo filtro, ralmelio.entities.PagamentoPedidoVarejo filtroDe, ralmelio.entities.PagamentoPedidoVarejo filtroAte)
        {
            int count = _data.PagamentoPedidoVarejo.Count(filtro, filtroDe, filtroAte);
			return count;
		}

		/// <summary>
		/// Grava os dados do(a) PagamentoPedidoVarejo no objeto pai.
		/// </summary>
		public ralmelio.entities.PedidoVarejo PrepareNew(ralmelio.entities.PedidoVarejo venda)
		{
            // The list is created when null, and entries already there are kept; each call adds
            // one payment.
            venda.Pagamentos = venda.Pagamentos ?? new System.Collections.Generic.List<ralmelio.entities.PagamentoPedidoVarejo>();
            venda.Pagamentos.Add(new ralmelio.entities.PagamentoPedidoVarejo
            {
                ID = System.Guid.NewGuid(),
                PedidoVarejo = new ralmelio.entities.PedidoVarejo
                {
                    ID = venda.ID,
                    Codigo = venda.Codigo
                }
            });
			return venda; 
		}

		/// <summary>
		/// Grava os dados do(a) PagamentoPedidoVarejo antes da preparação para gravar.
		/// </summary>
		public ralmelio.entities.PagamentoPedidoVarejo Prepare(ralmelio.entities.PagamentoPedidoVarejo item)
		{
			// This hook returns the item unchanged, but any rule added here will run on every
			// Save.
			return item;
		}

		/// <summary>
		/// Grava os dados do(a) PagamentoPedidoVarejo.
		/// </summary>
		public ralmelio.entities.PagamentoPedidoVarejo Save(ralmelio.entities.PagamentoPedidoVarejo item)
		{
			// prepara
			item = Prepare(item);

			// grava
            item = _data.PagamentoPedidoVarejo.Save(item);

			return item;
		}

		/// <summary>
		/// Apaga o(a) PagamentoPedidoVarejo.
		/// </summary>
		public void Delete(System.Guid id)
		{
			// Deletion is by payment ID; the order's Pagamentos list in memory is left as it is.
			_data.PagamentoPedidoVarejo.Delete(id);
		}
	}
}
