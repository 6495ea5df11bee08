/*
 * Business access to the check items of a supply order, reached through the
 * ItemConferenciaPedidoAbastecimento member of the data-layer PedidoAbastecimento held in _data.
 * Queries, counts, save and delete go straight to that member, and the shorter overloads set the
 * missing range filters to null. PrepareNew adds a blank check line to an order in memory, and
 * Save passes each item through Prepare before persisting it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.biz
{
	public class ItemConferenciaPedidoAbastecimento : Base
	{
		/// <summary>
		/// When this object is built by the biz PedidoAbastecimento, this is the same data instance
		/// whose Credentials the parent assigns.
		/// </summary>
		private ralmelio.data.PedidoAbastecimento _data;

		public ItemConferenciaPedidoAbastecimento(ralmelio.data.PedidoAbastecimento data)
		{
			this._data = data;
		}

		/// <summary>
		/// Standalone construction gets its own data object, with no link to any parent order
		/// wrapper.
		/// </summary>
		public ItemConferenciaPedidoAbastecimento() : this(new ralmelio.data.PedidoAbastecimento())
		{
		}

		public List<ralmelio.entities.ItemConferenciaPedidoAbastecimento> GetAll(ralmelio.entities.ItemConferenciaPedidoAbastecimento filtro)
		{
			return this.GetAll(filtro, null, null);
		}

		public List<ralmelio.entities.ItemConferenciaPedidoAbastecimento> GetAll(string chaves, ralmelio.entities.ItemConferenciaPedidoAbastecimento filtro, string sortExpression, int skip, int take)
		{
			// Forwards to the six-argument overload with null lower and upper bounds.
			return this.GetAll(filtro, null, null, sortExpression, skip, take);
		}

		public int Count(ralmelio.entities.ItemConferenciaPedidoAbastecimento filtro)
		{
			return this.Count(filtro, null, null);
		}

		public List<ralmelio.entities.ItemConferenciaPedidoAbastecimento> GetAll(ralmelio.entities.ItemConferenciaPedidoAbastecimento filtro, ralmelio.entities.ItemConferenciaPedidoAbastecimento filtroDe, ralmelio.entities.ItemConferenciaPedidoAbastecimento filtroAte)
		{
			return this._data.ItemConferenciaPedidoAbastecimento.GetAll(filtro, filtroDe, filtroAte);
		}

		public List<ralmelio.entities.ItemConferenciaPedidoAbastecimento> GetAll(ralmelio.entities.ItemConferenciaPedidoAbastecimento filtro, ralmelio.entities.ItemConferenciaPedidoAbastecimento filtroDe, ralmelio.entities.ItemConferenciaPedidoAbastecimento filtroAte, string sortExpression, int skip, int take)
		{
			return this._data.ItemConferenciaPedidoAbastecimento.GetAll(filtro, filtroDe, filtroAte, sortExpression, skip, take);
		}

		public int Count(ralmelio.entities.ItemConferenciaPedidoAbastecimento filtro, ralmelio.entities.ItemConferenciaPedidoAbastecimento filtroDe, ralmelio.entities.ItemConferenciaPedidoAbastecimento filtroAte)
		{
			return this._data.ItemConferenciaPedidoAbastecimento.Count(filtro, filtroDe, filtroAte);
		}

		public ralmelio.entities.PedidoAbastecimento PrepareNew(ralmelio.entities.PedidoAbastecimento pedido)
		{
			// Creates the list when it is absent, so the Add below works on an order that has no
			// check lines yet.
			pedido.ItensConferencia = pedido.ItensConferencia ?? new List<ralmelio.entities.ItemConferenciaPedidoAbastecimento>();
			// The new line refers to its order through a stub holding only ID and Codigo, not the
			// full order. Nothing is saved, and the same order instance is returned, now mutated.
			pedido.ItensConferencia.Add(new ralmelio.entities.ItemConferenciaPedidoAbastecimento
			{
				ID = Guid.NewGuid(),
				PedidoAbastecimento = new ralmelio.entities.PedidoAbastecimento {
					ID = pedido.ID,
					Codigo = pedido.Codigo
				}
			});
			return pedido;
		}
		public ralmelio.entities.ItemConferenciaPedidoAbastecimento Prepare(ralmelio.entities.ItemConferenciaPedidoAbastecimento item)
		{
			
			return item;
		}

		public ralmelio.entities.ItemConferenciaPedidoAbastecimento Save(ralmelio.entities.ItemConferenciaPedidoAbastecimento item)
		{
			// Prepare returns the item unchanged, so the result depends only on the data layer's
			// Save, whose return value replaces the caller's reference.
			item = this.Prepare(item);
			item = this._data.ItemConferenciaPedidoAbastecimento.Save(item);
			return item;
		}

		public void Delete(System.Guid id)
		{
			this._data.ItemConferenciaPedidoAbastecimento.Delete(id);
		}

	}
}
