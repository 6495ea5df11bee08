/*
 * Reads, filters, counts and saves card-receivable records by mapping between SQL rows and
 * CartaoReceber entities. GetQuery supplies the base select, and QueryAll wraps it in an outer
 * select whose where clause comes from a free-text key, a match filter entity and a lower- and
 * upper-bound entity. Every GetAll and Count overload goes through QueryAll and then either
 * converts the rows with ConvertData or counts them. BuildSaveCommand adds the parent row to the
 * CommandBuilder and then has the ParcelaCartaoReceber helper add each installment, so the parent
 * fragment is queued before its installments.
 */
using static ralmelio.data.Classe;
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace ralmelio.data
{
    public class CartaoReceber : BaseObject<ralmelio.entities.CartaoReceber>
    {
        /// <summary>
        /// Both constructors build the installment helper with this object's CommandBuilder and
        /// SyncTaskProvider, so fragments it queues in BuildSaveCommand go to the same builder as
        /// the parent's.
        /// </summary>
        public CartaoReceber(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base(commandBuilder, syncTaskProvider, Default.CartaoReceber) { ParcelaCartaoReceber = new ParcelaCartaoReceber(CommandBuilder, SyncTaskProvider); }
        public CartaoReceber() : base(Default.CartaoReceber) { ParcelaCartaoReceber = new ParcelaCartaoReceber(CommandBuilder, SyncTaskProvider); }

        /// <summary>
        /// Selects every column of CCartaoReceber, joined to the IDs that dbo.GetItem returns for
        /// the Credentials text, so only rows with an ID in that result are read. The nolock hint
        /// reads without shared locks, so rows from uncommitted transactions can appear.
        /// </summary>
        protected override string GetQuery()
        {
            return string.Format(@"
                select a.*
                    from [CCartaoReceber] a (nolock)
                        join dbo.GetItem('{0}') ai on a.ID = ai.ID
                    ", Credentials);
        }
        /// <summary>
        /// Each dictionary is one row keyed by column name. Dotted keys such as
        /// "Cliente.Empresa.ID" are flattened columns that are rebuilt into nested entities, and
        /// the nested objects are created even when their IDs are empty. Only Codigo, Nome and
        /// Descricao use ?.ToString(), so only those three become null when GetValue returns null.
        /// CodigoTransacao is read from the column spelled CodigoTrancacao, the same spelling
        /// QueryAll filters on.
        /// </summary>
        protected override List<ralmelio.entities.CartaoReceber> ConvertData(List<Dictionary<string, object>> data)
        {
            var itens = data.Select(item => new ralmelio.entities.CartaoReceber {
                ID = item.GetValue("ID").ToGuid(),
                Codigo = item.GetValue("Codigo")?.ToString(),
                Nome = item.GetValue("Nome")?.ToString(),
                Descricao = item.GetValue("Descricao")?.ToString(),
                Ativo = item.GetValue("Ativo").ToBoolean(),
                CriadoEm = item.GetValue("CriadoEm").ToDateTime(),
                CriadoPor = new entities.Usuario
                {
                    ID = item.GetValue("CriadoPor.ID").ToGuid()
                },
                ModificadoEm = item.GetValue("ModificadoEm").ToDateTime(),
                ModificadoPor = new entities.Usuario
                {
                    ID = item.GetValue("ModificadoPor.ID").ToGuid()
                },
                ChaveExterna = item.GetValue("ChaveExterna").ToString(),
                Cliente = new Cliente
                {
                    Empresa = new entities.Empresa
                    {
                        ID = item.GetValue("Cliente.Empresa.ID").ToGuid(),
                        Codigo = item.GetValue("Cliente.Empresa.Codigo").ToString(),
                        Nome = item.GetValue("Cliente.Empresa.Nome").ToString(),
                        CNPJ = item.GetValue("Cliente.Empresa.CNPJ").ToString()
                    },
                    Contato = new entities.Contato
                    {
                        ID = item.GetValue("Cliente.Contato.ID").ToGuid(),
                        Codigo = item.GetValue("Cliente.Contato.Codigo").ToString(),
                        Nome = item.GetValue("Cliente.Contato.Nome").ToString(),
                        CPF = item.GetValue("Cliente.Contato.CPF").ToString()
                    }
                },
                Filial = new Filial
                {
                    CodigoLoja = item.GetValue("Filial.CodigoLoja").ToString(),
                    Empresa = new entities.Empresa
                    {
                        ID = item.GetValue("Filial.Empresa.ID").ToGuid(),
                        Codigo = item.GetValue("Filial.Empresa.Codigo").ToString(),
                        Nome = item.GetValue("Filial.Empresa.Nome").ToString(),
                        CNPJ = item.GetValue("Filial.Empresa.CNPJ").ToString()
                    }
                },
                Emissao = item.GetValue("Emissao").ToDateTime(),
                NumeroParcelas = item.GetValue("NumeroParcelas").ToInt32(),
                ValorOriginal = item.GetValue("ValorOriginal").ToDecimal(),
                ValorEmAberto = item.GetValue("ValorEmAberto").ToDecimal(),
                ValorLiquidado = item.GetValue("ValorLiquidado").ToDecimal(),
                ValorAbatido = item.GetValue("ValorAbatido").ToDecimal(),
                PercentualTaxa = item.GetValue("PercentualTaxa").ToFloat(),
                CodigoAutorizacao = item.GetValue("CodigoAutorizacao").ToString(),
                CodigoTransacao = item.GetValue("CodigoTrancacao").ToString(),
                NumeroCartaoParcial = item.GetValue("NumeroCartaoParcial").ToString(),
                Bandeira = new entities.BandeiraCartao
                {
                    ID = item.GetValue("Bandeira.ID").ToGuid(),
                    Codigo = item.GetValue("Bandeira.Codigo").ToString(),
                    Nome = item.GetValue("Bandeira.Nome").ToString(),
                },
                Origem = new entities.ObjetoGenerico
                {
                    ID = item.GetValue("Origem.ID").ToGuid(),
                    Codigo = item.GetValue("Origem.Codigo").ToString(),
                    Nome = item.GetValue("Origem.Nome").ToString(),
                }
            }).ToList();

            return itens;
        }
        /// <summary>
        /// Each condition is appended with a leading " and ", and the bracketed dotted names refer
        /// to the columns of the base query, which is aliased sw. With no conditions the base query
        /// is returned unchanged.
        /// </summary>
        public string QueryAll(string chaves, ralmelio.entities.CartaoReceber filtro, ralmelio.entities.CartaoReceber filtroDe, ralmelio.entities.CartaoReceber filtroAte)
        {

            string sourceQuery = Query;
            string whereQuery = string.Empty;
            // The coalesce calls turn null customer columns into empty strings, because in SQL a
            // null in a + concatenation makes the whole result null. Codigo and Nome are not
            // wrapped, so a row where either is null never matches the key.
            if (chaves.ToHasValue())
                whereQuery += " and (Codigo + Nome + coalesce([Cliente.Empresa.Nome], '') + coalesce([Cliente.Empresa.CNPJ], '') + coalesce([Cliente.Contato.Nome], '') + coalesce([Cliente.Contato.CPF], '')  like '" + chaves.ToSqlSearchKey() + "')";
            if (filtro != null)
            {
                // Conditions on the shared base fields come from the base class; the ones below
                // cover fields specific to card receivables.
                whereQuery += BuildPartialWhereBase(filtro);
                if (filtro.CodigoAutorizacao.ToHasValue())
                    whereQuery += " and CodigoAutorizacao like '" + filtro.CodigoAutorizacao.ToSqlWildcard() + "'";
                if (filtro.CodigoTransacao.ToHasValue())
                    whereQuery += " and CodigoTrancacao like '" + filtro.CodigoTransacao.ToSqlWildcard() + "'";
                if (filtro.NumeroCartaoParcial.ToHasValue())
                    whereQuery += " and NumeroCartaoParcial like '" + filtro.NumeroCartaoParcial.ToSqlWildcard() + "'";
                if (filtro.Cliente?.Empresa != null)
                {
                    // The Guid is formatted into a quoted literal and compared by equality, not
                    // with like.
                    if (filtro.Cliente.Empresa.ID.ToHasValue())
                        whereQuery += string.Format(" and [Cliente.Empresa.ID] = '{0}'", filtro.Cliente.Empresa.ID);
                    if (filtro.Cliente.Empresa.Codigo.ToHasValue())
                        whereQuery += " and [Cliente.Empresa.Codigo] like '" + filtro.Cliente.Empresa.Codigo.ToSqlWildcard() + "'";
                    // The extra % after the ToSqlWildcard result lets a name filter also match
                    // names that merely begin with the given text.
                    if (filtro.Cliente.Empresa.Nome.ToHasValue())
                        whereQuery += " and [Cliente.Empresa.Nome] like '" + filtro.Cliente.Empresa.Nome.ToSqlWildcard() + "%'";
                    if (filtro.Cliente.Empresa.CNPJ.ToHasValue())
                    {
                        // The input is reduced to its digits, parsed as UInt64 and formatted with
                        // the CNPJ mask, which restores leading zeros: "01234567000189" parses to
                        // 1234567000189 and prints as "01.234.567/0001-89". This overwrites the
                        // caller's filter object. Input with no digits leaves an empty string, and
                        // Convert.ToUInt64 then throws a FormatException.
                        filtro.Cliente.Empresa.CNPJ = Convert.ToUInt64(Regex.Replace(filtro.Cliente.Empresa.CNPJ, "[^\\d]", "")).ToString(@"00\.000\.000\/0000\-00");
                        // Matches a stored CNPJ in either the masked form or the digits-only form.
                        // The digits are taken from the already formatted value, so they keep the
                        // restored leading zeros.
                        whereQuery += " and [Cliente.Empresa.CNPJ] in ('" + filtro.Cliente.Empresa.CNPJ + "', '" + Regex.Replace(filtro.Cliente.Empresa.CNPJ, "[^\\d]", "") + "')";
                    }
                }
                if (filtro.Cliente?.Contato != null)
                {
                    if (filtro.Cliente.Contato.ID.ToHasValue())
                        whereQuery += string.Format(" and [Cliente.Contato.ID] = '{0}'", filtro.Cliente.Contato.ID);
                    if (filtro.Cliente.Contato.Codigo.ToHasValue())
                        whereQuery += " and [Cliente.Contato.Codigo] like '" + filtro.Cliente.Contato.Codigo.ToSqlWildcard() + "'";
                    if (filtro.Cliente.Contato.Nome.ToHasValue())
                        whereQuery += " and [Cliente.Contato.Nome] like '" + filtro.Cliente.Contato.Nome.ToSqlWildcard() + "%'";
                    if (filtro.Cliente.Contato.CPF.ToHasValue())
                    {
                        // Same normalization with the 11-digit CPF mask: "12345678909" becomes
                        // "123.456.789-09". The caller's CPF is overwritten, and input with no
                        // digits throws a FormatException.
                        filtro.Cliente.Contato.CPF = Convert.ToUInt64(Regex.Replace(filtro.Cliente.Contato.CPF, "[^\\d]", "")).ToString(@"000\.000\.000\-00");
                        whereQuery += " and [Cliente.Contato.CPF] in ('" + filtro.Cliente.Contato.CPF + "', '" + Regex.Replace(filtro.Cliente.Contato.CPF, "[^\\d]", "") + "')";
                    }
                }
                // The whole Filial block runs only when Filial.Empresa is set, so a CodigoLoja
                // filter given without an Empresa is ignored. Empty values are tested with
                // IsNullOrWhiteSpace and Guid.Empty here instead of ToHasValue.
                if (filtro.Filial?.Empresa != null)
                {
                    if (!string.IsNullOrWhiteSpace(filtro.Filial.CodigoLoja))
                        whereQuery += " and [Filial.CodigoLoja] like '" + filtro.Filial.CodigoLoja.ToSqlWildcard() + "'";
                    if (filtro.Filial.Empresa.ID != Guid.Empty)
                        whereQuery += string.Format(" and [Filial.Empresa.ID] = '{0}'", filtro.Filial.Empresa.ID);
                    if (!string.IsNullOrWhiteSpace(filtro.Filial.Empresa.Codigo))
                        whereQuery += " and [Filial.Empresa.Codigo] like '" + filtro.Filial.Empresa.Codigo.ToSqlWildcard() + "'";
                    if (!string.IsNullOrWhiteSpace(filtro.Filial.Empresa.Nome))
                        whereQuery += " and [Filial.Empresa.Nome] like '" + filtro.Filial.Empresa.Nome.ToSqlWildcard() + "%'";
                    if (!string.IsNullOrWhiteSpace(filtro.Filial.Empresa.CNPJ))
                    {
                        filtro.Filial.Empresa.CNPJ = Convert.ToUInt64(Regex.Replace(filtro.Filial.Empresa.CNPJ, "[^\\d]", "")).ToString(@"00\.000\.000\/0000\-00");
                        whereQuery += " and [Filial.Empresa.CNPJ] in ('" + filtro.Filial.Empresa.CNPJ + "', '" + Regex.Replace(filtro.Filial.Empresa.CNPJ, "[^\\d]", "") + "')";
                    }
                }
                if (filtro.Bandeira != null)
                {
                    if (filtro.Bandeira.ID.ToHasValue())
                        whereQuery += string.Format(" and [Bandeira.ID] = '{0}'", filtro.Bandeira.ID);
                    if (filtro.Bandeira.Codigo.ToHasValue())
                        whereQuery += " and [Bandeira.Codigo] like '" + filtro.Bandeira.Codigo.ToSqlWildcard() + "'";
                    if (filtro.Bandeira.Nome.ToHasValue())
                        whereQuery += " and [Bandeira.Nome] like '" + filtro.Bandeira.Nome.ToSqlWildcard() + "%'";
                }
                if (filtro.Origem != null)
                {
                    if (filtro.Origem.ID.ToHasValue())
                        whereQuery += string.Format(" and [Origem.ID] = '{0}'", filtro.Origem.ID);
                    if (filtro.Origem.Codigo.ToHasValue())
                        whereQuery += " and [Origem.Codigo] like '" + filtro.Origem.Codigo.ToSqlWildcard() + "'";
                    if (filtro.Origem.Nome.ToHasValue())
                        whereQuery += " and [Origem.Nome] like '" + filtro.Origem.Nome.ToSqlWildcard() + "%'";
                }
            }
            // filtroDe supplies inclusive lower bounds (>=) and filtroAte inclusive upper bounds
            // (<=). A bound is applied only when that nullable member has a value or that string
            // has text. Values are written as quoted literals, so SQL Server converts them to each
            // column's type.
            if (filtroDe != null)
            {
                if(filtroDe.Emissao.HasValue)
                {
                    whereQuery += " and [Emissao] >= '" + filtroDe.Emissao.ToSqlString() + "'";
                }
                   
                if (filtroDe.NumeroParcelas.HasValue)
                {
                    // The count is formatted straight into the quotes, so 3 becomes
                    // [NumeroParcelas] >= '3'.
                    whereQuery += string.Format(" and [NumeroParcelas] >= '{0}'", filtroDe.NumeroParcelas);
                }
                    
                if (filtroDe.ValorOriginal.HasValue)
                {
                    whereQuery += " and [ValorOriginal] >= '" + filtroDe.ValorOriginal.ToSqlString() + "'";
                }
                    
                if (filtroDe.ValorEmAberto.HasValue)
                {
                    whereQuery += " and [ValorEmAberto] >= '" + filtroDe.ValorEmAberto.ToSqlString() + "'";
                }
                    
                if (filtroDe.ValorLiquidado.HasValue)
                {
                    whereQuery += " and [ValorLiquidado] >= '" + filtroDe.ValorLiquidado.ToSqlString() + "'";
                }
                   
                if (filtroDe.ValorAbatido.HasValue)
                {
                    whereQuery += " and [ValorAbatido] >= '" + filtroDe.ValorAbatido.ToSqlString() + "'";
                }
                   
                if (filtroDe.PercentualTaxa.HasValue)
                {
                    whereQuery += " and [PercentualTaxa] >= '" + filtroDe.PercentualTaxa.ToSqlString() + "'";
                }
                    
                if (filtroDe.CodigoAutorizacao.ToHasValue())
                {
                    // Codes are compared as text, not numbers, and each single quote is doubled so
                    // that A'1 becomes the literal 'A''1'.
                    whereQuery += " and [CodigoAutorizacao] >= '" + filtroDe.CodigoAutorizacao.Replace("'", "''") + "'";
                }
                    
                if (filtroDe.CodigoTransacao.ToHasValue())
                {
                    whereQuery += " and [CodigoTrancacao] >= '" + filtroDe.CodigoTransacao.Replace("'", "''") + "'";
                }
                  
            }

            // The upper bounds mirror the lower-bound block field by field, with <= instead of >=.
            if (filtroAte != null)
            {
                if (filtroAte.Emissao.HasValue)
                {
                    whereQuery += " and [Emissao] <= '" + filtroAte.Emissao.ToSqlString() + "'";
                }

                if (filtroAte.NumeroParcelas.HasValue)
                {
                    whereQuery += string.Format(" and [NumeroParcelas] <= '{0}'", filtroAte.NumeroParcelas);
                }

                if (filtroAte.ValorOriginal.HasValue)
                {
                    whereQuery += " and [ValorOriginal] <= '" + filtroAte.ValorOriginal.ToSqlString() + "'";
                }

                if (filtroAte.ValorEmAberto.HasValue)
                {
                    whereQuery += " and [ValorEmAberto] <= '" + filtroAte.ValorEmAberto.ToSqlString() + "'";
                }

                if (filtroAte.ValorLiquidado.HasValue)
                {
                    whereQuery += " and [ValorLiquidado] <= '" + filtroAte.ValorLiquidado.ToSqlString() + "'";
                }

                if (filtroAte.ValorAbatido.HasValue)
                {
                    whereQuery += " and [ValorAbatido] <= '" + filtroAte.ValorAbatido.ToSqlString() + "'";
                }

                if (filtroAte.PercentualTaxa.HasValue)
                {
                    whereQuery += " and [PercentualTaxa] <= '" + filtroAte.PercentualTaxa.ToSqlString() + "'";
                }

                if (filtroAte.CodigoAutorizacao.ToHasValue())
                {
                    whereQuery += " and [CodigoAutorizacao] <= '" + filtroAte.CodigoAutorizacao.Replace("'", "''") + "'";
                }

                if (filtroAte.CodigoTransacao.ToHasValue())
                {
                    whereQuery += " and [CodigoTrancacao] <= '" + filtroAte.CodigoTransacao.Replace("'", "''") + "'";
                }
            }
            // Substring(5) drops the first " and " (five characters), so " and Codigo like 'x'"
            // becomes "Codigo like 'x'" after where.
            if (whereQuery.ToHasValue())
                sourceQuery = "select * from (" + sourceQuery + ") as sw where " + whereQuery.Substring(5);
            return sourceQuery;

        }
        /// <summary>
        /// Convenience overloads that pass null range entities, so only the key and the match
        /// filter apply.
        /// </summary>
        public virtual List<ralmelio.entities.CartaoReceber> GetAll(string chaves, ralmelio.entities.CartaoReceber filtro)
        {
            return GetAll(chaves, filtro, null, null);
        }
        /// <summary>
        /// Sorting and paging are passed to ExecuteReader together with the filtered query.
        /// </summary>
        public virtual List<ralmelio.entities.CartaoReceber> GetAll(string chaves, ralmelio.entities.CartaoReceber filtro, string sortExpression, int skip, int take)
        {
            return GetAll(chaves, filtro, null, null, sortExpression, skip, take);
        }
        public virtual int Count(string chaves, ralmelio.entities.CartaoReceber filtro)
        {
            return Count(chaves, filtro, null, null);
        }
        public virtual List<ralmelio.entities.CartaoReceber> GetAll(string chaves, ralmelio.entities.CartaoReceber filtro, ralmelio.entities.CartaoReceber filtroDe, ralmelio.entities.CartaoReceber filtroAte)
        {
            string sourceQuery = QueryAll(chaves, filtro, filtroDe, filtroAte);
            // ExecuteReader returns one dictionary per row, which is the shape ConvertData
            // expects.
            var data = Command.ExecuteReader(sourceQuery);
            List<ralmelio.entities.CartaoReceber> list = ConvertData(data);
            return list;
        }
        public virtual List<ralmelio.entities.CartaoReceber> GetAll(string chaves, ralmelio.entities.CartaoReceber filtro, ralmelio.entities.CartaoReceber filtroDe, ralmelio.entities.CartaoReceber filtroAte, string sortExpression, int skip, int take)
        {
            string sourceQuery = QueryAll(chaves, filtro, filtroDe, filtroAte);
            var data = Command.ExecuteReader(sourceQuery, sortExpression, skip, take);
            List<ralmelio.entities.CartaoReceber> list = ConvertData(data);
            return list;
        }
        public virtual int Count(string chaves, ralmelio.entities.CartaoReceber filtro, ralmelio.entities.CartaoReceber filtroDe, ralmelio.entities.CartaoReceber filtroAte)
        {
            // Wraps the fully filtered query as the subquery sc and counts its rows, so the total
            // uses the same conditions as GetAll but no paging.
            string sourceQuery = "select count(0) from (" + QueryAll(chaves, filtro, filtroDe, filtroAte) + ") sc";
            int total = Command.ExecuteScalar(sourceQuery).ToInt32();
            return total;
        }

        /// <summary>
        /// Delegates to the base class without adding any behaviour.
        /// </summary>
        public override ralmelio.entities.CartaoReceber Save(ralmelio.entities.CartaoReceber item)
        {
            return base.Save(item);
        }
        /// <summary>
        /// The base part is built first, and then this class adds its own fragment for TableName
        /// with the current ChangeKind. The written column names (CustomerID, Amount and so on)
        /// differ from the names used when reading.
        /// </summary>
        public override void BuildSaveCommand(ralmelio.entities.CartaoReceber entity)
        {
            base.BuildSaveCommand(entity);
            var itemQuery = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            itemQuery.DataQuery.AddColumnItem("ID", entity.ID, true);
            // The company ID is tried first and the contact ID second; ToNullIfEmpty turns
            // Guid.Empty into null so that ?? can fall through. For example, an empty company ID
            // with contact ID X gives CustomerID = X, and when both are empty the column is left
            // out entirely.
            var customerID = entity.Cliente?.Empresa?.ID.ToNullIfEmpty() ?? entity.Cliente?.Contato?.ID.ToNullIfEmpty();
            if (customerID.HasValue)
                itemQuery.DataQuery.AddColumnItem("CustomerID", customerID.Value);
            // Unlike CustomerID, these columns are written whenever the related object exists, and
            // they are written as null when its ID is empty. They are left out only when the
            // object itself is null.
            if (entity.Filial?.Empresa != null)
                itemQuery.DataQuery.AddColumnItem("BusinessUnitID", entity.Filial.Empresa.ID.ToNullIfEmpty());
            if (entity.Origem != null)
                itemQuery.DataQuery.AddColumnItem("OriginID", entity.Origem.ID.ToNullIfEmpty());
            if (entity.Bandeira != null)
                itemQuery.DataQuery.AddColumnItem("CardBrandID", entity.Bandeira.ID.ToNullIfEmpty());
            itemQuery.DataQuery.AddColumnItem("DateOfIssue", entity.Emissao);
            // Null amounts are written as 0. TaxRate is cast from its float value to decimal.
            itemQuery.DataQuery.AddColumnItem("Amount", entity.ValorOriginal.GetValueOrDefault());
            itemQuery.DataQuery.AddColumnItem("Outstanding", entity.ValorEmAberto.GetValueOrDefault());
            itemQuery.DataQuery.AddColumnItem("PaidAmount", entity.ValorLiquidado.GetValueOrDefault());
            itemQuery.DataQuery.AddColumnItem("RebateAmount", entity.ValorAbatido.GetValueOrDefault());
            itemQuery.DataQuery.AddColumnItem("TaxRate", (decimal) entity.PercentualTaxa.GetValueOrDefault());
            // NumeroParcelas is passed as it is, without a default.
            itemQuery.DataQuery.AddColumnItem("Installment", entity.NumeroParcelas);
            itemQuery.DataQuery.AddColumnItem("PartialCardNumber", entity.NumeroCartaoParcial);
            itemQuery.DataQuery.AddColumnItem("AuthorizationCode", entity.CodigoAutorizacao);
            itemQuery.DataQuery.AddColumnItem("GatewayTransactionCode", entity.CodigoTransacao);
            // The where item on ID makes the fragment address this entity's row.
            itemQuery.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

           // Each installment is queued on the helper after the parent fragment. Parcelas must not
           // be null here, or the loop throws a NullReferenceException.
           foreach(var item in entity.Parcelas)
            {
                ParcelaCartaoReceber.BuildSaveCommand(item);
            }

        }
        /// <summary>
        /// Delegates to the base class; no installment fragments are added for a delete.
        /// </summary>
        public override void BuildDeleteCommand(ralmelio.entities.CartaoReceber entity)
        {
            base.BuildDeleteCommand(entity);
        }

        /// <summary>
        /// Installment data-access helper that both constructors create and BuildSaveCommand uses.
        /// Its setter is public, so callers can replace it.
        /// </summary>
        public ralmelio.data.ParcelaCartaoReceber ParcelaCartaoReceber { get; set; }
    }
}
