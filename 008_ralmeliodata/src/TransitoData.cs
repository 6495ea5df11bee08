/*
 * Reads and saves transit records and their line items as SQL. For reads, GetQuery gives the base
 * select, QueryAll wraps it in an outer filtered select, and GetAll, Count and GroupAll run that
 * text through Command; ConvertData then maps each row dictionary, keyed by flat dotted column
 * names, to entities. For saves, BuildSaveCommand adds a table fragment to the CommandBuilder and
 * then does the same for each child item. Each item does the same for its positions. Both
 * constructors give the child data objects the parent's builder and sync provider, so the
 * fragments for a record and its children collect in one builder.
 */
#region Imports

using static ralmelio.data.Classe;
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;

#endregion Imports

namespace ralmelio.data
{
	public class Transito : BaseObject<entities.Transito>
	{
		public Transito(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base(commandBuilder, syncTaskProvider, Default.Transito)
		{
			ItemTransito = new ItemTransito(commandBuilder, syncTaskProvider);
		}

		public Transito() : base(Default.Transito)
		{
			ItemTransito = new ItemTransito(CommandBuilder, SyncTaskProvider);
		}

		protected override string GetQuery()
		{
			// Joining on dbo.GetItem with the current Credentials limits the result to the
			// CTransito IDs that this function returns for those credentials.
			return $@"
                select a.*
                    from [CTransito] a 
                        join dbo.GetItem('{Credentials}') b on a.ID = b.ID
                ";
		}

		protected override List<entities.Transito> ConvertData(List<Dictionary<string, object>> data)
		{
			try
			{
				// Nested entities are only partly filled: the sender, recipient, price table and
				// users get just the IDs, codes and names read from their dotted columns. No other
				// fields are set on them.
				return data.Select(item => new entities.Transito
				{
					ID = item.GetValue("ID").ToGuid(),
					Codigo = item.GetValue("Codigo").ToString(),
					Nome = item.GetValue("Nome").ToString(),
					Descricao = item.GetValue("Descricao").ToString(),
					Ativo = item.GetValue("Ativo").ToBoolean(),
					CriadoEm = item.GetValue("CriadoEm").ToDateTime(),
					CriadoPor = new entities.Usuario { ID = item.GetValue("CriadoPor.ID").ToGuid() },
					ModificadoEm = item.GetValue("ModificadoEm").ToDateTime(),
					ModificadoPor = new entities.Usuario { ID = item.GetValue("ModificadoPor.ID").ToGuid() },
					ChaveExterna = item.GetValue("ChaveExterna").ToString(),
					Quantidade = item.GetValue("Quantidade").ToDouble(),
					Emitente = new entities.Filial
					{
						Empresa = new entities.Empresa
						{
							Nome = item.GetValue("Emitente.Nome").ToString(),
							Codigo = item.GetValue("Emitente.Codigo").ToString(),
							ID = item.GetValue("Emitente.ID").ToGuid(),
						},
					},
					Emissao = item.GetValue("Emissao").ToDateTime(),
					TabelaPreco = new entities.TabelaPreco
					{
						ID = item.GetValue("TabelaPreco.ID").ToGuid(),
						Codigo = item.GetValue("TabelaPreco.Codigo").ToString(),
					},
					Destinatario = new entities.Filial
					{
						Empresa = new entities.Empresa
						{
							Codigo = item.GetValue("Destinatario.Empresa.Codigo").ToString(),
							ID = item.GetValue("Destinatario.Empresa.ID").ToGuid(),
							Nome = item.GetValue("Destinatario.Empresa.Nome").ToString(),
						},
					},
					ValorTotal = item.GetValue("ValorTotal").ToDecimal(),
				}).ToList();
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Each filter adds an " and ..." clause to queryWhere, and the whole result becomes a
		/// subquery filtered by those clauses. filtroDe and filtroAte are accepted but play no part
		/// in the text built here. With no filter that applies, the text is the plain GetQuery
		/// output.
		/// </summary>
		public string QueryAll(string chaves, entities.Transito filtro, entities.Transito filtroDe, entities.Transito filtroAte)
		{
			var query = GetQuery();

			string queryWhere = string.Empty;

			// The search key is matched against Codigo, Nome and Descricao joined together. A null
			// Descricao becomes an empty string, so it cannot make the whole joined value null.
			if (!string.IsNullOrWhiteSpace(chaves))
				queryWhere += $" and (Codigo + Nome + coalesce(Descricao, '') like '{chaves.ToSqlSearchKey()}')";

			if (filtro != null)
			{
				if (filtro.ID != Guid.Empty)
					queryWhere += $" and [ID] = '{filtro.ID}'";

				if (!string.IsNullOrWhiteSpace(filtro.Codigo))
					queryWhere += $" and [Codigo] like '{filtro.Codigo.ToSqlWildcard()}'";

				// Ativo is nullable, so it is only tested when set. Its Value is written as the
				// .NET text form of a bool, "True" or "False".
				if (filtro.Ativo != null)
					queryWhere += $" and [Ativo] = '{filtro.Ativo.Value}'";

				if (!string.IsNullOrWhiteSpace(filtro.ChaveExterna))
					queryWhere += $" and [ChaveExterna] like '{filtro.ChaveExterna.ToSqlWildcard()}'";

				if (filtro.NotaFiscal != null)
				{
					if (filtro.NotaFiscal.ID.ToNullIfEmpty() != null)
						queryWhere += $" and [NotaFiscal.ID] = '{filtro.NotaFiscal.ID}'";

					if (filtro.NotaFiscal.Codigo.ToHasValue())
						queryWhere += $" and [NotaFiscal.Codigo] like '{filtro.NotaFiscal.Codigo.ToSqlWildcard()}'";

					// A % is added after the wildcard text, so the invoice key also matches as a
					// prefix.
					if (filtro.NotaFiscal.ChaveExterna.ToHasValue())
						queryWhere += $" and [NotaFiscal.Chave] like '{filtro.NotaFiscal.ChaveExterna.ToSqlWildcard()}%'";
				}

				if (filtro.Emitente != null)
				{
					// This block reads Emitente.Empresa with no null check, so a filter that sets
					// Emitente must also set its Empresa. CNPJ is compared by equality, with
					// single quotes doubled.
					if (filtro.Emitente.Empresa.CNPJ.ToNullIfEmpty() != null)
						queryWhere += $" and [Emitente.Empresa.CNPJ] = '{filtro.Emitente.Empresa.CNPJ?.Replace("'", "''")}'";

					if (filtro.Emitente.Empresa.Codigo.ToHasValue())
						queryWhere += $" and [Emitente.Empresa.Codigo] like '{filtro.Emitente.Empresa.Codigo.ToSqlWildcard()}'";

					if (filtro.Emitente.Empresa.Nome.ToHasValue())
						queryWhere += $" and [Emitente.Empresa.Nome] like '{filtro.Emitente.Empresa.Nome.ToSqlWildcard()}'";
				}

				// Here the null check covers Empresa as well, so a recipient with no company adds
				// no clause.
				if (filtro.Destinatario?.Empresa != null)
				{
					if (filtro.Destinatario.Empresa.Nome.ToHasValue())
						queryWhere += $" and [Destinatario.Nome] = '{filtro.Destinatario.Empresa.Nome.Replace("'", "''")}'";

					if (filtro.Destinatario.Empresa.Codigo.ToHasValue())
						queryWhere += $" and [Destinatario.Codigo] like '{filtro.Destinatario.Empresa.Codigo.ToSqlWildcard()}'";

					if (filtro.Destinatario.Empresa.CNPJ.ToHasValue())
						queryWhere += $" and [Destinatario.CNPJ] like '{filtro.Destinatario.Empresa.CNPJ.ToSqlWildcard()}'";
				}

				if (filtro.TabelaPreco != null)
				{
					if (filtro.TabelaPreco.Codigo.ToHasValue())
						queryWhere += $" and [TabelaPreco.Codigo] like '{filtro.TabelaPreco.Codigo.ToSqlWildcard()}'";

					if (filtro.TabelaPreco.Nome.ToHasValue())
						queryWhere += $" and [TabelaPreco.Nome] = '{filtro.TabelaPreco.Nome.Replace("'", "''")}'";
				}
			}

			// Every clause begins with " and ", which is five characters long. Substring(5) strips
			// it from the first clause only. For example, " and [ID] = 'x' and [Ativo] = 'True'"
			// becomes "[ID] = 'x' and [Ativo] = 'True'".
			if (!string.IsNullOrWhiteSpace(queryWhere))
				query = $@"select * from ({query}) sw where {queryWhere.Substring(5)}";

			return query;
		}

		public List<entities.Transito> GetAll(string chaves, entities.Transito filtro, entities.Transito filtroDe, entities.Transito filtroAte)
		{
			var query = QueryAll(chaves, filtro, filtroDe, filtroAte);

			var rows = Command.ExecuteReader(query);

			return ConvertData(rows);
		}

		public List<entities.Transito> GetAll(string chaves, entities.Transito filtro, entities.Transito filtroDe, entities.Transito filtroAte, string sortExpression, int skip, int take)
		{
			var query = QueryAll(chaves, filtro, filtroDe, filtroAte);

			// Sorting and paging are passed to Command together with the filtered query. The query
			// text itself has no order or row limit.
			var rows = Command.ExecuteReader(query, sortExpression, skip, take);

			return ConvertData(rows);
		}

		public int Count(string chaves, entities.Transito filtro, entities.Transito filtroDe, entities.Transito filtroAte)
		{
			var query = QueryAll(chaves, filtro, filtroDe, filtroAte);

			// Wrapping the filtered query means the count uses exactly the filters GetAll uses.
			query = $@"select count(0) from ({query}) sc";

			return Command.ExecuteScalar(query).ToInt32();
		}

		public List<Dictionary<string, object>> GroupAll(string chaves, entities.Transito filtro, entities.Transito filtroDe, entities.Transito filtroAte, string[] expressoes, string[] agrupamentos, string[] ordem)
		{
			var query = QueryAll(chaves, filtro, filtroDe, filtroAte);
			// This calls the inherited GroupAll with the finished query text, so the grouping,
			// expressions and ordering run over the filtered rows.
			var rows = GroupAll(query, expressoes, agrupamentos, ordem);
			return rows;
		}

		/// <summary>
		/// The base call runs first, and the fragment below uses its TableName and ChangeKind.
		/// Destinatario.Empresa and Emitente.Empresa are read with no null check, so both must be
		/// set before saving. Date always gets the current day, whatever the entity holds.
		/// </summary>
		public override void BuildSaveCommand(entities.Transito entity)
		{
			base.BuildSaveCommand(entity);

			var table1 = CommandBuilder.AddTableFragment(TableName, ChangeKind);
			table1.DataQuery.AddColumnItem("ID", entity.ID, true);
			table1.DataQuery.AddColumnItem("Date", DateTime.Today);
			table1.DataQuery.AddColumnItem("BusinessUnitID", entity.Destinatario.Empresa.ID);
			table1.DataQuery.AddColumnItem("SaleInvoiceCode", entity.Codigo);
			table1.DataQuery.AddColumnItem("OriginBusinessUnitID", entity.Emitente.Empresa.ID);
			table1.DataQuery.AddColumnItem("pricefactor", 1);
			// Optional columns are added only when a value is present. Otherwise they are left out
			// of the fragment instead of being written as null.
			if ((entity.TabelaPreco?.ID).ToHasValue())
				table1.DataQuery.AddColumnItem("PriceTableID", entity.TabelaPreco.ID.ToNullIfEmpty());
			if (entity.Quantidade != null)
				table1.DataQuery.AddColumnItem("TotalQtty", entity.Quantidade);
			table1.DataQuery.AddColumnItem("TotalAmount", entity.ValorTotal);
			if ((entity.Emitente?.Empresa?.EnderecoCobranca?.ID).ToHasValue())
				table1.DataQuery.AddColumnItem("BillToID", entity.Emitente?.Empresa?.EnderecoCobranca?.ID);
			table1.DataQuery.AddColumnItem("MovementTypeCode", 1);
			table1.DataQuery.AddColumnItem("StatusMovimentacao", 0);
			// Each invoice field has its own test, so a partly filled NotaFiscal writes only the
			// parts that are present.
			if (entity.NotaFiscal != null)
			{
				if (!string.IsNullOrWhiteSpace(entity.NotaFiscal.Codigo))
					table1.DataQuery.AddColumnItem("InvoiceCode", entity.NotaFiscal?.Codigo);
				if (!string.IsNullOrWhiteSpace(entity.NotaFiscal.Serie?.Codigo))
					table1.DataQuery.AddColumnItem("InvoiceSerieCode", entity.NotaFiscal.Serie?.Codigo);
				if (!string.IsNullOrWhiteSpace(entity.NotaFiscal.Sefaz?.Chave))
					table1.DataQuery.AddColumnItem("InvoiceeDocKey", entity.NotaFiscal.Sefaz?.Chave);
				if (!string.IsNullOrWhiteSpace(entity.NotaFiscal?.Serie?.Especie?.NumeroModeloFiscal))
					table1.DataQuery.AddColumnItem("InvoiceSerieModelNumber", entity.NotaFiscal?.Serie?.Especie?.NumeroModeloFiscal);
			}
			table1.DataQuery.AddColumnItem("NOTES", entity.Notas);
			// The where item keys the fragment to the same ID that is written as its first column.
			table1.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID));

			// A null item list is treated as empty. Each item is given this record's ID before its
			// fragment is built, so the item rows point to this transit. Each item's Transito must
			// therefore be non-null.
			var items = entity.Itens ?? new List<entities.ItemTransito>();
			foreach (var item in items)
			{
				item.Transito.ID = entity.ID;
				ItemTransito.BuildSaveCommand(item);
			}
		}

		/// <summary>
		/// This holds the item data object that builds the item fragments. Replacing it changes
		/// which builder those fragments go to.
		/// </summary>
		public ItemTransito ItemTransito { get; set; }
	}

