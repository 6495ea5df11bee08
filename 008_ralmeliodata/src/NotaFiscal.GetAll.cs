/*
 * Builds the SQL text that filters nota fiscal rows, then runs it to list, page or count them.
 * QueryAll starts from the class's Query text and gathers one where string from several sources:
 * the base partial and key builders, one clause per filled field of filtro, an Emissao range from
 * filtroDe and filtroAte, and a status list from filtroEm. It then wraps the base query as
 * subquery sw. Both GetAll overloads and Count pass their arguments straight to QueryAll, so every
 * filter rule lives there, and DownloadAllXml in the other partial reuses it too.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;

using ralmelio.entities;
#region "ralmelio.data"

namespace ralmelio.data
{
    public partial class NotaFiscal
    {
        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted literal, for example a'b
        /// becomes a''b. A null value gives null back.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Returns SQL text only and runs nothing. filtro gives equality or like tests, and
        /// filtroDe and filtroAte give inclusive lower and upper bounds on Emissao. filtroEm gives
        /// the allowed Sefaz status codes. Any of the four may be null and is then skipped, while
        /// chaves goes to the base key search.
        /// </summary>
        public string QueryAll(string chaves, entities.NotaFiscal filtro = null, entities.NotaFiscal filtroDe = null, entities.NotaFiscal filtroAte = null, List<entities.NotaFiscal> filtroEm = null)
        {
            string result = Query;
            // filtroEm is upcast to a list of Base for the base builder, and null stays null. The
            // key columns below are wrapped in coalesce(..., '') so a null column compares as an
            // empty string. The alias sw given to the key builder matches the alias the subquery
            // gets at the end.
            string where = BuildPartialWhereBase(filtro,
                                                 filtroDe,
                                                 filtroAte,
                                                 filtroEm != null ? filtroEm.Select(a => (entities.Base)a).ToList() : null);

            where += BuildChavesWhereBase(new string[]
            {
                "Codigo",
                "coalesce([Serie.Codigo], '')",
                "coalesce([NumeroModeloFiscal], '')",
                "coalesce([Emitente.Codigo], '')",
                "coalesce([Emitente.CNPJ], '')",
                "coalesce([Destinatario.Codigo], '')",
                "coalesce([Destinatario.CNPJ], '')",
                "coalesce([Consumidor.Codigo], '')",
                "coalesce([Consumidor.CPF], '')"
            }, chaves, null, true, "sw");

            if (filtro != null)
            {
                // This is exact equality on the date text from ToSqlString; ranges come from
                // filtroDe and filtroAte further down.
                if (filtro.Emissao.HasValue)
                    where += " and [Emissao] = '" + filtro.Emissao.ToSqlString() + "'";

                if (filtro.DataMovimentacao.HasValue)
                    where += " and [DataMovimentacao] = '" + filtro.DataMovimentacao.ToSqlString() + "'";

                if (filtro.DataCancelamento.HasValue)
                    where += " and [DataCancelamento] = '" + filtro.DataCancelamento.ToSqlString() + "'";

                if (filtro.NumeroModeloFiscal.ToHasValue())
                    where += " and [NumeroModeloFiscal] like '" + filtro.NumeroModeloFiscal.ToSqlString(true) + "'";

                // Each related object is null-checked first. Inside it, an ID of Guid.Empty means
                // no ID filter, and each text field adds a clause only when ToHasValue accepts it.
                if (filtro.Serie != null)
                {
                    if (filtro.Serie.ID != Guid.Empty)
                        where += string.Format(" and [Serie.ID] = '{0}'", filtro.Serie.ID);

                    if (filtro.Serie.Codigo.ToHasValue())
                        where += " and [Serie.Codigo] like '" + filtro.Serie.Codigo.ToSqlString(true) + "'";

                    // Name filters put % after the ToSqlString result, so they match names that
                    // start with the given text. Codigo filters add no % of their own.
                    if (filtro.Serie.Nome.ToHasValue())
                        where += " and [Serie.Nome] like '" + filtro.Serie.Nome.ToSqlString(true) + "%'";
                }

                if (filtro.NaturezaOperacao != null)
                {
                    if (filtro.NaturezaOperacao.ID != Guid.Empty)
                        where += string.Format(" and [NaturezaOperacao.ID] = '{0}'", filtro.NaturezaOperacao.ID);

                    if (filtro.NaturezaOperacao.Codigo.ToHasValue())
                        where += " and [NaturezaOperacao.Codigo] like '" + filtro.NaturezaOperacao.Codigo.ToSqlString(true) + "'";

                    if (filtro.NaturezaOperacao.Nome.ToHasValue())
                        where += " and [NaturezaOperacao.Nome] like '" + filtro.NaturezaOperacao.Nome.ToSqlString(true) + "%'";
                }

                if (filtro.Emitente != null)
                {
                    if (filtro.Emitente.ID != Guid.Empty)
                        where += string.Format(" and [Emitente.ID] = '{0}'", filtro.Emitente.ID);

                    if (filtro.Emitente.Codigo.ToHasValue())
                        where += " and [Emitente.Codigo] like '" + filtro.Emitente.Codigo.ToSqlString(true) + "'";

                    if (filtro.Emitente.Nome.ToHasValue())
                        where += " and [Emitente.Nome] like '" + filtro.Emitente.Nome.ToSqlString(true) + "%'";

                    // CNPJ goes through EscapeSql rather than ToSqlString and also gets a trailing
                    // %, so a partial CNPJ matches as a prefix.
                    if (filtro.Emitente.CNPJ.ToHasValue())
                        where += " and [Emitente.CNPJ] like '" + EscapeSql(filtro.Emitente.CNPJ) + "%'";

                    if (filtro.Emitente.Filial != null)
                    {
                        if (filtro.Emitente.Filial.CodigoLoja.ToHasValue())
                            where += " and [Emitente.Filial.CodigoLoja] like '" + filtro.Emitente.Filial.CodigoLoja.ToSqlString(true) + "'";
                    }
                }

                if (filtro.Destinatario != null)
                {
                    if (filtro.Destinatario.ID != Guid.Empty)
                        where += string.Format(" and [Destinatario.ID] = '{0}'", filtro.Destinatario.ID);

                    if (filtro.Destinatario.Codigo.ToHasValue())
                        where += " and [Destinatario.Codigo] like '" + filtro.Destinatario.Codigo.ToSqlString(true) + "'";

                    if (filtro.Destinatario.Nome.ToHasValue())
                        where += " and [Destinatario.Nome] like '" + filtro.Destinatario.Nome.ToSqlString(true) + "%'";

                    if (filtro.Destinatario.CNPJ.ToHasValue())
                        where += " and [Destinatario.CNPJ] like '" + EscapeSql(filtro.Destinatario.CNPJ) + "%'";

                    if (filtro.Destinatario.Filial != null)
                    {
                        if (filtro.Destinatario.Filial.CodigoLoja.ToHasValue())
                            where += " and [Destinatario.Filial.CodigoLoja] = '" + filtro.Destinatario.Filial.CodigoLoja.ToSqlString(true) + "'";
                    }
                }

                // Consumidor.Codigo is compared with =, while Nome and CPF are prefix matches
                // escaped with EscapeSql.
                if (filtro.Consumidor != null)
                {
                    if (filtro.Consumidor.ID != Guid.Empty)
                        where += string.Format(" and [Consumidor.ID] = '{0}'", filtro.Consumidor.ID);

                    if (filtro.Consumidor.Codigo.ToHasValue())
                        where += " and [Consumidor.Codigo] = '" + filtro.Consumidor.Codigo.ToSqlString(true) + "'";

                    if (filtro.Consumidor.Nome.ToHasValue())
                        where += " and [Consumidor.Nome] like '" + EscapeSql(filtro.Consumidor.Nome) + "%'";

                    if (filtro.Consumidor.CPF.ToHasValue())
                        where += " and [Consumidor.CPF] like '" + EscapeSql(filtro.Consumidor.CPF) + "%'";
                }

                // Enum filters are written as their integer value in quotes, so an Origem whose
                // underlying value is 2 adds and [Origem] = '2'.
                if (filtro.Origem.HasValue)
                    where += string.Format(" and [Origem] = '{0}'", (int)filtro.Origem);

                if (filtro.TipoFrete.HasValue)
                    where += string.Format(" and [TipoFrete] = '{0}'", (int)filtro.TipoFrete);

                // Notas and both Sefaz Motivo fields build their like pattern with ToSqlSearchKey
                // instead of ToSqlString.
                if (filtro.Notas.ToHasValue())
                    where += " and [Notas] like '" + filtro.Notas.ToSqlSearchKey() + "'";

                // A bool? with a value formats as True or False, so this adds, for example, and
                // [IndicaImpressa] = 'True', leaving the conversion to the database.
                if (filtro.IndicaImpressa.HasValue)
                    where += string.Format(" and [IndicaImpressa] = '{0}'", filtro.IndicaImpressa);

                if (filtro.IndicaCancelada.HasValue)
                    where += string.Format(" and [IndicaCancelada] = '{0}'", filtro.IndicaCancelada);

                if (filtro.IndicaConsumidor.HasValue)
                    where += string.Format(" and [IndicaConsumidor] = '{0}'", filtro.IndicaConsumidor);

                // Sefaz.Chave uses like with no wildcard added, while ProtocoloAutorizacao and the
                // cancellation key and protocol use =. Cancelamento and Inutilizacao are
                // null-checked before any of their fields are read.
                if (filtro.Sefaz != null)
                {
                    if (filtro.Sefaz.Status.HasValue)
                        where += string.Format(" and [Sefaz.Status] = '{0}'", (int)filtro.Sefaz.Status);

                    if (filtro.Sefaz.Chave.ToHasValue())
                        where += " and [Sefaz.Chave] like '" + EscapeSql(filtro.Sefaz.Chave) + "'";

                    if (filtro.Sefaz.ProtocoloAutorizacao.ToHasValue())
                        where += " and [Sefaz.ProtocoloAutorizacao] = '" + EscapeSql(filtro.Sefaz.ProtocoloAutorizacao) + "'";

                    if (filtro.Sefaz.DataAutorizacao.HasValue)
                        where += " and [Sefaz.DataAutorizacao] = '" + filtro.Sefaz.DataAutorizacao.ToSqlString() + "'";

                    if (filtro.Sefaz.Cancelamento != null)
                    {
                        if (filtro.Sefaz.Cancelamento.Chave.ToHasValue())
                            where += " and [Sefaz.Cancelamento.Chave] = '" + EscapeSql(filtro.Sefaz.Cancelamento.Chave) + "'";

                        if (filtro.Sefaz.Cancelamento.Protocolo.ToHasValue())
                            where += " and [Sefaz.Cancelamento.Protocolo] = '" + EscapeSql(filtro.Sefaz.Cancelamento.Protocolo) + "'";

                        if (filtro.Sefaz.Cancelamento.DataAutorizacao.HasValue)
                            where += " and [Sefaz.Cancelamento.DataAutorizacao] = '" + filtro.Sefaz.Cancelamento.DataAutorizacao.ToSqlString() + "'";

                        if (filtro.Sefaz.Cancelamento.Motivo.ToHasValue())
                            where += " and [Sefaz.Cancelamento.Motivo] like '" + filtro.Sefaz.Cancelamento.Motivo.ToSqlSearchKey() + "'";
                    }

                    if (filtro.Sefaz.Inutilizacao != null)
                    {
                        if (filtro.Sefaz.Inutilizacao.Data.HasValue)
                            where += " and [Sefaz.Inutilizacao.Data] = '" + filtro.Sefaz.Inutilizacao.Data.ToSqlString() + "'";

                        if (filtro.Sefaz.Inutilizacao.Motivo.ToHasValue())
                            where += " and [Sefaz.Inutilizacao.Motivo] like '" + filtro.Sefaz.Inutilizacao.Motivo.ToSqlSearchKey() + "'";
                    }
                }
            }

            // The lower bound is inclusive. With filtroDe and filtroAte both set, the two clauses
            // form a closed Emissao range.
            if (filtroDe != null)
            {
                if (filtroDe.Emissao.HasValue)
                    where += " and [Emissao] >= '" + filtroDe.Emissao.ToSqlString() + "'";
            }

            if (filtroAte != null)
            {
                if (filtroAte.Emissao.HasValue)
                    where += " and [Emissao] <= '" + filtroAte.Emissao.ToSqlString() + "'";
            }

            // filtroEm also went to BuildPartialWhereBase above. Here only each element's
            // Sefaz.Status is read, so every element needs a non-null Sefaz or a
            // NullReferenceException is thrown.
            if (filtroEm != null)
            {
                var statusEm = string.Empty;
                // Each status is cast to int?, quoted and joined with commas. Elements with status
                // values 1 and 3 give '1','3'. A null status formats as empty text and gives '',
                // and an empty list gives an empty string and so no clause.
                statusEm = string.Join(",", filtroEm.Select(a => string.Format("'{0}'", (int?)a.Sefaz.Status)).ToArray());

                if (statusEm.ToHasValue())
                    where += " and [Sefaz.Status] in (" + statusEm + ")";
            }

            // Every clause starts with the five characters " and ", so Substring(5) removes the
            // first one, and the base builders' fragments must begin the same way. With only
            // filtroDe.Emissao set, the result is select * from (Query) as sw where [Emissao] >=
            // '...'. With no filters at all, Query is returned unchanged.
            if (where.ToHasValue())
                result = "select * from (" + result + ") as sw where " + where.Substring(5);

            return result;
        }

        /// <summary>
        /// Runs the whole filtered query without paging and turns each row into an entity through
        /// ConvertData.
        /// </summary>
        public List<entities.NotaFiscal> GetAll(string chaves, entities.NotaFiscal filtro = null, entities.NotaFiscal filtroDe = null, entities.NotaFiscal filtroAte = null, List<entities.NotaFiscal> filtroEm = null)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);

            var data = Command.ExecuteReader(query);
            var lstEntityResult = ConvertData(data);

            return lstEntityResult;
        }

        public List<entities.NotaFiscal> GetAll(string chaves, entities.NotaFiscal filtro, entities.NotaFiscal filtroDe, entities.NotaFiscal filtroAte, List<entities.NotaFiscal> filtroEm, string sortExpression, int skip, int take)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);

            // The unsorted query is handed to ExecuteReader together with the sort, skip and take.
            // ToDefault supplies Emissao desc as the sort to use when sortExpression has no value.
            var data = Command.ExecuteReader(query, sortExpression.ToDefault("Emissao desc"), skip, take);
            var lstEntityResult = ConvertData(data);

            return lstEntityResult;
        }

        public int Count(string chaves, entities.NotaFiscal filtro, entities.NotaFiscal filtroDe, entities.NotaFiscal filtroAte, List<entities.NotaFiscal> filtroEm)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            // Wraps the filtered query as subquery sc and counts its rows, so Count applies
            // exactly the filters GetAll applies.
            query = "select count(0) from (" + query + ") sc";

            // ToInt32(0) supplies 0 as the fallback when the scalar can't be converted.
            var count = Command.ExecuteScalar(query).ToInt32(0);

            return count;
        }
        #endregion
    }
}
