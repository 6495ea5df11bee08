using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
	/// <summary>
	/// Data access for addresses. Rows are read from the CEndereco view and saved to the "Address"
	/// table.
	/// </summary>
	public class Endereco : Base<entities.Endereco>
	{
		public Endereco(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
			: base("Address", commandBuilder, syncTaskProvider) { }

		public Endereco()
			: base("Address") { }

		/// <summary>
		/// Tipo falls back to Comercial and the coordinates fall back to 0 when their columns are
		/// unreadable. Contato and Empresa carry only their IDs.
		/// </summary>
		protected override List<entities.Endereco> ConvertData(List<Dictionary<string, object>> data)
		{
			var result = data.Select(item => new entities.Endereco
			{
				ID = item.GetValue("ID").ToGuid(),
				Tipo = item.GetValue("Tipo").ToEnum<EnderecoTipo>(EnderecoTipo.Comercial),
				Nome = item.GetValue("Nome").ToString(),
				Linha1 = item.GetValue("Linha1").ToString(),
				Linha2 = item.GetValue("Linha2").ToString(),
				Linha3 = item.GetValue("Linha3").ToString(),
				Bairro = item.GetValue("Bairro").ToString(),
				Cep = item.GetValue("CEP").ToString(),
				Cidade = new entities.Cidade
				{
					Nome = item.GetValue("Cidade.Nome").ToString(),
					CodigoIBGE = item.GetValue("Cidade.CodigoIBGE").ToString()
				},
				Estado = new entities.Estado
				{
					Nome = item.GetValue("Estado.Nome").ToString(),
					Sigla = item.GetValue("Estado.Sigla").ToString(),
					CodigoIBGE = item.GetValue("Estado.CodigoIBGE").ToString()
				},
				Latitude = item.GetValue("Latitude").ToDouble(0d),
				Longitude = item.GetValue("Longitude").ToDouble(0d),
				Pais = item.GetValue("Pais").ToString(),
				Contato = new entities.Contato
				{
					ID = item.GetValue("Contato.ID").ToGuid()
				},
				Empresa = new entities.Empresa
				{
					ID = item.GetValue("Empresa.ID").ToGuid()
				}
			}).ToList();

			return result;
		}

		protected override string GetQuery()
		{
			var sql = @"select a.*
                    from [CEndereco] a
                ";

			return sql;
		}

		/// <summary>
		/// The search key is matched against a single string built from all text columns joined
		/// together. Each column is wrapped in coalesce because one NULL would make the whole
		/// string NULL and hide the row. An empty Guid on Contato or Empresa counts as "no filter".
		/// </summary>
		private string QueryAll(string chaves, entities.Endereco filtro)
		{
			var sql = Query;

			var filter = string.Empty;
			if (!string.IsNullOrWhiteSpace(chaves))
				filter += " and (coalesce([Nome], '') + coalesce([Linha1], '') + coalesce([Linha2], '') + coalesce([Linha3], '') + coalesce([Bairro], '') + coalesce([Estado.Nome], '') + coalesce([Cidade.Nome], '') + coalesce([CEP], '') like '" + chaves.ToSqlSearchKey() + "')";

			if (filtro != null)
			{
				// Tipo is compared by its integer value, since that is how it is stored in
				// TypeCode.
				if (filtro.Tipo.HasValue) filter += string.Format(" and [Tipo] = '{0}'", (int)filtro.Tipo.Value);
				if (filtro.Contato?.ID.ToNullIfEmpty() != null) filter += string.Format(" and [Contato.ID] = '{0}'", filtro.Contato.ID);
				if (filtro.Empresa?.ID.ToNullIfEmpty() != null) filter += string.Format(" and [Empresa.ID] = '{0}'", filtro.Empresa.ID);
			}

			if (!string.IsNullOrWhiteSpace(filter))
				sql = "select * from (" + sql + ") as sw where " + filter.Substring(5);

			return sql;
		}

		public List<entities.Endereco> GetAll(string chaves, entities.Endereco filtro)
		{
			var query = QueryAll(chaves, filtro);
			var tempResult = Command.ExecuteReader(query);

			List<entities.Endereco> result = ConvertData(tempResult);
			return result;
		}

		/// <summary>
		/// Builds a filter entity that holds only the arguments given, so null arguments add no
		/// condition.
		/// </summary>
		public List<entities.Endereco> GetAll(string chaves, EnderecoTipo? tipo, Guid? contatoID, Guid? empresaID)
		{
			var filtro = new entities.Endereco();
			if (tipo.HasValue) filtro.Tipo = tipo;
			if (contatoID.HasValue) filtro.Contato = new entities.Contato { ID = contatoID.Value };
			if (empresaID.HasValue) filtro.Empresa = new entities.Empresa { ID = empresaID.Value };

			var query = QueryAll(chaves, filtro);
			var tempResult = Command.ExecuteReader(query);

			List<entities.Endereco> result = ConvertData(tempResult);
			return result;
		}

		public override void BuildSaveCommand(entities.Endereco entity)
		{
			base.BuildSaveCommand(entity);

			var table = CommandBuilder.AddTableFragment(TableName, ChangeKind);

			table.DataQuery.AddColumnItem("ID", entity.ID, true);
			// The view's Portuguese names map to the table's English columns here.
			table.DataQuery.AddColumnItem("TypeCode", (int?)entity.Tipo);
			table.DataQuery.AddColumnItem("Name", (entity.Nome));
			table.DataQuery.AddColumnItem("Line1", (entity.Linha1));
			table.DataQuery.AddColumnItem("Line2", (entity.Linha2));
			table.DataQuery.AddColumnItem("Line3", (entity.Linha3));
			table.DataQuery.AddColumnItem("City", (entity.Cidade?.Nome));
			table.DataQuery.AddColumnItem("CityFederalCode", (entity.Cidade?.CodigoIBGE));
			table.DataQuery.AddColumnItem("State", (entity.Estado?.Sigla));
			table.DataQuery.AddColumnItem("StateFederalCode", (entity.Estado?.CodigoIBGE));
			table.DataQuery.AddColumnItem("Region", (entity.Bairro));
			table.DataQuery.AddColumnItem("PostalCode", (entity.Cep));
			// These columns have no matching property on the entity and are always written as
			// empty strings.
			table.DataQuery.AddColumnItem("FreightTermsCode", (""));
			table.DataQuery.AddColumnItem("ShippingMethodCode", (""));
			table.DataQuery.AddColumnItem("ContactName", (""));
			table.DataQuery.AddColumnItem("Telephone", (""));
			table.DataQuery.AddColumnItem("Fax", (""));
			table.DataQuery.AddColumnItem("Country", (entity.Pais));
			table.DataQuery.AddColumnItem("Latitude", entity.Latitude);
			table.DataQuery.AddColumnItem("Longitude", entity.Longitude);
			// An empty Guid is stored as null, so an address without a partner or contact gets no
			// placeholder ID.
			table.DataQuery.AddColumnItem("BusinessPartnerID", (entity.Empresa?.ID.ToNullIfEmpty()));
			table.DataQuery.AddColumnItem("ContactID", (entity.Contato?.ID.ToNullIfEmpty()));
			table.DataQuery.AddColumnItem("ModifiedByID", Credentials);
			table.DataQuery.AddColumnItem("ModifiedOn", DateTime.Now);

			// The creator and creation time are set only when the record is new, so an update
			// keeps the original values.
			if (ChangeKind == ChangeKind.New)
			{
				table.DataQuery.AddColumnItem("CreatedByID", Credentials);
				table.DataQuery.AddColumnItem("CreatedOn", DateTime.Now);
			}

			table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID));
		}
	}
}
