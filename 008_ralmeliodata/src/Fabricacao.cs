/*
 * Reads and writes records that tie a product to a supplier company together with that supplier's
 * reference for it. Reads start from every column of [CFabricacao], which QueryAll can narrow with
 * clauses taken from the set fields of a sample entity. ConvertData rebuilds each row as an entity
 * with a nested Produto and a Fornecedor that wraps an Empresa. GetAll, the paged GetAll, Count
 * and GroupAll all reuse that query text. BuildSaveCommand maps an entity onto the
 * ProductManufacturer table, keyed by ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using ralmelio.entities;

namespace ralmelio.data
{
    public class Fabricacao : Base<entities.Fabricacao>
    {
        /// <summary>
        /// Both constructors pass "ProductManufacturer" to the base; this one also supplies the
        /// command builder and the sync task provider.
        /// </summary>
        public Fabricacao(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("ProductManufacturer", commandBuilder, syncTaskProvider)
        {

        }

        public Fabricacao()
            : base("ProductManufacturer")
        {

        }

        protected override string GetQuery()
        {
            var cmd = @"
                select a.*
                    from [CFabricacao] a
                ";
            return cmd;
        }

        /// <summary>
        /// The supplier is read only through the three "Fornecedor.Empresa.*" keys, so the
        /// Fornecedor built here carries nothing but its Empresa. Each key must be a column of
        /// [CFabricacao], or the indexer throws.
        /// </summary>
        protected override List<entities.Fabricacao> ConvertData(List<Dictionary<string, object>> data)
        {
            var result = (from item in data
                          select new entities.Fabricacao
                          {
                              ID = item["ID"].ToGuid(),
                              Produto = new entities.Produto
                              {
                                  ID = item["Produto.ID"].ToGuid(),
                                  Codigo = item["Produto.Codigo"].ToString(),
                                  Nome = item["Produto.Nome"].ToString()
                              },
                              Fornecedor = new entities.Fornecedor
                              {
                                  Empresa = new entities.Empresa
                                  {
                                      ID = item["Fornecedor.Empresa.ID"].ToGuid(),
                                      Codigo = item["Fornecedor.Empresa.Codigo"].ToString(),
                                      Nome = item["Fornecedor.Empresa.Nome"].ToString()
                                  }
                              },
                              ReferenciaFabricante = item["ReferenciaFabricante"].ToString()
                          }).ToList();
            return result;
        }

        /// <summary>
        /// Text fields have their single quotes doubled before they are embedded. Codes and
        /// ReferenciaFabricante are matched exactly, and names are matched as a prefix with like
        /// 'value%'.
        /// </summary>
        public string QueryAll(entities.Fabricacao filtro)
        {
            string cmd = Query;
            string where = string.Empty;
            if (filtro != null)
            {
					if (filtro.ID != Guid.Empty)
                        where += string.Format(" and [ID] = '{0}'", filtro.ID);

					if (!string.IsNullOrWhiteSpace(filtro.ReferenciaFabricante))
                        where += " and [ReferenciaFabricante] = '" + filtro.ReferenciaFabricante.Replace("'", "''") + "'";
					if (filtro.Produto != null)
					{
						if (filtro.Produto.ID != Guid.Empty)
							where += string.Format(" and [Produto.ID] = '{0}'", filtro.Produto.ID);

						if (!string.IsNullOrWhiteSpace(filtro.Produto.Codigo))
							where += " and [Produto.Codigo] = '" + filtro.Produto.Codigo.Replace("'", "''") + "'";

						if (!string.IsNullOrWhiteSpace(filtro.Produto.Nome))
							where += " and [Produto.Nome] like '" + filtro.Produto.Nome.Replace("'", "''") + "%'";

					}
					// The ?. operator skips supplier clauses when either Fornecedor or its Empresa
					// is null, so a Fornecedor without an Empresa filters nothing.
					if (filtro.Fornecedor?.Empresa != null)
					{
						if (filtro.Fornecedor.Empresa.ID != Guid.Empty)
							where += string.Format(" and [Fornecedor.Empresa.ID] = '{0}'", filtro.Fornecedor.Empresa.ID);

						if (!string.IsNullOrWhiteSpace(filtro.Fornecedor.Empresa.Codigo))
							where += " and [Fornecedor.Empresa.Codigo] = '" + filtro.Fornecedor.Empresa.Codigo.Replace("'", "''") + "'";

						if (!string.IsNullOrWhiteSpace(filtro.Fornecedor.Empresa.Nome))
							where += " and [Fornecedor.Empresa.Nome] like '" + filtro.Fornecedor.Empresa.Nome.Replace("'", "''") + "%'";
						
					}
            }
            // The first clause's leading " and " (five characters) is cut off. A
            // ReferenciaFabricante of X1 alone yields "select * from (…) as sw where
            // [ReferenciaFabricante] = 'X1'". A filter with nothing set leaves the base query as
            // it is.
            if(!string.IsNullOrWhiteSpace(where))
            cmd = "select * from (" + cmd + ") as sw where " + where.Substring(5);


            return cmd;
        }

        public List<entities.Fabricacao> GetAll(entities.Fabricacao filtro)
        {
            var query = QueryAll(filtro);
            var dataList = Command.ExecuteReader(query);

            var result = ConvertData(dataList);

            return result;
  
        }

        /// <summary>
        /// Ordering and the skip/take window are handed to Command.ExecuteReader alongside the
        /// filtered query.
        /// </summary>
        public List<entities.Fabricacao> GetAll(entities.Fabricacao filtro, string sortExpression, int skip, int take)
        {
            var query = QueryAll(filtro);
            var dataList = Command.ExecuteReader(query, sortExpression, skip, take);

            var result = ConvertData(dataList);

            return result;
        }

        public int Count(entities.Fabricacao filtro)
        {
            var query = QueryAll(filtro);
            // The count wraps the filtered query as the derived table sc, so it agrees with the
            // unpaged GetAll for the same filter.
            query = "select count(0) from (" + query + ") sc";

            var qtd = Command.ExecuteScalar(query).ToInt32();

            return qtd;
        }

        public List<Dictionary<string, object>> GroupAll(entities.Fabricacao filtro,
        string[] expressoes,
        string[] agrupamentos,
        string[] ordem)
        {
            var query = QueryAll(filtro);

            // Passes the filtered query on to the base GroupAll, with null as the final argument.
            var data = GroupAll(query, expressoes, agrupamentos, ordem, null);

            return data;
        }
        public override void BuildSaveCommand(entities.Fabricacao item)
        {
            base.BuildSaveCommand(item);
            // ReferenciaFabricante is stored in Code, and the supplier's Empresa ID in SupplierID.
            // A null Produto, Fornecedor or Empresa writes null for its column.
            var table = CommandBuilder.AddTableFragment("ProductManufacturer", ChangeKind);

            table.DataQuery.AddColumnItem("ID", item.ID, true);
            table.DataQuery.AddColumnItem("Code", item.ReferenciaFabricante);
            table.DataQuery.AddColumnItem("ProductID", item.Produto?.ID);
            table.DataQuery.AddColumnItem("SupplierID", item.Fornecedor?.Empresa?.ID);
			
            // The ID condition ties the command to the row with this entity's ID.
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", item.ID), Conditional.Equal);
        }

    }
}
