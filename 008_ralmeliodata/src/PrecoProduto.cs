using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
	/// <summary>
	/// Reads rows from [CPrecoProduto], whose columns carry dotted names such as "TabelaPreco.ID",
	/// and saves into ProductPrice, whose column names differ (Preco1 is saved as Price1).
	/// </summary>
	public class PrecoProduto : Base<entities.PrecoProduto>
	{
        public PrecoProduto(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("ProductPrice", commandBuilder, syncTaskProvider)
		{
		}

        public PrecoProduto() : base("ProductPrice")
        {
        }

		protected override string GetQuery()
		{
			return @"select a.*
					from [CPrecoProduto] a
                ";
		}

		protected override List<entities.PrecoProduto> ConvertData(List<Dictionary<string, object>> data)
		{
			// Every key read here must be a column of [CPrecoProduto]; a missing one makes the
			// dictionary indexer throw KeyNotFoundException.
			List<entities.PrecoProduto> lista = data.Select(item => new entities.PrecoProduto
			{
				ID = item["ID"].ToGuid(),
				TabelaPreco = new entities.TabelaPreco { ID = item["TabelaPreco.ID"].ToGuid(), Codigo = item["TabelaPreco.Codigo"].ToString(), Nome = item["TabelaPreco.Nome"].ToString() },
				Produto = new entities.Produto { ID = item["Produto.ID"].ToGuid(), Codigo = item["Produto.Codigo"].ToString(), Nome = item["Produto.Nome"].ToString() },
				Variante = new entities.Variante { ID = item["Variante.ID"].ToGuid(), Codigo = item["Variante.Codigo"].ToString(), Nome = item["Variante.Nome"].ToString() },
				Preco1 = item["Preco1"].ToDecimal(),
				Preco2 = item["Preco2"].ToDecimal(),
				Preco3 = item["Preco3"].ToDecimal(),
				Preco4 = item["Preco4"].ToDecimal(),
				Promocao = new TabelaPrecoPromocao
				{
					LimiteDesconto = item["Promocao.LimiteDesconto"].ToDouble(),
					PercentualDesconto = item["Promocao.PercentualDesconto"].ToDouble(),
					Periodo = new Periodo
					{
						Inicio = item["Promocao.Periodo.Inicio"].ToDateTimeNullable(),
						Termino = item["Promocao.Periodo.Termino"].ToDateTimeNullable()
					}
				}
			}).ToList();

			return lista;
		}

		public string QueryAll(entities.PrecoProduto filtro)
		{
			string query = GetQuery();
			// Each clause starts with " and ", so clauses can be appended in any combination.
			string where = string.Empty;
			if (filtro != null)
			{
				if (filtro.ID != Guid.Empty) where += $@" and [ID] = '{filtro.ID}'";

				if (filtro.TabelaPreco != null)
				{
					if (filtro.TabelaPreco.ID != Guid.Empty) where += $" and [TabelaPreco.ID] = '{filtro.TabelaPreco.ID}'";
					// Single quotes are doubled so the value stays inside the SQL string literal;
					// the Nome filters use like with a trailing % for a prefix match.
					if (!string.IsNullOrWhiteSpace(filtro.TabelaPreco.Codigo)) where += $" and [TabelaPreco.Codigo] = '{filtro.TabelaPreco.Codigo.Replace("'", "''")}'";
					if (!string.IsNullOrWhiteSpace(filtro.TabelaPreco.Nome)) where += $" and [TabelaPreco.Nome] like '{filtro.TabelaPreco.Nome.Replace("'", "''")}%'";
				}

				if (filtro.Produto != null)
				{
					if (filtro.Produto.ID != Guid.Empty) where += $" and [Produto.ID] = '{filtro.Produto.ID}'";
					if (!string.IsNullOrWhiteSpace(filtro.Produto.Codigo)) where += $" and [Produto.Codigo] = '{filtro.Produto.Codigo.Replace("'", "''")}'";
					if (!string.IsNullOrWhiteSpace(filtro.Produto.Nome)) where += $" and [Produto.Nome] like '{filtro.Produto.Nome.Replace("'", "''")}%'";
				}

				if (filtro.Variante != null)
				{
					if (filtro.Variante.ID != Guid.Empty) where += $" and [Variante.ID] = '{filtro.Variante.ID}'";
					if (!string.IsNullOrWhiteSpace(filtro.Variante.Codigo)) where += $" and [Variante.Codigo] = '{filtro.Variante.Codigo.Replace("'", "''")}'";
					if (!string.IsNullOrWhiteSpace(filtro.Variante.Nome)) where += $" and [Variante.Nome] like '{filtro.Variante.Nome.Replace("'", "''")}%'";
				}
			}
			// Substring(5) drops the " and " before the first clause, e.g. " and [ID] = 'x'"
			// becomes "[ID] = 'x'". With no filter values set, the base query is returned
			// unfiltered.
			if (!string.IsNullOrWhiteSpace(where)) query = "select * from (" + query + ") sw where " + where.Substring(5);
			return query;
		}

		public List<entities.PrecoProduto> GetAll(entities.PrecoProduto filtro)
		{
			string query = QueryAll(filtro);

			List<Dictionary<string, object>> response = Command.ExecuteReader(query);
			List<entities.PrecoProduto> lista = ConvertData(response);

			return lista;
		}

		public List<entities.PrecoProduto> GetAll(entities.PrecoProduto filtro, string sortExpression, int skip, int take)
		{
			string query = QueryAll(filtro);

			List<Dictionary<string, object>> response = Command.ExecuteReader(query, sortExpression, skip, take);
			List<entities.PrecoProduto> lista = ConvertData(response);

			return lista;
		}

		public int Count(entities.PrecoProduto filtro)
		{
			string query = QueryAll(filtro);
			// Counts over the same filtered query, so Count agrees with GetAll for the same
			// filter.
			query = "select count(0) from (" + query + ") sc";
			int count = Command.ExecuteScalar(query).ToInt32();

			return count;
		}

		public override void BuildSaveCommand(entities.PrecoProduto entity)
		{
			// Runs before the fragment below, which is added with ChangeKind.
			base.BuildSaveCommand(entity);

			TableCommandFragmentGenerator dadosCidade = CommandBuilder.AddTableFragment(TableName, ChangeKind);
			dadosCidade.DataQuery.AddColumnItem("ID", entity.ID, true);
			// TabelaPreco, Produto, Promocao and Promocao.Periodo must be non-null; only Variante
			// may be null, which writes a null ProductVariantID.
			dadosCidade.DataQuery.AddColumnItem("PriceTableID", entity.TabelaPreco.ID);
			dadosCidade.DataQuery.AddColumnItem("ProductID", entity.Produto.ID);
			dadosCidade.DataQuery.AddColumnItem("ProductVariantID", entity?.Variante?.ID);
			dadosCidade.DataQuery.AddColumnItem("Price1", entity.Preco1);
			dadosCidade.DataQuery.AddColumnItem("Price2", entity.Preco2);
			dadosCidade.DataQuery.AddColumnItem("Price3", entity.Preco3);
            dadosCidade.DataQuery.AddColumnItem("Price4", entity.Preco4);
			dadosCidade.DataQuery.AddColumnItem("StartedOn", entity.Promocao.Periodo.Inicio);
			dadosCidade.DataQuery.AddColumnItem("FinishedOn", entity.Promocao.Periodo.Termino);
			dadosCidade.DataQuery.AddColumnItem("Discount", entity.Promocao.PercentualDesconto);
			dadosCidade.DataQuery.AddColumnItem("LimitDiscount", entity.Promocao.LimiteDesconto);

			dadosCidade.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
		}
	}
}
