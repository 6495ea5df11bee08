using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
	/// <summary>
	/// Price table repository that also writes and deletes the product and service price rows
	/// belonging to a table.
	/// </summary>
	public class TabelaPreco : BaseObject<entities.TabelaPreco>
	{
		private readonly PrecoProduto _precoProduto;
		private readonly PrecoServico _precoServico;

		public TabelaPreco(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base(commandBuilder, syncTaskProvider, ralmelio.data.Classe.Default.TabelaPreco)
		{
			// The child repositories share this instance's CommandBuilder and SyncTaskProvider, so
			// their fragments go into the same builder.
			_precoProduto = new PrecoProduto(CommandBuilder, SyncTaskProvider);
			_precoServico = new PrecoServico(CommandBuilder, SyncTaskProvider);
		}

		public TabelaPreco() : base(ralmelio.data.Classe.Default.TabelaPreco)
		{
			_precoProduto = new PrecoProduto(CommandBuilder, SyncTaskProvider);
			_precoServico = new PrecoServico(CommandBuilder, SyncTaskProvider);
		}

		protected override string GetQuery()
		{
			// The join keeps only rows of [CTabelaPreco] whose ID dbo.GetItem returns for the
			// current Credentials.
			return $@"select a.*
                        from [CTabelaPreco] a
                            join dbo.GetItem('{Credentials}') ai on a.ID = ai.ID
                    ";
		}

		protected override List<entities.TabelaPreco> ConvertData(List<Dictionary<string, object>> data)
		{
			List<entities.TabelaPreco> lista = data.Select(item => new entities.TabelaPreco
			{
				ID = item["ID"].ToGuid(),
				Codigo = item["Codigo"]?.ToString(),
				Nome = item["Nome"]?.ToString(),
				Descricao = item["Descricao"]?.ToString(),
				Ativo = item["Ativo"].ToBoolean(),
				CriadoEm = item["CriadoEm"].ToDateTime(),
                CriadoPor = new entities.Usuario{ID = item["CriadoPor.ID"].ToGuid()},
                ModificadoEm = item["ModificadoEm"].ToDateTime(),
                ModificadoPor = new entities.Usuario{ID = item["ModificadoPor.ID"].ToGuid()},
				Periodo = new Periodo
				{
					Inicio = item["Periodo.Inicio"].ToDateTimeNullable(),
					Termino = item["Periodo.Termino"].ToDateTimeNullable()
				},
				TabelaOrigem = new entities.TabelaPreco
				{
					ID = item["TabelaOrigem.ID"].ToGuid(),
					Codigo = item["TabelaOrigem.Codigo"]?.ToString(),
					Nome = item["TabelaOrigem.Nome"]?.ToString()
				},
				CanalVenda = new CanalVenda
				{
					Loja = item["CanalVenda.Loja"].ToBoolean(),
					Franquia = item["CanalVenda.Franquia"].ToBoolean(),
					AFV = item["CanalVenda.AFV"].ToBoolean(),
					B2B = item["CanalVenda.B2B"].ToBoolean(),
					Catalogo = item["CanalVenda.Catalogo"].ToBoolean()
				},
				PercentualSobreTabelaOrigem = item["PercentualSobreTabelaOrigem"].ToSingleNullable()
			}).ToList();

			return lista;
		}

		public string QueryAll(string chaves, bool? ativo)
		{
			var query = Query;
			var where = string.Empty;

			// isnull turns null columns into '' because in SQL Server concatenating a null yields
			// null, which would drop the row from every key search.
			if (!string.IsNullOrWhiteSpace(chaves)) where += $@" and (isnull(Codigo, '') + isnull(Nome, '') + isnull(Descricao, '') like '{chaves.ToSqlSearchKey()}')";
			// A bool? interpolates as 'True' or 'False', which SQL Server converts to bit 1 or 0.
			if (ativo.HasValue) where += $@" and Ativo = '{ativo}'";

			// Substring(5) strips the leading " and ", e.g. " and Ativo = 'True'" becomes "Ativo =
			// 'True'".
			if (!string.IsNullOrWhiteSpace(where)) query = $@"select * from ({query}) as sw where {where.Substring(5)}";

			return query;
		}

		public override List<entities.TabelaPreco> GetAll(string sortExpression, int skip, int take)
		{
			// "ModificadoEm desc" is passed as the default ordering, the same one the filtered
			// paged GetAll uses.
			return base.GetAll(sortExpression.ToDefault("ModificadoEm desc"), skip, take);
		}

		public List<entities.TabelaPreco> GetAll(string chaves, bool? ativo)
		{
			var query = QueryAll(chaves, ativo);

			List<Dictionary<string, object>> response = Command.ExecuteReader(query);
			List<entities.TabelaPreco> lista = ConvertData(response);

			return lista;
		}

		public List<entities.TabelaPreco> GetAll(string chaves, bool? ativo, string sortExpression, int skip, int take)
		{
			var query = QueryAll(chaves, ativo);

			List<Dictionary<string, object>> response = Command.ExecuteReader(query, sortExpression.ToDefault("ModificadoEm desc"), skip, take);
			List<entities.TabelaPreco> lista = ConvertData(response);

			return lista;
		}

		public int Count(string chaves, bool? ativo)
		{
			var query = $"select count(0) from ({QueryAll(chaves, ativo)}) sc";
			var response = Command.ExecuteScalar(query).ToInt32();

			return response;
		}

		public override void BuildSaveCommand(entities.TabelaPreco entity)
		{
			base.BuildSaveCommand(entity);

			TableCommandFragmentGenerator dadosCidade = CommandBuilder.AddTableFragment(TableName, ChangeKind);
			dadosCidade.DataQuery.AddColumnItem("ID", entity.ID, true);
			// Periodo must be non-null.
			dadosCidade.DataQuery.AddColumnItem("StartsOn", entity.Periodo.Inicio);
			// A null Termino is stored as ten years after the moment of saving, so saving the same
			// open-ended table twice moves its stored end forward.
			dadosCidade.DataQuery.AddColumnItem("FinishesOn", entity.Periodo.Termino ?? DateTime.Now.AddYears(10));
			// When TabelaOrigem or CanalVenda is null, their columns are left out of the fragment
			// rather than written as null.
			if (entity.TabelaOrigem != null) dadosCidade.DataQuery.AddColumnItem("PriceTableBaseID", entity.TabelaOrigem?.ID);
			if (entity.CanalVenda != null)
			{
				dadosCidade.DataQuery.AddColumnItem("AllowedToStore", entity.CanalVenda.Loja);
				dadosCidade.DataQuery.AddColumnItem("AllowedToFranchising", entity.CanalVenda.Franquia);
				dadosCidade.DataQuery.AddColumnItem("AllowedToSFA", entity.CanalVenda.AFV);
				dadosCidade.DataQuery.AddColumnItem("AllowedToB2B", entity.CanalVenda.B2B);
				dadosCidade.DataQuery.AddColumnItem("AllowedToB2C", entity.CanalVenda.Catalogo);
			}
			dadosCidade.DataQuery.AddColumnItem("RateOverPriceTableBase", entity.PercentualSobreTabelaOrigem);
            dadosCidade.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

			// A null list counts as empty. Each row gets its own change kind from
			// GetChangeKindFor, and its PriceTableID always comes from the table being saved,
			// never from item.TabelaPreco.
			foreach (entities.PrecoProduto item in entity.PrecosProdutos ?? new List<entities.PrecoProduto>())
			{
				TableCommandFragmentGenerator gerenciadorPrecoProduto = CommandBuilder.AddTableFragment("ProductPrice", GetChangeKindFor("ProductPrice", item));
				gerenciadorPrecoProduto.DataQuery.AddColumnItem("ID", item.ID, true);
				gerenciadorPrecoProduto.DataQuery.AddColumnItem("PriceTableID", entity.ID);
				// A null Produto or Variante leaves its column out; Promocao and its Periodo must
				// be non-null for every item.
				if (item.Produto != null) gerenciadorPrecoProduto.DataQuery.AddColumnItem("ProductID", item.Produto.ID.ToNullIfEmpty());
				if (item.Variante != null) gerenciadorPrecoProduto.DataQuery.AddColumnItem("ProductVariantID", item?.Variante.ID.ToNullIfEmpty());
				gerenciadorPrecoProduto.DataQuery.AddColumnItem("Price1", item.Preco1);
				gerenciadorPrecoProduto.DataQuery.AddColumnItem("Price2", item.Preco2);
				gerenciadorPrecoProduto.DataQuery.AddColumnItem("Price3", item.Preco3);
				gerenciadorPrecoProduto.DataQuery.AddColumnItem("Price4", item.Preco4);
				gerenciadorPrecoProduto.DataQuery.AddColumnItem("StartedOn", item.Promocao.Periodo.Inicio);
				gerenciadorPrecoProduto.DataQuery.AddColumnItem("FinishedOn", item.Promocao.Periodo.Termino);
				gerenciadorPrecoProduto.DataQuery.AddColumnItem("Discount", item.Promocao.PercentualDesconto);
				gerenciadorPrecoProduto.DataQuery.AddColumnItem("LimitDiscount", item.Promocao.LimiteDesconto);
                gerenciadorPrecoProduto.DataQuery.AddWhereItem(new PairColumnValue("ID", item.ID), Conditional.Equal);
			}

			foreach (entities.PrecoServico item in entity.PrecosServicos ?? new List<entities.PrecoServico>())
			{
				TableCommandFragmentGenerator gerenciadorPrecoServico = CommandBuilder.AddTableFragment("ServicePrice", GetChangeKindFor("ServicePrice", item));
				gerenciadorPrecoServico.DataQuery.AddColumnItem("ID", item.ID, true);
				gerenciadorPrecoServico.DataQuery.AddColumnItem("PriceTableID", entity.ID);
				// A null Servico leaves ServiceID out; Preco goes to Price1 as in PrecoServico.
				if (item.Servico != null) gerenciadorPrecoServico.DataQuery.AddColumnItem("ServiceID", item.Servico.ID.ToNullIfEmpty());
				gerenciadorPrecoServico.DataQuery.AddColumnItem("Price1", item.Preco);
                gerenciadorPrecoServico.DataQuery.AddWhereItem(new PairColumnValue("ID", item.ID), Conditional.Equal);
			}
		}

		public override void Delete(Guid id)
		{
			// The child price deletes are queued only when Get finds the table, and before
			// base.Delete is called; base.Delete runs either way.
			var obj = Get(id);
			if (obj != null)
			{
				var sql = $"delete from ProductPrice where PriceTableID = '{id}'";
				CommandBuilder.AddConstantFragment(sql);

				sql = $"delete from ServicePrice where PriceTableID = '{id}'";
				CommandBuilder.AddConstantFragment(sql);
			}

			base.Delete(id);
		}

		#region PrecoProduto

		/// <summary>
		/// These region methods only forward to the child repositories, so the filter and null
		/// rules are those of PrecoProduto and PrecoServico.
		/// </summary>
		public entities.PrecoProduto GetPrecoProduto(Guid id)
		{
			entities.PrecoProduto o = _precoProduto.Get(id);
			return o;
		}

		public List<entities.PrecoProduto> GetAllPrecoProduto(entities.PrecoProduto filtro)
		{
			List<entities.PrecoProduto> lista = _precoProduto.GetAll(filtro);
			return lista;
		}

		public List<entities.PrecoProduto> GetAllPrecoProduto(entities.PrecoProduto filtro, string sortExpression, int skip, int take)
		{
			List<entities.PrecoProduto> lista = _precoProduto.GetAll(filtro, sortExpression, skip, take);

			return lista;
		}

		public int CountPrecoProduto(entities.PrecoProduto filtro)
		{
			int count = _precoProduto.Count(filtro);
			return count;
		}

		public entities.PrecoProduto SavePrecoProduto(entities.PrecoProduto item)
		{
			item = _precoProduto.Save(item);
			return item;
		}

		public void DeletePrecoProduto(Guid id)
		{
			_precoProduto.Delete(id);
		}

		#endregion

		#region PrecoServico

		public entities.PrecoServico GetPrecoServico(Guid id)
		{
			entities.PrecoServico o = _precoServico.Get(id);
			return o;
		}

		public List<entities.PrecoServico> GetAllPrecoServico(entities.PrecoServico filtro)
		{
			List<entities.PrecoServico> lista = _precoServico.GetAll(filtro);
			return lista;
		}

		public List<entities.PrecoServico> GetAllPrecoServico(entities.PrecoServico filtro, string sortExpression, int skip, int take)
		{
			List<entities.PrecoServico> lista = _precoServico.GetAll(filtro, sortExpression, skip, take);

			return lista;
		}

		public int CountPrecoServico(entities.PrecoServico filtro)
		{
			int count = _precoServico.Count(filtro);
			return count;
		}

		public entities.PrecoServico SavePrecoServico(entities.PrecoServico item)
		{
			item = _precoServico.Save(item);
			return item;
		}

		public void DeletePrecoServico(Guid id)
		{
			_precoServico.Delete(id);
		}

		#endregion
	}
}
