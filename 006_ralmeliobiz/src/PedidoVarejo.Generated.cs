using System;

namespace ralmelio.biz
{

	/// <summary>
	/// Classe de regras de negocio para Pedidos de Varejo.
	/// </summary>
	public class PedidoVarejo : Base
	{
        /// <summary>
        /// This one data object is shared with the item and payment classes created in the
        /// constructor, so the credentials set here reach the child queries too.
        /// </summary>
        private ralmelio.data.PedidoVarejo _data;

        public override Guid Credentials { 
            // The getter reads back from the data object, so it shows the value last written
            // through the setter.
            get { return _data.Credentials; } 
            set {

                // The setter pushes the value into the order data object and both child accessors,
                // so items and payments are read with the same credentials as the order.
                _data.Credentials = value;
                _data.ItemPedidoVarejo.Credentials = value;
                _data.PagamentoPedidoVarejo.Credentials = value;
            }
        }

        public PedidoVarejo(ralmelio.data.PedidoVarejo data)
		{
			_data = data;
            // The children receive the same data object, so they must be created after _data is
            // assigned, or they would hold null.
            this.ItemPedidoVarejo = new ItemPedidoVarejo(_data);
            this.PagamentoPedidoVarejo = new PagamentoPedidoVarejo(_data);
		}

        public PedidoVarejo() : this(new ralmelio.data.PedidoVarejo())  
        {
		}

        /// <summary>
        /// Itens do PedidoVarejo
        /// </summary>
        public ItemPedidoVarejo ItemPedidoVarejo { get; set; }
        
        /// <summary>
        /// Pagamentos do PedidoVarejo
        /// </summary>
        public PagamentoPedidoVarejo PagamentoPedidoVarejo { get; set; }

		/// <summary>
		/// Recupera um(a) PedidoVarejo pela chave.
		/// </summary>
		public ralmelio.entities.PedidoVarejo Get(System.Guid id)
		{
			// This method builds a new data object for the order, while items and payments are
			// read through the shared _data and its credentials.
			ralmelio.data.PedidoVarejo data = new ralmelio.data.PedidoVarejo();
			data.Credentials = Credentials;
            ralmelio.entities.PedidoVarejo item = data.Get(id);

            // Incluindo a recuperação das listagens filhas.
            if (item != null)
            {
                // A bare stub holding only the ID is enough to filter the child rows by their
                // parent order.
                ralmelio.entities.PedidoVarejo venda = new ralmelio.entities.PedidoVarejo() { ID = id };

                // Both child lists are filled only when the order exists; for a missing ID the
                // method returns null with no child lookups.
                item.Itens = ItemPedidoVarejo.GetAll(new ralmelio.entities.ItemPedidoVarejo { PedidoVarejo = venda} );
                item.Pagamentos = PagamentoPedidoVarejo.GetAll(new ralmelio.entities.PagamentoPedidoVarejo { PedidoVarejo = venda} );
            };
			return item; 
		}

		/// <summary>
		/// Recupera uma lista de Pedido de Varejo.
		/// </summary>
		public System.Collections.Generic.List<ralmelio.entities.PedidoVarejo> GetAll()
		{
			// This overload has no filter, so it asks the data layer for every order.
			ralmelio.data.PedidoVarejo data = new ralmelio.data.PedidoVarejo();
            data.Credentials = Credentials;

            System.Collections.Generic.List<ralmelio.entities.PedidoVarejo> itens = data.GetAll();
			return itens;
		}

		/// <summary>
		/// Recupera uma lista de Pedido de Varejo ordenada e paginada.
		/// </summary>
		public System.Collections.Generic.List<ralmelio.entities.PedidoVarejo> GetAll(string sortExpression, int skip, int take)
		{
			ralmelio.data.PedidoVarejo data = new ralmelio.data.PedidoVarejo();
            data.Credentials = Credentials;

			// The sort expression is passed through as text with no check here.
			System.Collections.Generic.List<ralmelio.entities.PedidoVarejo> itens = data.GetAll(sortExpression, skip, take);
			return itens;
		}

