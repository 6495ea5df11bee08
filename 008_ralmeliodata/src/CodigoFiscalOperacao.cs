using System;

using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Dynamic;

using ralmelio.entities;

namespace ralmelio.data
{
    /// <summary>
    /// Data access for tax operation codes. The constructor passes "TaxCodeOperation" to the base
    /// class, and the queries read from CCodigoFiscalOperacao.
    /// </summary>
    public class CodigoFiscalOperacao : BaseRestrict<ralmelio.entities.CodigoFiscalOperacao>
    {
        /// <summary>
        /// Class Constructor
        /// </summary>
        public CodigoFiscalOperacao() : base("TaxCodeOperation") { }

        /// <summary>
        /// Gets the base Query that should be used by all searching methods
        /// </summary>
        /// <returns>A string</returns>
        protected override string GetQuery()
        {
            return
                @"select a.*
                    from [CCodigoFiscalOperacao] a
                ";
        }

        /// <summary>
        /// Converts the results retrieved from the database to a more appropriate format
        /// </summary>
        /// <param name="data">The DataBase query results</param>
        /// <returns>A List of entity objects</returns>
        protected override List<ralmelio.entities.CodigoFiscalOperacao> ConvertData
        (
            List<Dictionary<string, object>> data
        )
        {
            // Each row is read by column name. The dictionary indexer throws when a key is absent,
            // so GetQuery must keep selecting every column named here.
            List<ralmelio.entities.CodigoFiscalOperacao> objs = data.Select(item => new ralmelio.entities.CodigoFiscalOperacao()
            {
                ID                             = item["ID"]             .ToGuid(),
                Codigo                         = item["Codigo"]         ?.ToString(),
                Nome                           = item["Nome"]           ?.ToString(),
                Descricao                      = item["Descricao"]      ?.ToString(),
                Ativo                          = item["Ativo"]          .ToBoolean(),
                GerarFinanceiro                = item["GerarFinanceiro"].ToBoolean(),
                TipoMovimentacao               = item["TipoMovimentacao"].ToEnum<IndicadorTipoMovimentacao>(),
                CodigoRetornoDevolucao         = item["CodigoRetornoDevolucao"]     ?.ToString(),
                CodigoRetornoSimbolico         = item["CodigoRetornoSimbolico"]     ?.ToString(),
            }).ToList();

            return objs;
        }

        public string QueryAll
        (
            string chaves,
            bool? ativo,
            IndicadorTipoMovimentacao? tipoMovimentacao
        )
        {
            string query                       = this.Query;
            string filter                      = string.Empty;

            // The key is matched against one concatenated string, so a match can span two adjacent
            // fields. Codigo is not coalesced: when it is null the whole expression is null, and
            // that row never matches.
            if (string.IsNullOrWhiteSpace(chaves) == false)
                filter                         += string.Format
                                                (
                                                    " and (Codigo + coalesce(Nome, '') + + coalesce(CodigoRetornoDevolucao, '') + coalesce(CodigoRetornoSimbolico, '') like '{0}')",
                                                    chaves.ToSqlSearchKey()
                                                );

            // A bool interpolates as 'True' or 'False', which SQL Server converts to bit 1 or 0.
            if (ativo != null)
                filter                         += $" and Ativo = '{ativo}'";

            // The enum is cast to int so that the stored numeric value is compared, not the member
            // name.
            if (tipoMovimentacao != null)
                filter                         += $" and TipoMovimentacao = '{(int)tipoMovimentacao.Value}'";

            // Every fragment begins with " and " (5 characters), and Substring(5) drops the first
            // one. For example, " and Ativo = 'True'" becomes "Ativo = 'True'". Wrapping the base
            // query as sw lets the filters use its column names directly.
            if (string.IsNullOrWhiteSpace(filter) == false)
                query                          = string.Format("select * from ({0}) as sw where {1}", query, filter.Substring(5));

            return query;
        }

        /// <summary>
        /// Executes a query for all values in the database table
        /// </summary>
        /// <returns>A list of entity objects containing all of database table values</returns>
        public List<ralmelio.entities.CodigoFiscalOperacao> GetAll
        (
            string chaves,
            bool? ativo,
            IndicadorTipoMovimentacao? tipoMovimentacao
        )
        {
            string query                       = this.QueryAll(chaves, ativo, tipoMovimentacao);

            List<Dictionary<string, object>> queryResult
                                               = this.Command.ExecuteReader(query);

            List<ralmelio.entities.CodigoFiscalOperacao> objs
                                               = ConvertData(queryResult);

            return objs;
        }
        public List<ralmelio.entities.CodigoFiscalOperacao> GetAll
        (
            string chaves,
            bool? ativo,
            IndicadorTipoMovimentacao? tipoMovimentacao,
            string sortExpression, int skip, int take
        )
        {
            string query                       = this.QueryAll(chaves, ativo, tipoMovimentacao);

            // Codigo is passed to ToDefault as the fallback ordering for the paged read.
            List<Dictionary<string, object>> queryResult
                                               = this.Command.ExecuteReader(query, sortExpression.ToDefault("Codigo"), skip, take);

            List<ralmelio.entities.CodigoFiscalOperacao> objs
                                               = ConvertData(queryResult);

            return objs;
        }

        public Int32 Count
        (
            string chaves,
            bool? ativo,
            IndicadorTipoMovimentacao? tipoMovimentacao
        )
        {
            // Counting over the same QueryAll text keeps Count in agreement with GetAll for
            // identical arguments.
            string query                       = string.Format("select count(0) from ({0}) sc", this.QueryAll(chaves, ativo, tipoMovimentacao));

            Int32 result                       = this.Command.ExecuteScalar(query).ToInt32(0);

            return result;
        }
    }
}
