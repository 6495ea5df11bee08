using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
	/// <summary>
	/// Data access for states. Rows are read from the CEstado view and saved to the "State" table.
	/// </summary>
	public class Estado : Base<entities.Estado>
	{
		public Estado(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
			: base("State", commandBuilder, syncTaskProvider) { }

		public Estado()
			: base("State") { }

		protected override List<entities.Estado> ConvertData(List<Dictionary<string, object>> data)
		{
			var result = data.Select(item => new entities.Estado
			{
				ID = item.GetValue("ID").ToGuid(),
				Nome = item.GetValue("Nome").ToString(),
				Sigla = item.GetValue("Sigla").ToString(),
				CodigoIBGE = item.GetValue("CodigoIBGE").ToString(),
				Regiao = new entities.Regiao
				{
					ID = item.GetValue("Regiao.ID").ToGuid(),
					Nome = item.GetValue("Regiao.Nome").ToString(),
				}
			}).ToList();

			return result;
		}

		protected override string GetQuery()
		{
			var sql = @"select a.*
                    from [CEstado] a
                ";

			return sql;
		}

		/// <summary>
		/// The search key is matched against the name, abbreviation, region name and federal code
		/// joined together. Exact-match filters double any single quote so that the value stays
		/// inside its literal; for example, O'X becomes 'O''X'.
		/// </summary>
		private string QueryAll(string chaves, entities.Estado filtro)
		{
			var sql = Query;

			var filter = string.Empty;
			if (!string.IsNullOrWhiteSpace(chaves))
				filter += " and (coalesce([Nome], '') + coalesce([Sigla], '') + coalesce([Regiao.Nome], '') + coalesce([CodigoIBGE], '') like '" + chaves.ToSqlSearchKey() + "')";

			if (filtro != null)
			{
				// An empty ID adds no condition.
				if (filtro.ID.ToNullIfEmpty() != null) filter += string.Format(" and [ID] = '{0}'", filtro.ID);
				if (!string.IsNullOrWhiteSpace(filtro.Nome)) filter += " and [Nome] = '" + filtro.Nome.Replace("'", "''") + "'";
				if (!string.IsNullOrWhiteSpace(filtro.Sigla)) filter += " and [Sigla] = '" + filtro.Sigla.Replace("'", "''") + "'";
				if (!string.IsNullOrWhiteSpace(filtro.Regiao?.Nome)) filter += " and [Regiao.Nome] = '" + filtro.Regiao.Nome.Replace("'", "''") + "'";
				if (!string.IsNullOrWhiteSpace(filtro.CodigoIBGE)) filter += " and [CodigoIBGE] = '" + filtro.CodigoIBGE.Replace("'", "''") + "'";
			}

			if (!string.IsNullOrWhiteSpace(filter))
				sql = "select * from (" + sql + ") as sw where " + filter.Substring(5);

			return sql;
		}

		public List<entities.Estado> GetAll(string chaves, entities.Estado filtro)
		{
			var query = QueryAll(chaves, filtro);
			var tempResult = Command.ExecuteReader(query);

			List<entities.Estado> result = ConvertData(tempResult);
			return result;
		}

		/// <summary>
		/// When Regiao is null, AreaID is left out of the command entirely rather than written as
		/// null.
		/// </summary>
		public override void BuildSaveCommand(entities.Estado entity)
		{
			base.BuildSaveCommand(entity);

			var table = CommandBuilder.AddTableFragment(TableName, ChangeKind);

			table.DataQuery.AddColumnItem("ID", entity.ID, true);
			table.DataQuery.AddColumnItem("Name", (entity.Nome));
			table.DataQuery.AddColumnItem("Abbreviation", (entity.Sigla));
			table.DataQuery.AddColumnItem("FederalCode", (entity.CodigoIBGE));
			if (entity.Regiao != null) table.DataQuery.AddColumnItem("AreaID", (entity.Regiao.ID.ToNullIfEmpty()));

			table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID));
		}
	}
}
