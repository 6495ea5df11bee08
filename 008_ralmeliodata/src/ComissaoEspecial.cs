using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
	/// <summary>
	/// Data access for special commissions between a customer and a sales rep. Rows are read from
	/// the CComissaoEspecial view and saved to the "CustomerSeller" table.
	/// </summary>
	public class ComissaoEspecial : Base<entities.ComissaoEspecial>
	{
		public ComissaoEspecial(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
			: base("CustomerSeller", commandBuilder, syncTaskProvider) { }

		public ComissaoEspecial()
			: base("CustomerSeller") { }

		/// <summary>
		/// Customer and rep are each known only by their Empresa. Both commission values stay null
		/// when the column holds no value.
		/// </summary>
		protected override List<entities.ComissaoEspecial> ConvertData(List<Dictionary<string, object>> data)
		{
			var result = data.Select(item => new entities.ComissaoEspecial
			{
				ID = item.GetValue("ID").ToGuid(),
				Cliente = new entities.Cliente
				{
					Empresa = new entities.Empresa
					{
						ID = item.GetValue("Cliente.Empresa.ID").ToGuid(),
						Codigo = item.GetValue("Cliente.Empresa.Codigo").ToString(),
						Nome = item.GetValue("Cliente.Empresa.Nome").ToString()
					}
				},
				Representante = new entities.Vendedor
				{
					Empresa = new entities.Empresa
					{
						ID = item.GetValue("Representante.Empresa.ID").ToGuid(),
						Codigo = item.GetValue("Representante.Empresa.Codigo").ToString(),
						Nome = item.GetValue("Representante.Empresa.Nome").ToString()
					},
				},
				Comissao = item.GetValue("Comissao").ToDoubleNullable(),
				ComissaoGerente = item.GetValue("ComissaoGerente").ToDoubleNullable()
			}).ToList();

			return result;
		}

		public override void BuildSaveCommand(entities.ComissaoEspecial entity)
		{
			base.BuildSaveCommand(entity);

			var table = CommandBuilder.AddTableFragment(TableName, ChangeKind);

			// The row is keyed by ID. The same ID is also used as the where item, so an update
			// touches only this row.
			table.DataQuery.AddColumnItem("ID", entity.ID, true);

			table.DataQuery.AddColumnItem("CustomerID", entity.Cliente.Empresa.ID);
			table.DataQuery.AddColumnItem("SellerID", entity.Representante.Empresa.ID);
			table.DataQuery.AddColumnItem("Commission", entity.Comissao);
			table.DataQuery.AddColumnItem("ManagerCommission", entity.ComissaoGerente);

			table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID));
		}

		protected override string GetQuery()
		{
			var sql = @"select a.*
	                from [CComissaoEspecial] a
                ";

			return sql;
		}

		/// <summary>
		/// Each filter is optional. With neither given, the query returns every commission. With
		/// both given, they are joined by "and". Substring(5) removes the first " and ".
		/// </summary>
		private string QueryAllComissaoEspecial(Guid? clienteID, Guid? representanteID)
		{
			var sql = Query;

			var filter = string.Empty;
			if (clienteID.HasValue) filter += string.Format(" and [Cliente.Empresa.ID] = '{0}'", clienteID.Value);
			if (representanteID.HasValue) filter += string.Format(" and [Representante.Empresa.ID] = '{0}'", representanteID.Value);

			if (!string.IsNullOrWhiteSpace(filter))
				sql = string.Format("select * from ({0}) as sw where {1}", sql, filter.Substring(5));

			return sql;
		}

		/// <summary>
		/// SingleOrDefault returns null when no row has this ID, and throws if the view returns
		/// more than one.
		/// </summary>
		public entities.ComissaoEspecial GetComissaoEspecial(Guid id)
		{
			var sql = string.Format("select * from ({0}) as sub where sub.ID = '{1}'", Query, id);
			var tempResult = Command.ExecuteReader(sql);
			var result = this.ConvertData(tempResult).SingleOrDefault();
			return result;
		}

		public List<entities.ComissaoEspecial> GetAllComissaoEspecial(Guid? clienteID, Guid? representanteID)
		{
			var query = QueryAllComissaoEspecial(clienteID, representanteID);
			var tempResult = Command.ExecuteReader(query);
			List<entities.ComissaoEspecial> result = ConvertData(tempResult);
			return result;
		}
	}
}
