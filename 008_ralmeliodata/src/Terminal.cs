using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
	/// <summary>
	/// Data access for cash-register terminals. Rows are read from the CTerminal view and saved to
	/// the "cashregister" table.
	/// </summary>
	public class Terminal : Base<entities.Terminal>
	{
		public Terminal(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
			: base("cashregister", commandBuilder, syncTaskProvider) { }

		public Terminal()
			: base("cashregister") { }

		/// <summary>
		/// The view is flat, so a nested property is read from a dotted column such as
		/// "Filial.Empresa.ID". Each row is treated as a store: IndicaLoja is always true and
		/// Terminais starts as an empty list.
		/// </summary>
		protected override List<entities.Terminal> ConvertData(List<Dictionary<string, object>> data)
		{
			var result = data.Select(item => new entities.Terminal
			{
				ID = item.GetValue("ID").ToGuid(),
				Codigo = item.GetValue("Codigo").ToString(),
				Apelido = item.GetValue("Apelido").ToString(),
				IP = item.GetValue("IP").ToString(),
				Filial = new entities.Filial
				{
					Empresa = new entities.Empresa
					{
						ID = item.GetValue("Filial.Empresa.ID").ToGuid(),
						Codigo = item.GetValue("Filial.Empresa.Codigo").ToString(),
						Nome = item.GetValue("Filial.Empresa.Nome").ToString()
					},
					CodigoLoja = item.GetValue("Filial.CodigoLoja").ToString(),
					IndicaLoja = true,
					Terminais = new List<entities.Terminal>()
				},
				IndicaTerminalConsultaCliente = item.GetValue("IndicaTerminalConsultaCliente").ToBoolean(),
				IndicaTerminalConsultaProduto = item.GetValue("IndicaTerminalConsultaProduto").ToBoolean(),
				IndicaTerminalPreVenda = item.GetValue("IndicaTerminalPreVenda").ToBoolean(),
			}).ToList();

			return result;
		}

		/// <summary>
		/// The argument is compared with the branch's company ID, Filial.Empresa.ID, so a filter is
		/// always present. Substring(5) removes the leading " and " (five characters).
		/// </summary>
		private string QueryAll(Guid filialID)
		{
			var sql = Query;

			var filter = string.Empty;
			filter += string.Format(" and [Filial.Empresa.ID] = '{0}'", filialID);

			if (!string.IsNullOrWhiteSpace(filter))
				sql = string.Format("select * from ({0}) as sw where {1}", sql, filter.Substring(5));

			return sql;
		}

		/// <summary>
		/// Returns every terminal whose Filial.Empresa.ID equals the given ID. The result is empty
		/// when no row matches.
		/// </summary>
		public List<entities.Terminal> GetAll(Guid filialID)
		{
			var query = QueryAll(filialID);
			var tempResult = Command.ExecuteReader(query);

			List<entities.Terminal> result = ConvertData(tempResult);
			return result;
		}

		/// <summary>
		/// The base call runs first, so ChangeKind is set before the table fragment is added. A
		/// flag left null is saved as false.
		/// </summary>
		public override void BuildSaveCommand(entities.Terminal entity)
		{
			base.BuildSaveCommand(entity);

			var table = CommandBuilder.AddTableFragment(TableName, ChangeKind);

			table.DataQuery.AddColumnItem("ID", entity.ID, true);
			table.DataQuery.AddColumnItem("Code", entity.Codigo);
			table.DataQuery.AddColumnItem("IP", (entity.IP));
			table.DataQuery.AddColumnItem("BusinessUnitID", entity.Filial.Empresa.ID);
			table.DataQuery.AddColumnItem("IsCustomerTerminal", (entity.IndicaTerminalConsultaCliente ?? false));
			table.DataQuery.AddColumnItem("IsPresaleTerminal", (entity.IndicaTerminalPreVenda ?? false));
			table.DataQuery.AddColumnItem("IsProductTerminal", (entity.IndicaTerminalConsultaProduto ?? false));

			table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID));
		}

		protected override string GetQuery()
		{
			var sql = @"select a.* 
                    from [CTerminal] a
                ";

			return sql;
		}
	}
}
