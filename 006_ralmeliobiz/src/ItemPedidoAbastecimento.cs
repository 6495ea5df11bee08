/*
 * Business access to the lines of a supply order. Every query, count, save and delete is delegated
 * to the ItemPedidoAbastecimento member of the data-layer PedidoAbastecimento in _data. The
 * shorter overloads set the range filters to null, PrepareNew appends a blank line to an order in
 * memory, and Save runs items through Prepare first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.biz
{
	public class ItemPedidoAbastecimento : Base
	{
		/// <summary>
		/// Shared with the parent biz PedidoAbastecimento, whose Credentials setter also writes to
		/// this object's ItemPedidoAbastecimento member.
		/// </summary>
		private ralmelio.data.PedidoAbastecimento _data;

		public ItemPedidoAbastecimento(ralmelio.data.PedidoAbastecimento data)
		{
			this._data = data;
		}

		public ItemPedidoAbastecimento() : this(new ralmelio.data.PedidoAbastecimento())
		{
		}

		public List<ralmelio.entities.ItemPedidoAbastecimento> GetAll(ralmelio.entities.ItemPedidoAbastecimento filtro)
		{
			return this.GetAll(filtro, null, null);
		}

		public List<ralmelio.entities.ItemPedidoAbastecimento> GetAll(string chaves, ralmelio.entities.ItemPedidoAbastecimento filtro, string sortExpression, int skip, int take)
		{
			return this.GetAll(filtro, null, null, sortExpression, skip, take);
		}

		public int Count(ralmelio.entities.ItemPedidoAbastecimento filtro)
		{
			return this.Count(filtro, null, null);
		}

		public List<ralmelio.entities.ItemPedidoAbastecimento> GetAll(ralmelio.entities.ItemPedidoAbastecimento filtro, ralmelio.entities.ItemPedidoAbastecimento filtroDe, ralmelio.entities.ItemPedidoAbastecimento filtroAte)
		{
			return this._data.ItemPedidoAbastecimento.GetAll(filtro, filtroDe, filtroAte);
		}

		public List<ralmelio.entities.ItemPedidoAbastecimento> GetAll(ralmelio.entities.ItemPedidoAbastecimento filtro, ralmelio.entities.ItemPedidoAbastecimento filtroDe, ralmelio.entities.ItemPedidoAbastecimento filtroAte, string sortExpression, int skip, int take)
		{
			return this._data.ItemPedidoAbastecimento.GetAll(filtro, filtroDe, filtroAte, sortExpression, skip, take);
		}

		public int Count(ralmelio.entities.ItemPedidoAbastecimento filtro, ralmelio.entities.ItemPedidoAbastecimento filtroDe, ralmelio.entities.ItemPedidoAbastecimento filtroAte)
		{
			return this._data.ItemPedidoAbastecimento.Count(filtro, filtroDe, filtroAte);
		}

		public ralmelio.entities.PedidoAbastecimento PrepareNew(ralmelio.entities.PedidoAbastecimento venda)
		{
			// Ensures the list exists before appending, for an order that has no lines yet.
			venda.Itens = venda.Itens ?? new List<ralmelio.entities.ItemPedidoAbastecimento>();
			// The new line gets a fresh ID and a stub order holding only ID and Codigo. Quantities
			// and product stay unset, and nothing is persisted.
			venda.Itens.Add(new ralmelio.entities.ItemPedidoAbastecimento
			{
				ID = Guid.NewGuid(),
				PedidoAbastecimento = new ralmelio.entities.PedidoAbastecimento {
					ID = venda.ID,
					Codigo = venda.Codigo
				}
			});
			return venda;
		}
		public ralmelio.entities.ItemPedidoAbastecimento Prepare(ralmelio.entities.ItemPedidoAbastecimento item)
		{
			
			return item;
		}

		public ralmelio.entities.ItemPedidoAbastecimento Save(ralmelio.entities.ItemPedidoAbastecimento item)
		{
			// Prepare hands the item back unchanged; the data layer's return value then replaces
			// the caller's reference.
			item = this.Prepare(item);
			item = this._data.ItemPedidoAbastecimento.Save(item);
			return item;
		}

		public void Delete(System.Guid id)
		{
			this._data.ItemPedidoAbastecimento.Delete(id);
		}
	}
}
