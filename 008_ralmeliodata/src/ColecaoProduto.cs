/*
 * Reads and writes links between a product and a collection. Reads start from every column of
 * [CColecaoProduto], which QueryAll can wrap in a filter built from the set fields of a sample
 * entity. ConvertData then turns each row dictionary into an entity holding a nested Produto and
 * Colecao. GetAll, Count and GroupAll all begin from the same QueryAll text, so a change to the
 * filter affects all three. Writes go through BuildSaveCommand, which maps the entity onto columns
 * of the ProductCollection table, keyed by ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using ralmelio.entities;

namespace ralmelio.data
{
    public class ColecaoProduto : Base<entities.ColecaoProduto>
    {
        /// <summary>
        /// Both constructors pass "ProductCollection" to the base; this one also supplies the
        /// command builder and the sync task provider.
        /// </summary>
        public ColecaoProduto(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("ProductCollection", commandBuilder, syncTaskProvider)
        {

        }

        public ColecaoProduto()
            : base("ProductCollection")
        {

        }

        protected override string GetQuery()
        {
            var cmd = @"
                select a.*
                    from [CColecaoProduto] a
                ";
            return cmd;
        }

        /// <summary>
        /// The keys are the dotted column names the query returns, such as "Produto.Nome". A
        /// missing key makes the dictionary indexer throw, so these names must match the columns of
        /// [CColecaoProduto].
        /// </summary>
        protected override List<entities.ColecaoProduto> ConvertData(List<Dictionary<string, object>> data)
        {
            var result = (from item in data
                          select new entities.ColecaoProduto
                          {
                              ID = item["ID"].ToGuid(),
                              Produto = new entities.Produto
                              {
                                  ID = item["Produto.ID"].ToGuid(),
                                  Codigo = item["Produto.Codigo"].ToString(),
                                  Nome = item["Produto.Nome"].ToString()
                              },
                              Colecao = new entities.Colecao
                              {
                                  ID = item["Colecao.ID"].ToGuid(),
                                  Codigo = item["Colecao.Codigo"].ToString(),
                                  Nome = item["Colecao.Nome"].ToString()
                              }
                          }).ToList();
            return result;
        }

        /// <summary>
        /// Each set filter field appends an " and ..." clause. IDs and codes are compared for
        /// equality, and names match as a prefix through like 'value%'. Single quotes in text are
        /// doubled before the text is embedded.
        /// </summary>
        public string QueryAll(entities.ColecaoProduto filtro)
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
					if (filtro.Colecao != null)
					{
						if (filtro.Colecao.ID != Guid.Empty)
							where += string.Format(" and [Colecao.ID] = '{0}'", filtro.Colecao.ID);

						if (!string.IsNullOrWhiteSpace(filtro.Colecao.Codigo))
							where += " and [Colecao.Codigo] = '" + filtro.Colecao.Codigo.Replace("'", "''") + "'";

						if (!string.IsNullOrWhiteSpace(filtro.Colecao.Nome))
							where += " and [Colecao.Nome] like '" + filtro.Colecao.Nome.Replace("'", "''") + "%'";
						
					}
            }
            // Substring(5) drops the leading " and ". For example, a Produto.ID plus the
            // Colecao.Codigo A'B give "[Produto.ID] = '…' and [Colecao.Codigo] = 'A''B'" under the
            // base query, which is aliased sw. A null filter, or one with no set field, returns
            // the base query unchanged.
            if(!string.IsNullOrWhiteSpace(where))
            cmd = "select * from (" + cmd + ") as sw where " + where.Substring(5);


            return cmd;
        }

        public List<entities.ColecaoProduto> GetAll(entities.ColecaoProduto filtro)
        {
            var query = QueryAll(filtro);
            var dataList = Command.ExecuteReader(query);

            var result = ConvertData(dataList);

            return result;
  
        }

        /// <summary>
        /// The sort expression and the skip/take window go to Command.ExecuteReader with the
        /// filtered query; they are not written into the SQL here.
        /// </summary>
        public List<entities.ColecaoProduto> GetAll(entities.ColecaoProduto filtro, string sortExpression, int skip, int take)
        {
            var query = QueryAll(filtro);
            var dataList = Command.ExecuteReader(query, sortExpression, skip, take);

            var result = ConvertData(dataList);

            return result;
        }

        public int Count(entities.ColecaoProduto filtro)
        {
            var query = QueryAll(filtro);
            // The filtered query becomes the derived table sc, so the count covers exactly the
            // rows that GetAll would read with the same filter.
            query = "select count(0) from (" + query + ") sc";

            var qtd = Command.ExecuteScalar(query).ToInt32();

            return qtd;
        }

        public List<Dictionary<string, object>> GroupAll(entities.ColecaoProduto filtro,
        string[] expressoes,
        string[] agrupamentos,
        string[] ordem)
        {
            var query = QueryAll(filtro);

            // Delegates to the base overload with the filtered query, passing null as the last
            // argument.
            var data = GroupAll(query, expressoes, agrupamentos, ordem, null);

            return data;
        }
        public override void BuildSaveCommand(entities.ColecaoProduto item)
        {
            base.BuildSaveCommand(item);
            // The column names written (ProductID, CollectionOfProductID) differ from the dotted
            // names read back. A null Produto or Colecao writes null to its column.
            var table = CommandBuilder.AddTableFragment("ProductCollection", ChangeKind);

            table.DataQuery.AddColumnItem("ID", item.ID, true);
            table.DataQuery.AddColumnItem("ProductID", item.Produto?.ID);
			table.DataQuery.AddColumnItem("CollectionOfProductID", item.Colecao?.ID);
			
            // The ID condition ties the command to the row with this entity's ID.
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", item.ID), Conditional.Equal);
        }

    }
}
