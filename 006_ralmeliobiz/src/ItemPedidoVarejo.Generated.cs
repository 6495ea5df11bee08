using System;

namespace ralmelio.biz
{

	/// <summary>
	/// Classe de regras de negocio para Itens de Pedido de Varejo - existente apenas no caminho Pedido > Itens
	/// </summary>
	public class ItemPedidoVarejo : Base
	{ 
		/// <summary>
		/// This is the order data object; item calls go through its ItemPedidoVarejo accessor, so
		/// they use whatever credentials the owning PedidoVarejo set on it.
		/// </summary>
		private ralmelio.data.PedidoVarejo _data;
		public ItemPedidoVarejo(ralmelio.data.PedidoVarejo data)
		{
			_data = data;
		}

        /// <summary>
        /// Used on its own, this builds a new data object, and the credentials set through
        /// PedidoVarejo do not reach it.
        /// </summary>
        public ItemPedidoVarejo() :this(new ralmelio.data.PedidoVarejo())    
        {
		}

		/// <summary>
		/// Recupera uma lista de ItemPedidoVarejo.
		/// </summary>
		public System.Collections.Generic.List<ralmelio.entities.ItemPedidoVarejo> GetAll(ralmelio.entities.ItemPedidoVarejo filtro)
		{
			return GetAll(filtro, null, null);
		}

		/// <summary>
		/// Recupera uma lista de ItemPedidoVarejo ordenada e paginada.
		/// </summary>
		public System.Collections.Generic.List<ralmelio.entities.ItemPedidoVarejo> GetAll(string chaves, ralmelio.entities.ItemPedidoVarejo filtro, string sortExpression, int skip, int take)
		{
			// The chaves argument is accepted but not passed on; only the filter, sort and paging
			// reach the data layer.
			return GetAll(filtro, null, null, sortExpression, skip, take);
		}

		/// <summary>
		/// Recupera a contagem de uma lista de ItemPedidoVarejo.
		/// </summary>
		public int Count(ralmelio.entities.ItemPedidoVarejo filtro)
		{
			return Count(filtro, null, null);
		}
	
        
		/// <summary>
		/// Recupera uma lista de ItemPedidoVarejo com parametros extendidos.
		/// </summary>
        public System.Collections.Generic.List<ralmelio.entities.ItemPedidoVarejo> GetAll(ralmelio.entities.ItemPedidoVarejo filtro, ralmelio.entities.ItemPedidoVarejo filtroDe, ralmelio.entities.ItemPedidoVarejo filtroAte)
        {
            System.Collections.Generic.List<ralmelio.entities.ItemPedidoVarejo> itens = _data.ItemPedidoVarejo.GetAll(filtro, filtroDe, filtroAte);
            return itens;
        }
        
        /// <summary>
        /// Recupera uma lista de ItemPedidoVarejo ordenada e paginada com parametros extendidos.
        /// </summary>
        public System.Collections.Generic.List<ralmelio.entities.ItemPedidoVarejo> GetAll(ralmelio.entities.ItemPedidoVarejo filtro, ralmelio.entities.ItemPedidoVarejo filtroDe, ralmelio.entities.ItemPedidoVarejo filtroAte, string sortExpression, int skip, int take)
        {
            System.Collections.Generic.List<ralmelio.entities.ItemPedidoVarejo> itens = _data.ItemPedidoVarejo.GetAll(filtro, filtroDe, filtroAte, sortExpression, skip, take);
            return itens;
        }

        /// <summary>
        /// Recupera a contagem de uma lista de ItemPedidoVarejo com parametros extendidos.
        /// </summary>
        public int Count(ralmelio.entities.ItemPedidoVarejo filtro, ralmelio.entities.ItemPedidoVarejo filtroDe, ralmelio.entities.ItemPedidoVarejo filtroAte)
        {
            int count = _data.ItemPedidoVarejo.Count(filtro, filtroDe, filtroAte);
			return count;
		}


		/// <summary>
		/// Grava os dados do(a) ItemPedidoVarejo no objeto pai.
		/// </summary>
		public ralmelio.entities.PedidoVarejo PrepareNew(ralmelio.entities.PedidoVarejo venda)
		{
            // A missing list is created first, so a new order with no items can still receive one.
            venda.Itens = venda.Itens ?? new System.Collections.Generic.List<ralmelio.entities.ItemPedidoVarejo>();
            venda.Itens.Add(new ralmelio.entities.ItemPedidoVarejo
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
		/// Grava os dados do(a) ItemPedidoVarejo antes da preparação para gravar.
		/// </summary>
		public ralmelio.entities.ItemPedidoVarejo Prepare(ralmelio.entities.ItemPedidoVarejo item)
		{
			// This hook makes no change now, but Save always calls it before writing.
			return item;
		}

		/// <summary>
		/// Grava os dados do(a) ItemPedidoVarejo.
		/// </summary>
		public ralmelio.entities.ItemPedidoVarejo Save(ralmelio.entities.ItemPedidoVarejo item)
		{
			// prepara
			item = Prepare(item);

			// grava
            item = _data.ItemPedidoVarejo.Save(item);

			return item;
		}

		/// <summary>
		/// Apaga o(a) ItemPedidoVarejo.
		/// </summary>
		public void Delete(System.Guid id)
		{
			// Deletion is by item ID alone; the order's in-memory Itens list is not updated.
			_data.ItemPedidoVarejo.Delete(id);
		}
	}
}