	/// <summary>
	/// Maps line items to the TransitStoreItem table and reads them from CItemTransito. Unlike the
	/// parent query, this one has no credentials join.
	/// </summary>
	public class ItemTransito : Base<entities.ItemTransito>
	{
		public ItemTransito(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("TransitStoreItem", commandBuilder, syncTaskProvider)
		{
			PosicaoItemTransito = new PosicaoItemTransito(CommandBuilder, SyncTaskProvider);
		}

		public ItemTransito() : base("TransitStoreItem")
		{
			PosicaoItemTransito = new PosicaoItemTransito(CommandBuilder, SyncTaskProvider);
		}

		protected override string GetQuery()
		{
			return $@"
                select a.*
                    from [CItemTransito] a
                ";
		}

		protected override List<entities.ItemTransito> ConvertData(List<Dictionary<string, object>> data)
		{
			var items = data.Select(item => new entities.ItemTransito
			{
				ID = item.GetValue("ID").ToGuid(),
				Produto = new entities.Produto
				{
					ID = item.GetValue("Produto.ID").ToGuid(),
					Codigo = item.GetValue("Produto.Codigo").ToString(),
					Nome = item.GetValue("Produto.Nome").ToString()
				},
				Variante = new entities.Variante
				{
					ID = item.GetValue("Variante.ID").ToGuid(),
					Codigo = item.GetValue("Variante.Codigo").ToString(),
					Nome = item.GetValue("Variante.Nome").ToString()
				},
				Transito = new entities.Transito { ID = item.GetValue("Transito.ID").ToGuid() },
				Quantidade = item.GetValue("Quantidade").ToDouble(),
				ValorTotal = item.GetValue("ValorTotal").ToDecimal(),
			}
			).ToList();

			return items;
		}

		/// <summary>
		/// This uses the same " and " prefix and Substring(5) scheme as Transito.QueryAll. The
		/// null-conditional reads make a filter with no Transito add only the ID clause, and an
		/// empty ID is ignored.
		/// </summary>
		public string QueryAll(entities.ItemTransito filtro)
		{
			var query = GetQuery();

			string queryWhere = string.Empty;

			if (filtro != null)
			{
				if (filtro.ID != Guid.Empty)
					queryWhere += $" and [ID] = '{filtro.ID}'";
				if (!string.IsNullOrEmpty(filtro?.Transito?.Codigo))
					queryWhere += $" and [Transito.Codigo] = '{filtro?.Transito?.Codigo?.Replace("'", "''")}'";
			}

			if (!string.IsNullOrWhiteSpace(queryWhere))
				query = $@"select * from ({query}) sw where {queryWhere.Substring(5)}";

			return query;
		}

		public virtual List<entities.ItemTransito> GetAll(entities.ItemTransito filtro)
		{
			var query = QueryAll(filtro);

			var rows = Command.ExecuteReader(query);

			return ConvertData(rows);
		}

		public virtual List<entities.ItemTransito> GetAll(entities.ItemTransito filtro, string sortExpression, int skip, int take)
		{
			var query = QueryAll(filtro);

			var rows = Command.ExecuteReader(query, sortExpression, skip, take);

			return ConvertData(rows);
		}

		public virtual int Count(entities.ItemTransito filtro)
		{
			var query = QueryAll(filtro);

			query = $@"select count(0) from ({query}) sc";

			return Command.ExecuteScalar(query).ToInt32();
		}

		public override void BuildSaveCommand(entities.ItemTransito entity)
		{
			base.BuildSaveCommand(entity);

			var table1 = CommandBuilder.AddTableFragment(TableName, ChangeKind);
			table1.DataQuery.AddColumnItem("ID", entity.ID, true);
			// Produto, Variante and Transito are read with ?., so a missing reference writes a
			// null column instead of throwing.
			table1.DataQuery.AddColumnItem("ProductID", entity.Produto?.ID);
			table1.DataQuery.AddColumnItem("ProductVariantID", entity.Variante?.ID);
			table1.DataQuery.AddColumnItem("TransitStoreID", entity.Transito?.ID);
			if (entity.Quantidade != null)
				table1.DataQuery.AddColumnItem("Quantity", entity.Quantidade);
			table1.DataQuery.AddColumnItem("Amount", entity.ValorTotal);
			// A null PrecoLiquido is written as the type's default value instead of null.
			table1.DataQuery.AddColumnItem("Price", entity.PrecoLiquido.GetValueOrDefault());
			table1.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID));

			// Positions follow the same order as items under a transit. A null list counts as
			// empty, and each position's Item must be non-null, because it is given this item's ID
			// before its fragment is built.
			var posicoes = entity.Posicoes ?? new List<entities.PosicaoItemTransito>();
			foreach (var item in posicoes)
			{
				item.Item.ID = entity.ID;
				PosicaoItemTransito.BuildSaveCommand(item);
			}
		}

		/// <summary>
		/// This holds the position data object, which was built on the same builder as this item.
		/// </summary>
		public PosicaoItemTransito PosicaoItemTransito { get; set; }
	}
}
