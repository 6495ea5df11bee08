/*
 * Reads and writes parameter values set per business unit, stored in the ParameterBusinessUnit
 * table and read through the CParametroLoja view. QueryAll builds a filtered select. GetAll and
 * GetConfigLoja run it, and ConvertData turns each row into a ParametroLoja holding its Filial and
 * its full base Parametro. BuildSaveCommand and Save write values back, the first by row ID and
 * the second by parameter ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
    public class ParametroLoja : Base<ralmelio.entities.ParametroLoja>
    {
        public ParametroLoja(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("ParameterBusinessUnit", commandBuilder, syncTaskProvider)
        {
        }

        public ParametroLoja()
            : base("ParameterBusinessUnit")
        {
        }

        protected override string GetQuery()
        {
            return @"select a.* 
                    from [CParametroLoja] a
                ";
        }

        /// <summary>
        /// Dotted columns are split into two nested objects. Filial gets only its ID and store
        /// code, while Parametro gets every field, including its own audit users by ID.
        /// </summary>
        protected override List<ralmelio.entities.ParametroLoja> ConvertData(List<Dictionary<string, object>> data)
        {
            List<ralmelio.entities.ParametroLoja> lista = (from item in data
                                                          select new ralmelio.entities.ParametroLoja()
                                                          {
                                                              ID = item["ID"].ToGuid(),
                                                              Valor = item["Valor"],

                                                              Filial = new ralmelio.entities.Filial()
                                                              {
                                                                  ID = item["Filial.ID"].ToGuid(),
                                                                  CodigoLoja = item["Filial.CodigoLoja"].ToString()
                                                              },
                                                              Parametro = new ralmelio.entities.Parametro()
                                                              {
                                                                  ID = item["Parametro.ID"].ToGuid(),
                                                                  Codigo = item["Parametro.Codigo"].ToString(),
                                                                  Nome = item["Parametro.Nome"]?.ToString(),
                                                                  Valor = item["Parametro.Valor"],
                                                                  Descricao = item["Parametro.Descricao"].ToString(),
                                                                  Tipo = item["Parametro.Tipo"].ToString(),
                                                                  CriadoPor = new ralmelio.entities.Usuario()
                                                                  {
                                                                      ID = item["Parametro.CriadoPor.ID"].ToGuid()
                                                                  },
                                                                  CriadoEm = item["Parametro.CriadoEm"].ToDateTime(),
                                                                  ModificadoPor = new ralmelio.entities.Usuario()
                                                                  {
                                                                      ID = item["Parametro.ModificadoPor.ID"].ToGuid()
                                                                  },
                                                                  ModificadoEm = item["Parametro.ModificadoEm"].ToDateTime()
                                                              }
                                                          }).ToList();
            return lista;
        }

        public string QueryAll(string chaves, ralmelio.entities.ParametroLoja filtro)
        {
            string sql = this.Query;
            string where = string.Empty;

            // Unlike the Parametro query, each field is tested on its own with like against the
            // same key, and any one match selects the row.
            if (!string.IsNullOrWhiteSpace(chaves))
                where += string.Format(@" and (Codigo like '{0}' or Nome like '{0}' or coalesce(Descricao, '') like '{0}' or Tipo like '{0}')", chaves.ToSqlSearchKey());

            //Respeita a criação dos filtros adicionais no getall
            if (filtro != null)
            {
                if (filtro.ID.ToNullIfEmpty() != null)
                    where += string.Format(" and [ID] = '{0}'", filtro.ID);

                // filtro.Parametro is read without a null check, so any non-null filtro must carry
                // a Parametro, even an empty one.
                if (filtro.Parametro.ID.ToNullIfEmpty() != null)
                    where += string.Format(" and [Parametro.ID] = '{0}'", filtro.Parametro.ID);

                if (!string.IsNullOrWhiteSpace(filtro.Parametro.Codigo))
                    where += @" and [Parametro.Codigo] like '" + filtro.Parametro.Codigo.Replace("'", "''") + "'";

                if (!string.IsNullOrWhiteSpace(filtro.Parametro.Nome))
                    where += @" and [Parametro.Nome] like '" + filtro.Parametro.Nome.ToSqlString(true) + "'";

                if (!string.IsNullOrWhiteSpace(filtro.Parametro.Descricao))
                    where += @" and [Parametro.Descricao] like '" + filtro.Parametro.Descricao.ToSqlString(true) + "%'";

                if (!string.IsNullOrWhiteSpace(filtro.Parametro.Tipo))
                    where += @" and [Parametro.Tipo] like '" + filtro.Parametro.Tipo.ToSqlString(true) + "'";

                if (filtro.Valor != null)
                    where += string.Format(" and [Valor] like '{0}'", filtro.Valor.ToString()?.Replace("'", "''"));

                // The Filial part is optional. The ID condition is added only for a non-empty ID,
                // and the store code is matched with like, with no added wildcard.
                if (filtro.Filial != null)
                {
                    if (filtro.Filial.ID.ToNullIfEmpty() != null)
                        where += string.Format(" and [Filial.ID ] like '{0}'", filtro.Filial.ID);

                    if (filtro.Filial.CodigoLoja != null)
                        where += @" and [Filial.CodigoLoja ] like '" + filtro.Filial.CodigoLoja.Replace("'", "''") + "'";
                }
            }

            // Substring(5) drops the first " and " before appending the conditions after "where".
            if (!string.IsNullOrWhiteSpace(where))
                sql = @"select * from (" + sql + ") as sw where " + where.Substring(5);

            return sql;
        }

        public List<ralmelio.entities.ParametroLoja> GetAll(string chaves, ralmelio.entities.ParametroLoja filtro)
        {
            string sql = QueryAll(chaves, filtro);
            // Orders the filtered rows by Nome by wrapping them in one more select.
            List<Dictionary<string, object>> data = Command.ExecuteReader("select * from (" + sql + ") so order by Nome");
            List<ralmelio.entities.ParametroLoja> lista = ConvertData(data);
            return lista;
        }

        public List<ralmelio.entities.ParametroLoja> GetConfigLoja(string chaves, ralmelio.entities.ParametroLoja filtro)
        {
            string sql = QueryAll(chaves, filtro);
            // Keeps only rows for three named parameters, after the caller's filters are applied.
            // The result is then wrapped again for ordering by Nome.
            sql = @"select * from (" + sql + ") as sc where [Parametro.Nome] in ('POS.SerieNfNFCe', 'POS.SeriePj', 'POS.NaturezaVendaNFe' ) ";
            List<Dictionary<string, object>> data = Command.ExecuteReader("select * from (" + sql + ") so order by Nome");
            List<ralmelio.entities.ParametroLoja> lista = ConvertData(data);
            return lista;
        }

        public override void BuildSaveCommand(ralmelio.entities.ParametroLoja entity)
        {
            base.BuildSaveCommand(entity);
            var table = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            table.DataQuery.AddColumnItem("ID", entity.ID, true);

            // Both Filial and Parametro must be set, because their IDs are read without null
            // checks.
            table.DataQuery.AddColumnItem("BusinessUnitID", entity.Filial.ID);

            table.DataQuery.AddColumnItem("Value", entity.Valor);

            // Only the modification time is written. This table gets no modifier or creator
            // columns, unlike Parameter.
            table.DataQuery.AddColumnItem("ModifiedOn", DateTime.Now);

            table.DataQuery.AddColumnItem("ParameterID", entity.Parametro.ID);
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }

        public void Save(Guid parameterID, object valor)
        {
            // Matches on ParameterID alone, so the same value is written to that parameter's rows
            // for every business unit.
            string sql = string.Format(@"
                update ParameterBusinessUnit set 
                    Value = '{0}', 
                    ModifiedOn = '{1}'
                    where ParameterID = '{2}'
                ", valor.ToSqlString(), DateTime.Now.ToSqlString(), parameterID);
            Command.ExecuteNonQuery(sql);
        }
    }
}
