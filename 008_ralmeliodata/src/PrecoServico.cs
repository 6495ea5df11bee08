using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
	/// <summary>
	/// Same pattern as PrecoProduto for service prices: reads [CPrecoServico] and saves into
	/// ServicePrice.
	/// </summary>
	public class PrecoServico : Base<entities.PrecoServico>
	{
        public PrecoServico(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("ServicePrice", commandBuilder, syncTaskProvider)
		{
		}

        public PrecoServico() : base("ServicePrice")
        {
        }

		protected override string GetQuery()
		{
			return @"select a.*
					from [CPrecoServico] a
                ";
		}

		protected override List<entities.PrecoServico> ConvertData(List<Dictionary<string, object>> data)
		{
			// Each key must exist as a column of [CPrecoServico], or the indexer throws.
			List<entities.PrecoServico> lista = data.Select(item => new entities.PrecoServico
			{
				ID = item["ID"].ToGuid(),
				TabelaPreco = new entities.TabelaPreco { ID = item["TabelaPreco.ID"].ToGuid(), Codigo = item["TabelaPreco.Codigo"].ToString(), Nome = item["TabelaPreco.Nome"].ToString() },
				Servico = new entities.Servico { ID = item["Servico.ID"].ToGuid(), Codigo = item["Servico.Codigo"].ToString(), Nome = item["Servico.Nome"].ToString() },
				Preco = item["Preco"].ToDecimal()
			}).ToList();

			return lista;
		}

		public string QueryAll(entities.PrecoServico filtro)
		{
			string query = GetQuery();
			string where = string.Empty;
			if (filtro != null)
			{
				if (filtro.ID != Guid.Empty) where += $@" and [ID] = '{filtro.ID}'";

				if (filtro.TabelaPreco != null)
				{
					if (filtro.TabelaPreco.ID != Guid.Empty) where += $" and [TabelaPreco.ID] = '{filtro.TabelaPreco.ID}'";
					if (!string.IsNullOrWhiteSpace(filtro.TabelaPreco.Codigo)) where += $" and [TabelaPreco.Codigo] = '{filtro.TabelaPreco.Codigo.Replace("'", "''")}'";
					if (!string.IsNullOrWhiteSpace(filtro.TabelaPreco.Nome)) where += $" and [TabelaPreco.Nome] like '{filtro.TabelaPreco.Nome.Replace("'", "''")}%'";
				}

				if (filtro.Servico != null)
				{
					if (filtro.Servico.ID != Guid.Empty) where += $" and [Servico.ID] = '{filtro.Servico.ID}'";
					if (!string.IsNullOrWhiteSpace(filtro.Servico.Codigo)) where += $" and [Servico.Codigo] = '{filtro.Servico.Codigo.Replace("'", "''")}'";
					if (!string.IsNullOrWhiteSpace(filtro.Servico.Nome)) where += $" and [Servico.Nome] like '{filtro.Servico.Nome.Replace("'", "''")}%'";
				}
			}
			// Substring(5) strips the " and " in front of the first clause; with no filter values
			// set, the base query is returned as is.
			if (!string.IsNullOrWhiteSpace(where)) query = "select * from (" + query + ") sw where " + where.Substring(5);
			return query;
		}

		public List<entities.PrecoServico> GetAll(entities.PrecoServico filtro)
		{
			string query = QueryAll(filtro);

			List<Dictionary<string, object>> response = Command.ExecuteReader(query);
			List<entities.PrecoServico> lista = ConvertData(response);

			return lista;
		}

		public List<entities.PrecoServico> GetAll(entities.PrecoServico filtro, string sortExpression, int skip, int take)
		{
			string query = QueryAll(filtro);

			List<Dictionary<string, object>> response = Command.ExecuteReader(query, sortExpression, skip, take);
			List<entities.PrecoServico> lista = ConvertData(response);

			return lista;
		}

		public int Count(entities.PrecoServico filtro)
		{
			string query = QueryAll(filtro);
			// Counts over the same filtered query GetAll runs, so paging totals match.
			query = "select count(0) from (" + query + ") sc";
			int count = Command.ExecuteScalar(query).ToInt32();

			return count;
		}

		public override void BuildSaveCommand(entities.PrecoServico entity)
		{
			// Runs before the fragment below, which is added with ChangeKind.
			base.BuildSaveCommand(entity);

			TableCommandFragmentGenerator dadosCidade = CommandBuilder.AddTableFragment(TableName, ChangeKind);
			dadosCidade.DataQuery.AddColumnItem("ID", entity.ID, true);
			// TabelaPreco and Servico must be non-null here.
			dadosCidade.DataQuery.AddColumnItem("PriceTableID", entity.TabelaPreco.ID);
			dadosCidade.DataQuery.AddColumnItem("ServiceID", entity.Servico.ID);
			// The single Preco value is stored in the Price1 column.
			dadosCidade.DataQuery.AddColumnItem("Price1", entity.Preco);

            dadosCidade.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
		}
	}
}
