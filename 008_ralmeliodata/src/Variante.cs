/*
 * Reads and writes product variants, each of which carries a code, a name, a sales period, an
 * active flag, four costs and links to a product and a basic variant. Reads take every column of
 * [CVariante]. QueryAll can narrow them with clauses built from whichever fields of a sample
 * entity are set, including nullable flags, dates and decimals. ConvertData rebuilds each row with
 * a nested Periodo, a Produto with its Grade, and a VarianteBasica. GetAll, Count and GroupAll
 * share the QueryAll text. BuildSaveCommand maps the entity onto the ProductVariant table, keyed
 * by ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.Globalization;
using ralmelio.entities;

namespace ralmelio.data
{
    public class Variante : Base<entities.Variante>
    {
        /// <summary>
        /// Both constructors pass "ProductVariant" to the base; this one also supplies the command
        /// builder and the sync task provider.
        /// </summary>
        public Variante(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("ProductVariant", commandBuilder, syncTaskProvider)
        {

        }

        public Variante()
            : base("ProductVariant")
        {

        }

        protected override string GetQuery()
        {
            var cmd = @"
                select a.*
                    from [CVariante] a
                ";
            return cmd;
        }

        /// <summary>
        /// The period bounds are read as nullable dates, so a variant can have an open start or
        /// end. The Grade's Codigo comes from the key "Produto.Grade.Code". Every key must be a
        /// column of [CVariante], or the indexer throws.
        /// </summary>
        protected override List<entities.Variante> ConvertData(List<Dictionary<string, object>> data)
        {
            var result = (from item in data
                          select new entities.Variante
                          {
                              ID = item["ID"].ToGuid(),
                              Codigo = item["Codigo"].ToString(),
                              Nome = item["Nome"].ToString(),
                              
                              PeriodoVendas = new entities.Periodo {
                              Inicio= item["PeriodoVendas.Inicio"].ToDateTimeNullable(),
                               Termino= item["PeriodoVendas.Termino"].ToDateTimeNullable()
                              },
                              Ativa = item["Ativa"].ToBoolean(),
                              Produto = new entities.Produto
                              {
                                  ID = item["Produto.ID"].ToGuid(),
                                  Codigo = item["Produto.Codigo"].ToString(),
                                  Grade = new entities.Grade
                                  {
                                      ID = item["Produto.Grade.ID"].ToGuid(),
                                      Nome = item["Produto.Grade.Nome"].ToString(),
                                      Codigo = item["Produto.Grade.Code"].ToString(),
                                  }
                              },
                              VarianteBasica = new entities.VarianteBasica
                              {
                                  ID = item["VarianteBasica.ID"].ToGuid(),
                                  Codigo = item["VarianteBasica.Codigo"].ToString(),
                                  Nome = item["VarianteBasica.Nome"].ToString()
                              },
                              Custo1 = item["Custo1"].ToDecimal(),
                              Custo2 = item["Custo2"].ToDecimal(),
                              Custo3 = item["Custo3"].ToDecimal(),
                              Custo4 = item["Custo4"].ToDecimal()
                          }).ToList();
            return result;
        }

        public string QueryAll(entities.Variante filtro)
        {
            string cmd = Query;
            string where = string.Empty;
            if (filtro != null)
            {
                    // Ativa is nullable, so the flag is filtered only when it is set. The bool is
                    // formatted with {0}, which writes 'True' or 'False' into the clause.
                    if (filtro.Ativa !=null )
                        where += string.Format(" and [Ativa] = '{0}'", filtro.Ativa.Value);
					
                    if (filtro.ID != Guid.Empty)
                        where += string.Format(" and [ID] = '{0}'", filtro.ID);

					if (!string.IsNullOrWhiteSpace(filtro.Codigo))
                        where += " and [Codigo] = '" + filtro.Codigo.Replace("'", "''") + "'";

					if (!string.IsNullOrWhiteSpace(filtro.Nome))
                        where += " and [Nome] like '" + filtro.Nome.Replace("'", "''") + "%'";

					// Each bound is compared with >=, keeping rows whose column is on or after the
					// given date. The date is rendered through ToSqlString, and a null bound adds
					// no clause.
					if (filtro.PeriodoVendas != null)
					{
						if (filtro.PeriodoVendas.Inicio != null)
                            where += " and [PeriodoVendas.Inicio] >= '" + filtro.PeriodoVendas.Inicio.Value.ToSqlString() + "'";

						if (filtro.PeriodoVendas.Termino != null)
                            where += " and [PeriodoVendas.Termino] >= '" + filtro.PeriodoVendas.Termino.Value.ToSqlString() + "'";

					}
					if (filtro.Produto != null)
					{
						if (filtro.Produto.ID != Guid.Empty)
							where += string.Format(" and [Produto.ID] = '{0}'", filtro.Produto.ID);

						if (!string.IsNullOrWhiteSpace(filtro.Produto.Codigo))
							where += " and [Produto.Codigo] = '" + filtro.Produto.Codigo.Replace("'", "''") + "'";

						if (!string.IsNullOrWhiteSpace(filtro.Produto.Nome))
							where += " and [Produto.Nome] like '" + filtro.Produto.Nome.Replace("'", "''") + "%'";

					}
					if (filtro.VarianteBasica != null)
					{
						if (filtro.VarianteBasica.ID != Guid.Empty)
							where += string.Format(" and [VarianteBasica.ID] = '{0}'", filtro.VarianteBasica.ID);

						if (!string.IsNullOrWhiteSpace(filtro.VarianteBasica.Codigo))
							where += " and [VarianteBasica.Codigo] = '" + filtro.VarianteBasica.Codigo.Replace("'", "''") + "'";

						if (!string.IsNullOrWhiteSpace(filtro.VarianteBasica.Nome))
							where += " and [VarianteBasica.Nome] like '" + filtro.VarianteBasica.Nome.Replace("'", "''") + "%'";
						
					}
					// The invariant culture makes decimals format with a period: a Custo1 of 12.5
					// becomes '12.5' even where the current culture would write 12,5.
					if (filtro.Custo1 != null)
                        where += string.Format(CultureInfo.InvariantCulture, " and [Custo1] = '{0}'", filtro.Custo1.Value);

					if (filtro.Custo2 != null)
                        where += string.Format(CultureInfo.InvariantCulture, " and [Custo2] = '{0}'", filtro.Custo2.Value);

					if (filtro.Custo3 != null)
                        where += string.Format(CultureInfo.InvariantCulture, " and [Custo3] = '{0}'", filtro.Custo3.Value);

					if (filtro.Custo4 != null)
                        where += string.Format(CultureInfo.InvariantCulture, " and [Custo4] = '{0}'", filtro.Custo4.Value);
            }
            // Substring(5) removes the leading " and ". For example, setting only Ativa to true
            // gives "select * from (…) as sw where [Ativa] = 'True'". With no set field, the base
            // query is unchanged.
            if(!string.IsNullOrWhiteSpace(where))
            cmd = "select * from (" + cmd + ") as sw where " + where.Substring(5);


            return cmd;
        }

        public List<entities.Variante> GetAll(entities.Variante filtro)
        {
            var query = QueryAll(filtro);
            var dataList = Command.ExecuteReader(query);

            var result = ConvertData(dataList);

            return result;
        }

        /// <summary>
        /// The sort expression and the skip/take window are passed to Command.ExecuteReader; the
        /// SQL built here carries no ordering.
        /// </summary>
        public List<entities.Variante> GetAll(entities.Variante filtro, string sortExpression, int skip, int take)
        {
            var query = QueryAll(filtro);
            var dataList = Command.ExecuteReader(query, sortExpression, skip, take);

            var result = ConvertData(dataList);

            return result;
        }

        public int Count(entities.Variante filtro)
        {
            var query = QueryAll(filtro);
            // The filtered query is counted as the derived table sc, so the total matches the rows
            // GetAll reads with the same filter.
            query = "select count(0) from (" + query + ") sc";

            var qtd = Command.ExecuteScalar(query).ToInt32();

            return qtd;
        }

        /// <summary>
        /// Produto and PeriodoVendas are dereferenced without ?., so both must be non-null before
        /// saving. VarianteBasica may be null.
        /// </summary>
        public override void BuildSaveCommand(entities.Variante item)
        {
            base.BuildSaveCommand(item);

            var table = CommandBuilder.AddTableFragment("ProductVariant", ChangeKind);

            table.DataQuery.AddColumnItem("ID", item.ID, true);
			table.DataQuery.AddColumnItem("ProductID", item.Produto.ID);
			table.DataQuery.AddColumnItem("Code", item.Codigo);
            table.DataQuery.AddColumnItem("Name", item.Nome);
            // A null VarianteBasica makes the comparison false and falls through to a null ID. An
            // ID equal to Guid.Empty is also written as null. Only a real ID reaches the VariantID
            // column.
            table.DataQuery.AddColumnItem("VariantID", item.VarianteBasica?.ID == Guid.Empty ? null : item.VarianteBasica?.ID);
			table.DataQuery.AddColumnItem("StartOn", item.PeriodoVendas.Inicio);
			table.DataQuery.AddColumnItem("FinishOn", item.PeriodoVendas.Termino);
			table.DataQuery.AddColumnItem("Cost1", item.Custo1);
            table.DataQuery.AddColumnItem("Cost2", item.Custo2);
            table.DataQuery.AddColumnItem("Cost3", item.Custo3);
            table.DataQuery.AddColumnItem("Cost4", item.Custo4);
            table.DataQuery.AddColumnItem("Active", item.Ativa);


            // The ID condition ties the command to the row with this entity's ID.
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", item.ID), Conditional.Equal);
        }


        public List<Dictionary<string, object>> GroupAll(entities.Variante filtro,
        string[] expressoes,
        string[] agrupamentos,
        string[] ordem)
        {
            // Builds the same filtered SQL as GetAll and hands it to the base GroupAll, with null
            // as the final argument.
            var query = QueryAll(filtro);

            var data = GroupAll(query, expressoes, agrupamentos, ordem, null);

            return data;
        }
    }
}
