/*
 * Builds read queries, maps result rows to ralmelio.entities.ItemSaida objects and queues save
 * commands for the SaleInvoiceItem table. Reads flow from QueryAll, which adds filter conditions
 * to the base SELECT from GetQuery, through Command.ExecuteReader or ExecuteScalar, and then
 * through ConvertData. Saves flow through BuildSaveCommand, which adds a table fragment to the
 * shared CommandBuilder and then hands each child position to the PosicaoSaida helper, so parent
 * and child fragments land in one builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
	public class ItemSaida : Base<ralmelio.entities.ItemSaida>
	{
		/// <summary>
		/// Helper for the child positions of an item; BuildSaveCommand sends every entry of
		/// entity.Posicoes through it.
		/// </summary>
		public PosicaoSaida PosicaoSaida { get; set; }

		/// <summary>
		/// The PosicaoSaida helper gets this instance's CommandBuilder and SyncTaskProvider, so its
		/// fragments join the same command batch as the parent item.
		/// </summary>
		public ItemSaida(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("SaleInvoiceItem", commandBuilder, syncTaskProvider)
		{
			this.PosicaoSaida = new PosicaoSaida(this.CommandBuilder, this.SyncTaskProvider);
		}

		/// <summary>
		/// The base class is called here without a builder or provider, yet the helper is still
		/// built from whatever CommandBuilder and SyncTaskProvider the base exposes, keeping the
		/// shared-builder rule.
		/// </summary>
		public ItemSaida() : base("SaleInvoiceItem")
		{
			this.PosicaoSaida = new PosicaoSaida(this.CommandBuilder, this.SyncTaskProvider);
		}

		/// <summary>
		/// Base SELECT used by every read method; the join on dbo.GetItem, called with
		/// this.Credentials, limits which CItemSaida rows are returned.
		/// </summary>
		protected override string GetQuery()
		{
			return string.Format(@"
                select a.*
                    from [CItemSaida] a (nolock)
                        join dbo.GetItem('{0}') ai on a.[Saida.ID] = ai.ID
                ", this.Credentials);
		}

		/// <summary>
		/// Turns each row dictionary into one entity, reading dotted column names such as
		/// "Produto.Nome" into nested objects. The nested Saida, Produto, Variante and
		/// ItemPedidoAtacado objects are created for every row, even when their columns are empty,
		/// and numeric fields take the 0 default given to each converter.
		/// </summary>
		protected override List<ralmelio.entities.ItemSaida> ConvertData(List<Dictionary<string, object>> data)
		{
			var list = data.Select(item => new ralmelio.entities.ItemSaida
			{
				ID = item.GetValue("ID").ToGuid(),
				Saida = new ralmelio.entities.Saida()
				{
					ID = item.GetValue("Saida.ID").ToGuid(),
					Codigo = item.GetValue("Saida.Codigo").ToString()
				},
				Sequencial = item.GetValue("Sequencial").ToInt32(0),
				Produto = new ralmelio.entities.Produto()
				{
					ID = item.GetValue("Produto.ID").ToGuid(),
					Codigo = item.GetValue("Produto.Codigo").ToString(),
					Nome = item.GetValue("Produto.Nome").ToString()
				},
				Variante = new ralmelio.entities.Variante()
				{
					ID = item.GetValue("Variante.ID").ToGuid(),
					Codigo = item.GetValue("Variante.Codigo").ToString(),
					Nome = item.GetValue("Variante.Nome").ToString()
				},
				Quantidade = item.GetValue("Quantidade").ToDouble(0.0),
				PercentualDesconto = item.GetValue("PercentualDesconto").ToFloat(0.0f),
				PrecoUnitario1 = item.GetValue("PrecoUnitario1").ToDecimal(0.0M),
				PrecoUnitario2 = item.GetValue("PrecoUnitario2").ToDecimal(0.0M),
				PrecoUnitario3 = item.GetValue("PrecoUnitario3").ToDecimal(0.0M),
				PrecoUnitario4 = item.GetValue("PrecoUnitario4").ToDecimal(0.0M),
				PrecoLiquido1 = item.GetValue("PrecoLiquido1").ToDecimal(0.0M),
				PrecoLiquido2 = item.GetValue("PrecoLiquido2").ToDecimal(0.0M),
				PrecoLiquido3 = item.GetValue("PrecoLiquido3").ToDecimal(0.0M),
				PrecoLiquido4 = item.GetValue("PrecoLiquido4").ToDecimal(0.0M),
				DescontoUnitario1 = item.GetValue("DescontoUnitario1").ToDecimal(0.0M),
				DescontoUnitario2 = item.GetValue("DescontoUnitario2").ToDecimal(0.0M),
				DescontoUnitario3 = item.GetValue("DescontoUnitario3").ToDecimal(0.0M),
				DescontoUnitario4 = item.GetValue("DescontoUnitario4").ToDecimal(0.0M),
				ValorTotal = item.GetValue("ValorTotal").ToDecimal(0.0M),
				ItemPedidoAtacado = new ralmelio.entities.ItemPedidoAtacado()
				{
					ID = item.GetValue("ItemPedidoAtacado.ID").ToGuid(),
					PedidoAtacado = new ralmelio.entities.PedidoAtacado()
					{
						ID = item.GetValue("ItemPedidoAtacado.PedidoAtacado.ID").ToGuid(),
						Codigo = item.GetValue("ItemPedidoAtacado.PedidoAtacado.Codigo").ToString()
					}
				}
			})
			.ToList();
			return list;
		}

		/// <summary>
		/// Returns SQL text only; callers decide whether to read rows or count them. A null filter,
		/// or a filter with no usable values, returns the unfiltered GetQuery text.
		/// </summary>
		public string QueryAll(ralmelio.entities.ItemSaida filtro)
		{
			var query = this.GetQuery();
			string whereSQL = string.Empty;
			if (filtro != null)
			{
				if (filtro.ID != Guid.Empty)
					whereSQL += string.Format(" and [ID] = '{0}'", filtro.ID);

				if (filtro.Saida != null)
				{
					if (filtro.Saida.ID.ToHasValue())
						whereSQL += string.Format(" and [Saida.ID] = '{0}'", filtro.Saida.ID);

					if (filtro.Saida.Codigo.ToHasValue())
						whereSQL += " and [Saida.Codigo] like '" + filtro.Saida.Codigo.ToSqlString(true) + "'";

					// Status is written as its integer value, so the column holds the enum's
					// number rather than its name.
					if (filtro.Saida.Status != null)
						whereSQL += string.Format(" and [Saida.Status] = '{0}'", (int)filtro.Saida.Status);

					if (filtro.Saida.Emitente != null)
					{
						if (filtro.Saida.Emitente.CodigoLoja.ToHasValue())
							whereSQL += " and [Saida.Emitente.CodigoLoja] like '" + filtro.Saida.Emitente.CodigoLoja.ToSqlString(true) + "'";

						if (filtro.Saida.Emitente.Empresa != null)
						{
							if (filtro.Saida.Emitente.Empresa.ID.ToHasValue())
								whereSQL += string.Format(" and [Saida.Emitente.Empresa.ID] = '{0}'", filtro.Saida.Emitente.Empresa.ID);

							if (filtro.Saida.Emitente.Empresa.Codigo.ToHasValue())
								whereSQL += " and [Saida.Emitente.Empresa.Codigo] like '" + filtro.Saida.Emitente.Empresa.Codigo.ToSqlString(true) + "'";

							// Name filters append '%' and so match by prefix, while the code
							// filters above add no wildcard of their own.
							if (filtro.Saida.Emitente.Empresa.Nome.ToHasValue())
								whereSQL += " and [Saida.Emitente.Empresa.Nome] like '" + filtro.Saida.Emitente.Empresa.Nome.ToSqlString(true) + "%'";
						
							if (filtro.Saida.Emitente.Empresa.CNPJ.ToHasValue())
								whereSQL += " and [Saida.Emitente.Empresa.CNPJ] like '" + filtro.Saida.Emitente.Empresa.CNPJ.ToSqlString(true) + "'";
						}
					}
				}

				if (filtro.Produto != null)
				{
					if (filtro.Produto.ID.ToHasValue())
						whereSQL += string.Format(" and [Produto.ID] = '{0}'", filtro.Produto.ID);

					if (filtro.Produto.Codigo.ToHasValue())
						whereSQL += " and [Produto.Codigo] like '" + filtro.Produto.Codigo.ToSqlString(true) + "'";

					if (filtro.Produto.Nome.ToHasValue())
						whereSQL += " and [Produto.Nome] like '" + filtro.Produto.Nome.ToSqlString(true) + "%'";
				}

				if (filtro.Variante != null)
				{
					if (filtro.Variante.ID.ToHasValue())
						whereSQL += string.Format(" and [Variante.ID] = '{0}'", filtro.Variante.ID);

					if (filtro.Variante.Codigo.ToHasValue())
						whereSQL += " and [Variante.Codigo] like '" + filtro.Variante.Codigo.ToSqlString(true) + "'";

					if (filtro.Variante.Nome.ToHasValue())
						whereSQL += " and [Variante.Nome] like '" + filtro.Variante.Nome.ToSqlString(true) + "%'";
				}
			}

			// Every condition starts with " and ", which is five characters long, so Substring(5)
			// drops only the first one. Example: a filter with only Produto.ID gives " and
			// [Produto.ID] = '…'", which becomes "[Produto.ID] = '…'". The base query is wrapped
			// as a subquery aliased sw, so the dotted column names of CItemSaida can be filtered
			// directly.
			if (!string.IsNullOrWhiteSpace(whereSQL))
				query = "select * from (" + query + ") sw where " + whereSQL.Substring(5);

			return query;
		}

		/// <summary>
		/// Unpaged read: the filtered SQL goes to ExecuteReader as it is, and ConvertData maps the
		/// rows.
		/// </summary>
		public virtual List<ralmelio.entities.ItemSaida> GetAll(ralmelio.entities.ItemSaida filtro)
		{
			string query = this.QueryAll(filtro);
			List<Dictionary<string, object>> data = this.Command.ExecuteReader(query);
			List<ralmelio.entities.ItemSaida> list = this.ConvertData(data);
			return list;
		}

		/// <summary>
		/// Paged read: sorting, skip and take go to ExecuteReader together with the same filtered
		/// SQL, so the filtering rules match the unpaged overload.
		/// </summary>
		public virtual List<ralmelio.entities.ItemSaida> GetAll(ralmelio.entities.ItemSaida filtro, string sortExpression, int skip, int take)
		{
			string query = this.QueryAll(filtro);
			List<Dictionary<string, object>> data = this.Command.ExecuteReader(query, sortExpression, skip, take);
			List<ralmelio.entities.ItemSaida> list = this.ConvertData(data);
			return list;
		}

		/// <summary>
		/// Wraps the same filtered query in count(0), so the count matches the rows the GetAll
		/// overloads would return under the same filter.
		/// </summary>
		public virtual int Count(ralmelio.entities.ItemSaida filtro)
		{
			string query = this.QueryAll(filtro);
			query = "select count(0) from (" + query + ") sc";
			int count = this.Command.ExecuteScalar(query).ToInt32(0);
			return count;
		}

		/// <summary>
		/// Adds one fragment for this item to the shared CommandBuilder under the current
		/// ChangeKind, then adds one for each child position.
		/// </summary>
		public override void BuildSaveCommand(ralmelio.entities.ItemSaida entity)
		{
			// The base logic runs before the fragment is added, so anything it sets up is ready
			// before the columns below are written.
			base.BuildSaveCommand(entity);
			var cft = this.CommandBuilder.AddTableFragment(this.TableName, this.ChangeKind);

			//dataquery
			cft.DataQuery.AddColumnItem("ID", entity.ID, true);
			// Only values that are present are added as columns, so a null or empty property
			// leaves that column out of the fragment instead of writing a null into it.
			if (entity.Saida?.ID.ToHasValue() == true)
				cft.DataQuery.AddColumnItem("SaleInvoiceID", entity.Saida.ID);
			if (entity.Produto?.ID.ToHasValue() == true)
				cft.DataQuery.AddColumnItem("ProductID", entity.Produto.ID);
			if (entity.Variante?.ID.ToHasValue() == true)
				cft.DataQuery.AddColumnItem("ProductVariantID", entity.Variante.ID);
			if (entity.Sequencial != null)
				cft.DataQuery.AddColumnItem("Sequence", entity.Sequencial);
			if (entity.Quantidade != null)
				cft.DataQuery.AddColumnItem("Qtty", entity.Quantidade);
			if (entity.PercentualDesconto != null)
				cft.DataQuery.AddColumnItem("DiscountRate", entity.PercentualDesconto);
			if (entity.PrecoLiquido1 != null)
				cft.DataQuery.AddColumnItem("NetPrice1", entity.PrecoLiquido1);
			if (entity.PrecoLiquido2 != null)
				cft.DataQuery.AddColumnItem("NetPrice2", entity.PrecoLiquido2);
			if (entity.PrecoLiquido3 != null)
				cft.DataQuery.AddColumnItem("NetPrice3", entity.PrecoLiquido3);
			if (entity.PrecoLiquido4 != null)
				cft.DataQuery.AddColumnItem("NetPrice4", entity.PrecoLiquido4);
			if (entity.PrecoUnitario1 != null)
				cft.DataQuery.AddColumnItem("UnitPrice1", entity.PrecoUnitario1);
			if (entity.PrecoUnitario2 != null)
				cft.DataQuery.AddColumnItem("UnitPrice2", entity.PrecoUnitario2);
			if (entity.PrecoUnitario3 != null)
				cft.DataQuery.AddColumnItem("UnitPrice3", entity.PrecoUnitario3);
			if (entity.PrecoUnitario4 != null)
				cft.DataQuery.AddColumnItem("UnitPrice4", entity.PrecoUnitario4);
			if (entity.DescontoUnitario1 != null)
				cft.DataQuery.AddColumnItem("UnitDiscount1", entity.DescontoUnitario1);
			if (entity.DescontoUnitario2 != null)
				cft.DataQuery.AddColumnItem("UnitDiscount2", entity.DescontoUnitario2);
			if (entity.DescontoUnitario3 != null)
				cft.DataQuery.AddColumnItem("UnitDiscount3", entity.DescontoUnitario3);
			if (entity.DescontoUnitario4 != null)
				cft.DataQuery.AddColumnItem("UnitDiscount4", entity.DescontoUnitario4);
			if (entity.ValorTotal != null)
				cft.DataQuery.AddColumnItem("Amount", entity.ValorTotal);
			if (entity.ItemPedidoAtacado?.ID.ToHasValue() == true)
				cft.DataQuery.AddColumnItem("OrderItemID", entity.ItemPedidoAtacado.ID);

			// The fragment targets the row whose ID equals entity.ID.
			cft.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

			// A null Posicoes list is treated as empty, so an item with no positions still saves.
			foreach (var filha in entity.Posicoes ?? new List<ralmelio.entities.PosicaoSaida>())
			{
				// The back-reference is set before each child's command is built, so every
				// position points at this item when its own fragment is written.
				filha.Item = entity;
				this.PosicaoSaida.BuildSaveCommand(filha);
			}
		}
	}
}
