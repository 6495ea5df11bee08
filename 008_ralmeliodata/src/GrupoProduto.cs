/*
 * Reads and writes links between a product and a group. Reads take every column of
 * [CGrupoProduto], which QueryAll optionally filters by the set fields of a sample entity.
 * ConvertData turns each row into an entity with a nested Produto and Grupo. GetAll, Count and
 * GroupAll all run from that one query text. BuildSaveCommand writes the entity to the
 * ProductGroup table, keyed by ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using ralmelio.entities;

namespace ralmelio.data
{
    public class GrupoProduto : Base<entities.GrupoProduto>
    {
        /// <summary>
        /// Both constructors name "ProductGroup" to the base; this one also supplies the command
        /// builder and the sync task provider.
        /// </summary>
        public GrupoProduto(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("ProductGroup", commandBuilder, syncTaskProvider)
        {

        }

        public GrupoProduto()
            : base("ProductGroup")
        {

        }

        protected override string GetQuery()
        {
            var cmd = @"
                select a.*
                    from [CGrupoProduto] a
                ";
            return cmd;
        }

        /// <summary>
        /// The dotted keys such as "Grupo.Codigo" must be columns of [CGrupoProduto], since the
        /// indexer throws on a missing key.
        /// </summary>
        protected override List<entities.GrupoProduto> ConvertData(List<Dictionary<string, object>> data)
        {
            var result = (from item in data
                          select new entities.GrupoProduto
                          {
                              ID = item["ID"].ToGuid(),
                              Produto = new entities.Produto
                              {
                                  ID = item["Produto.ID"].ToGuid(),
                                  Codigo = item["Produto.Codigo"].ToString(),
                                  Nome = item["Produto.Nome"].ToString()
                              },
                              Grupo = new entities.Grupo
                              {
                                  ID = item["Grupo.ID"].ToGuid(),
                                  Codigo = item["Grupo.Codigo"].ToString(),
                                  Nome = item["Grupo.Nome"].ToString()
                              }
                          }).ToList();
            return result;
        }

        /// <summary>
        /// Each set field appends an " and ..." clause. IDs and codes use equality, names use a
        /// prefix like 'value%', and quotes in text are doubled first.
        /// </summary>
        public string QueryAll(entities.GrupoProduto filtro)
        {
            string cmd = Query;
            string where = string.Empty;
            if (filtro != null)
            {
					if (filtro.ID != Guid.Empty)
                        where += string.Format(" and [ID] = '{0}'", filtro.ID);
					if (filtro.Produto != null)
					{
						if (filtro.Produto.ID != Guid.Empty)
							where += string.Format(" and [Produto.ID] = '{0}'", filtro.Produto.ID);

						if (!string.IsNullOrWhiteSpace(filtro.Produto.Codigo))
							where += " and [Produto.Codigo] = '" + filtro.Produto.Codigo.Replace("'", "''") + "'";

						if (!string.IsNullOrWhiteSpace(filtro.Produto.Nome))
							where += " and [Produto.Nome] like '" + filtro.Produto.Nome.Replace("'", "''") + "%'";

					}
					if (filtro.Grupo != null)
					{
						if (filtro.Grupo.ID != Guid.Empty)
							where += string.Format(" and [Grupo.ID] = '{0}'", filtro.Grupo.ID);

						if (!string.IsNullOrWhiteSpace(filtro.Grupo.Codigo))
							where += " and [Grupo.Codigo] = '" + filtro.Grupo.Codigo.Replace("'", "''") + "'";

						if (!string.IsNullOrWhiteSpace(filtro.Grupo.Nome))
							where += " and [Grupo.Nome] like '" + filtro.Grupo.Nome.Replace("'", "''") + "%'";
						
					}
            }
            // Removing the first five characters strips the leading " and ". For example, a
            // Grupo.Nome of Lin gives "select * from (…) as sw where [Grupo.Nome] like 'Lin%'".
            // With no set field, the base query is returned as is.
            if(!string.IsNullOrWhiteSpace(where))
            cmd = "select * from (" + cmd + ") as sw where " + where.Substring(5);


            return cmd;
        }

        public List<entities.GrupoProduto> GetAll(entities.GrupoProduto filtro)
        {
            var query = QueryAll(filtro);
            var dataList = Command.ExecuteReader(query);

            var result = ConvertData(dataList);

            return result;
  
        }

        /// <summary>
        /// Sorting and the skip/take paging are left to Command.ExecuteReader; this method only
        /// supplies the filtered SQL.
        /// </summary>
        public List<entities.GrupoProduto> GetAll(entities.GrupoProduto filtro, string sortExpression, int skip, int take)
        {
            var query = QueryAll(filtro);
            var dataList = Command.ExecuteReader(query, sortExpression, skip, take);

            var result = ConvertData(dataList);

            return result;
        }

        public int Count(entities.GrupoProduto filtro)
        {
            var query = QueryAll(filtro);
            // Counting over the filtered query as the derived table sc keeps the total consistent
            // with GetAll for the same filter.
            query = "select count(0) from (" + query + ") sc";

            var qtd = Command.ExecuteScalar(query).ToInt32();

            return qtd;
        }

        public List<Dictionary<string, object>> GroupAll(entities.GrupoProduto filtro,
        string[] expressoes,
        string[] agrupamentos,
        string[] ordem)
        {
            var query = QueryAll(filtro);

            // Runs the base GroupAll on the filtered query, with null as the final argument.
            var data = GroupAll(query, expressoes, agrupamentos, ordem, null);

            return data;
        }
        public override void BuildSaveCommand(entities.GrupoProduto item)
        {
            base.BuildSaveCommand(item);
            // ProductID and GroupOfProductID receive the nested IDs; a null Produto or Grupo
            // writes null.
            var table = CommandBuilder.AddTableFragment("ProductGroup", ChangeKind);

            table.DataQuery.AddColumnItem("ID", item.ID, true);
            table.DataQuery.AddColumnItem("ProductID", item.Produto?.ID);
			table.DataQuery.AddColumnItem("GroupOfProductID", item.Grupo?.ID);
			
            // The ID condition ties the command to the row with this entity's ID.
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", item.ID), Conditional.Equal);
        }

    }
}
