using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    /// <summary>
    /// Data access for tax records in [CImposto]. Every filter is added as SQL text on top of the
    /// query from GetQuery.
    /// </summary>
    public class Imposto : BaseRestrict<entities.Imposto>
    {
        public Imposto()
            : base(@"tax")
        {
        }

        protected override string GetQuery()
        {
            return @"select a.*
                    from [CImposto] a 
                ";
        }

        /// <summary>
        /// Rows are read by column name, so each key here must match a column the query returns.
        /// </summary>
        protected override List<entities.Imposto> ConvertData(List<Dictionary<string, object>> data)
        {
            var l = data
                    .Select(item =>
                        new entities.Imposto()
                        {
                            ID = item["ID"].ToGuid(),
                            Codigo = item["Codigo"]?.ToString(),
                            Nome = item["Nome"]?.ToString(),
                            Descricao = item["Descricao"]?.ToString(),
                            Ativo = item["Ativo"].ToBoolean(),
                            AliquotaPadrao = item["AliquotaPadrao"].ToSingle(0),
                            AliquotaFixa = item["AliquotaFixa"].ToBoolean(),
                            Incidencia = item["Incidencia"].ToEnumNullable<ImpostoIncidencia>(),
                            TributarNaEntrada = item["TributarNaEntrada"].ToBoolean(),
                            TributarNaSaida = item["TributarNaSaida"].ToBoolean(),
                            TributarNaLoja = item["TributarNaLoja"].ToBoolean(),
                            AgregarAposDescontos = item["AgregarAposDescontos"].ToBoolean(),
                            AgregarAposEncargos = item["AgregarAposEncargos"].ToBoolean(),
                            ValorMinimoArrecadacao = item["ValorMinimoArrecadacao"].ToDecimal(decimal.Zero),
                        })
                    .ToList();
            return l;
        }

        /// <summary>
        /// Builds the filtered query text without running it. GetAll and Count both use it, so they
        /// always see the same rows. Every clause must start with exactly " and ", because the
        /// final Substring(5) strips those five characters from the first one.
        /// </summary>
        public string QueryAll(
            string chaves
            , entities.Imposto filtro
            , FaixaPercentuais faixaAliquotaPadrao)
        {
            var q = this.Query;
            var where = string.Empty;

            // Keywords are matched against Codigo, Nome and Descricao joined into one string.
            if (!string.IsNullOrWhiteSpace(chaves))
                where += @" and (Codigo + Nome + Descricao like '" + chaves.ToSqlSearchKey() + @"')";

            if (filtro != null)
            {
                // Guid.Empty means no ID filter.
                if (filtro.ID != Guid.Empty)
                    where += string.Format(@" and ID = '{0}'", filtro.ID);

                // Codigo must match exactly, while Nome and Descricao below are prefix matches
                // through the trailing %. Single quotes are doubled so a value with an apostrophe
                // stays inside the literal.
                if (!string.IsNullOrWhiteSpace(filtro.Codigo))
                    where += @" and Codigo = '" + filtro.Codigo.Replace("'", "''") + @"'";

                if (!string.IsNullOrWhiteSpace(filtro.Nome))
                    where += @" and Nome like '" + filtro.Nome.Replace("'", "''") + @"%'";

                if (!string.IsNullOrWhiteSpace(filtro.Descricao))
                    where += @" and Descricao like '" + filtro.Descricao.Replace("'", "''") + @"%'";

                // The bool is written into the SQL as 'True' or 'False'.
                if (filtro.Ativo.HasValue)
                    where += String.Format(" and Ativo = '{0}'", filtro.Ativo.Value);

                if (filtro.AliquotaFixa.HasValue)
                    where += String.Format(" and [AliquotaFixa] = '{0}'", filtro.AliquotaFixa.Value);

                // Incidencia is compared by its integer value, not by its name.
                if (filtro.Incidencia.HasValue)
                    where += String.Format(" and [Incidencia] = '{0}'", (int)filtro.Incidencia.Value);

                if (filtro.TributarNaEntrada.HasValue)
                    where += String.Format(" and [TributarNaEntrada] = '{0}'", filtro.TributarNaEntrada.Value);

                if (filtro.TributarNaSaida.HasValue)
                    where += String.Format(" and [TributarNaSaida] = '{0}'", filtro.TributarNaSaida.Value);

                if (filtro.TributarNaLoja.HasValue)
                    where += String.Format(" and [TributarNaLoja] = '{0}'", filtro.TributarNaLoja.Value);

                if (filtro.AgregarAposDescontos.HasValue)
                    where += String.Format(" and [AgregarAposDescontos] = '{0}'", filtro.AgregarAposDescontos.Value);

                if (filtro.AgregarAposEncargos.HasValue)
                    where += String.Format(" and [AgregarAposEncargos] = '{0}'", filtro.AgregarAposEncargos.Value);
            }

            // The null-conditional skips both bounds when no range is given. Each bound is
            // inclusive and can be used alone.
            if (faixaAliquotaPadrao?.De.HasValue == true)
                where += @" and [AliquotaPadrao] >= '" + faixaAliquotaPadrao.De.Value.ToSqlString() + @"'";

            if (faixaAliquotaPadrao?.Ate.HasValue == true)
                where += @" and [AliquotaPadrao] <= '" + faixaAliquotaPadrao.Ate.Value.ToSqlString() + @"'";

            // Wrapping the query in a derived table lets the filters use the inner query's column
            // names. An empty where leaves the base query unchanged.
            if (!string.IsNullOrWhiteSpace(where))
                q = @"select * from (" + q + @") as sw where " + where.Substring(5);

            var k = q;

            return k;
        }

        public override List<entities.Imposto> GetAll(string sortExpression, int skip, int take)
        {
            // The default sort left-pads Codigo with zeros to 8 characters so numeric codes sort
            // by value: "9" becomes "00000009" and comes before "00000012". Only the last 8
            // characters take part in the sort.
            return base.GetAll(sortExpression.ToDefault("right('00000000' + Codigo, 8)"), skip, take);
        }

        public List<entities.Imposto> GetAll(
            string chaves
            , entities.Imposto filtro
            , FaixaPercentuais faixaAliquotaPadrao)
        {
            var query = QueryAll(chaves, filtro, faixaAliquotaPadrao);

            var data = this.Command.ExecuteReader(query);

            var l = ConvertData(data);

            return l;
        }

        public List<entities.Imposto> GetAll(
            string chaves
            , entities.Imposto filtro
            , FaixaPercentuais faixaAliquotaPadrao
            , string sortExpression, int skip, int take)
        {
            var query = QueryAll(chaves, filtro, faixaAliquotaPadrao);

            var data = this.Command.ExecuteReader(query, sortExpression.ToDefault("right('00000000' + Codigo, 8)"), skip, take);

            var l = ConvertData(data);

            return l;
        }

        public int Count(
            string chaves,
            entities.Imposto filtro,
            FaixaPercentuais faixaAliquotaPadrao)
        {
            var query = QueryAll(chaves, filtro, faixaAliquotaPadrao);

            // Counting over the filtered query as a subquery keeps the total consistent with what
            // GetAll returns.
            query = @"select count(0) from (" + query + ") sc";

            var count = this.Command.ExecuteScalar(query).ToInt32(0);

            return count;
        }
    }
}