		/// <summary>
		/// Recupera a contagem de uma lista de Pedido de Varejo.
		/// </summary>
		public int Count()
		{
			ralmelio.data.PedidoVarejo data = new ralmelio.data.PedidoVarejo();
            data.Credentials = Credentials;

            int count = data.Count();
			return count;
		}

        
        /// <summary>
        /// Recupera uma lista de Pedido de Varejo com parametros extendidos.
        /// </summary>
        public System.Collections.Generic.List<ralmelio.entities.PedidoVarejo> GetAll(string chaves, ralmelio.entities.PedidoVarejo filtro, ralmelio.entities.PedidoVarejo filtroDe, ralmelio.entities.PedidoVarejo filtroAte)
        {
			ralmelio.data.PedidoVarejo data = new ralmelio.data.PedidoVarejo();
            data.Credentials = Credentials;

            System.Collections.Generic.List<ralmelio.entities.PedidoVarejo> itens = data.GetAll(chaves, filtro, filtroDe, filtroAte);
            return itens;
        }
        
        /// <summary>
        /// Recupera uma lista de Pedido de Varejo ordenada e paginada com parametros extendidos.
        /// </summary>
        public System.Collections.Generic.List<ralmelio.entities.PedidoVarejo> GetAll(string chaves, ralmelio.entities.PedidoVarejo filtro, ralmelio.entities.PedidoVarejo filtroDe, ralmelio.entities.PedidoVarejo filtroAte, string sortExpression, int skip, int take)
        {
			ralmelio.data.PedidoVarejo data = new ralmelio.data.PedidoVarejo();
            data.Credentials = Credentials;

            System.Collections.Generic.List<ralmelio.entities.PedidoVarejo> itens = data.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression, skip, take);
            return itens;
        }

        /// <summary>
        /// Recupera a contagem de uma lista de Pedido de Varejo com parametros extendidos.
        /// </summary>
        public int Count(string chaves, ralmelio.entities.PedidoVarejo filtro, ralmelio.entities.PedidoVarejo filtroDe, ralmelio.entities.PedidoVarejo filtroAte)
        {
			ralmelio.data.PedidoVarejo data = new ralmelio.data.PedidoVarejo();
            data.Credentials = Credentials;

            // For a total matching a paged list, give this method the same chaves and filters as
            // that list call.
            int count = data.Count(chaves, filtro, filtroDe, filtroAte);
			return count;
		}

		/// <summary>
		/// Grava os dados do(a) Pedido de Varejo.
		/// </summary>
		public ralmelio.entities.PedidoVarejo Save(ralmelio.entities.PedidoVarejo item)
		{
			ralmelio.data.PedidoVarejo data = new ralmelio.data.PedidoVarejo();
            data.Credentials = Credentials;

            // Only the order row is written through this call; nothing here saves items or
            // payments separately.
            item = data.Save(item);

			return item;
		}


        /// <summary>
        /// Salva Pedido através da chave externa, atualização apenas os campos informados.
        /// </summary>
        public ralmelio.entities.PedidoVarejo SaveByExternalKey(ralmelio.entities.PedidoVarejo item)
        {
			ralmelio.data.PedidoVarejo data = new ralmelio.data.PedidoVarejo();
            data.Credentials = Credentials;

            // grava
            item = data.SaveByExternalKey(item);

			return item;
		}

		/// <summary>
		/// Apaga o(a) Pedido de Varejo.
		/// </summary>
		public void Delete(System.Guid id)
		{
			ralmelio.data.PedidoVarejo data = new ralmelio.data.PedidoVarejo();
            data.Credentials = Credentials;
            
			// Deletion is by order ID; nothing here deletes items or payments first.
			data.Delete(id);
		}
        
	}
}
