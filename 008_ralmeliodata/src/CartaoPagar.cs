/*
 * Queries, filters, counts and writes CartaoPagar records through the shared command
 * infrastructure. GetQuery gives the base select over [CCartaoPagar] joined to dbo.GetItem.
 * QueryAll wraps that select in an outer query whose WHERE comes from a keyword search, a match
 * filter and inclusive from/to range filters. GetAll and Count run that text through Command, and
 * ConvertData turns the flat rows, whose column names use dotted paths, into nested entities.
 * BuildSaveCommand maps an entity back onto differently named table columns, keyed by ID, and each
 * instance owns a ParcelaCartaoPagar built on the same command builder and sync task provider.
 */
using System.Collections.Generic;
using System.Linq;
using static ralmelio.data.Classe;
using ralmelio.entities;

namespace ralmelio.data
{
    public class CartaoPagar : BaseObject<entities.CartaoPagar>
    {
        #region Constructors

        public CartaoPagar(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, Default.CartaoPagar)
        {
            // The child ParcelaCartaoPagar gets this instance's CommandBuilder and
            // SyncTaskProvider, so commands it builds go into the same builder as this object's
            // own.
            ParcelaCartaoPagar = new ParcelaCartaoPagar(CommandBuilder, SyncTaskProvider);
        }

        public CartaoPagar() : base(Default.CartaoPagar)
        {
            // CommandBuilder and SyncTaskProvider are read after the base constructor has run, so
            // the child gets whatever that constructor assigned from Default.CartaoPagar.
            ParcelaCartaoPagar = new ParcelaCartaoPagar(CommandBuilder, SyncTaskProvider);
        }

        #endregion

        #region Overrides of Base

        /// <summary>
        /// Credentials is formatted into the quoted argument of dbo.GetItem, and each row is kept
        /// only if its ID appears in the function's result. {0} is the only placeholder in the
        /// text, so string.Format needs no escaped braces.
        /// </summary>
        protected override string GetQuery()
        {
            const string query = @"
                select a.*
                    from [CCartaoPagar] a (nolock)
                        join dbo.GetItem('{0}') ai on a.ID = ai.ID
                    ";

            return string.Format(query, Credentials);
        }

        /// <summary>
        /// Each row is keyed by column name, and names such as "Fornecedor.Empresa.ID" are flat
        /// aliases that are rebuilt here into nested objects. The dictionary indexer throws
        /// KeyNotFoundException when a column is absent. Fields that call ToString without ?. need
        /// a non-null value. Every nested object (Fornecedor, Filial, Bandeira, Origem and both
        /// Usuario references) is created for every row, even when its ID column is empty.
        /// </summary>
        protected override List<entities.CartaoPagar> ConvertData(List<Dictionary<string, object>> data)
        {
            // Filial and Origem are read through GetValue instead of the indexer used for the
            // other columns.
            var returnValue = data.Select(item => new entities.CartaoPagar
            {
                ID = item["ID"].ToGuid(),
                Codigo = item["Codigo"]?.ToString(),
                Nome = item["Nome"]?.ToString(),
                Descricao = item["Descricao"]?.ToString(),
                Ativo = item["Ativo"].ToBoolean(),
                CriadoEm = item["CriadoEm"].ToDateTime(),
                CriadoPor = new entities.Usuario
                {
                    ID = item["CriadoPor.ID"].ToGuid()
                },
                ModificadoEm = item["ModificadoEm"].ToDateTime(),
                ModificadoPor = new entities.Usuario
                {
                    ID = item["ModificadoPor.ID"].ToGuid()
                },
                ChaveExterna = item["ChaveExterna"].ToString(),
                Fornecedor = new Fornecedor
                {
                    Empresa = new entities.Empresa
                    {
                        ID = item["Fornecedor.Empresa.ID"].ToGuid(),
                        Codigo = item["Fornecedor.Empresa.Codigo"].ToString(),
                        Nome = item["Fornecedor.Empresa.Nome"].ToString(),
                        CNPJ = item["Fornecedor.Empresa.CNPJ"].ToString()
                    },
                    Contato = new entities.Contato
                    {
                        ID = item["Fornecedor.Contato.ID"].ToGuid(),
                        Codigo = item["Fornecedor.Contato.Codigo"].ToString(),
                        Nome = item["Fornecedor.Contato.Nome"].ToString(),
                        CPF = item["Fornecedor.Contato.CPF"].ToString()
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
                Emissao = item["Emissao"].ToDateTime(),
                NumeroParcelas = item["NumeroParcelas"].ToInt32(),
                ValorOriginal = item["ValorOriginal"].ToDecimal(),
                ValorEmAberto = item["ValorEmAberto"].ToDecimal(),
                ValorLiquidado = item["ValorLiquidado"].ToDecimal(),
                ValorAbatido = item["ValorAbatido"].ToDecimal(),
                CodigoAutorizacao = item["CodigoAutorizacao"].ToString(),
                CodigoTrancacao = item["CodigoTrancacao"].ToString(),
                NumeroCartaoParcial = item["NumeroCartaoParcial"].ToString(),
                Bandeira = new entities.BandeiraCartao()
                {
                    ID = item["Bandeira.ID"].ToGuid(),
                    Codigo = item["Bandeira.Codigo"].ToString(),
                    Nome = item["Bandeira.Nome"].ToString()
                },
                Origem = new entities.ObjetoGenerico
                {
                    ID = item.GetValue("Origem.ID").ToGuid(),
                    Codigo = item.GetValue("Origem.Codigo").ToString(),
                    Nome = item.GetValue("Origem.Nome").ToString()
                }

            }).ToList();
            // The list holds one entity per input row, in the same order. An empty input gives an
            // empty list.
            return returnValue;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Every clause added to w starts with " and ", and a clause is added only when its filter
        /// field has a value. A null filtro, filtroDe or filtroAte adds nothing. When w ends up
        /// empty, the base query is returned unchanged.
        /// </summary>
        public string QueryAll(string chaves, entities.CartaoPagar filtro, entities.CartaoPagar filtroDe, entities.CartaoPagar filtroAte)
        {
            var query = Query;
            var w = string.Empty;

            // Codigo, Nome and the supplier fields are joined into one string and matched with
            // LIKE against the search key. coalesce keeps a NULL supplier column from turning the
            // whole joined string NULL.
            if (chaves.ToHasValue())
                w += @" and (Codigo + Nome + coalesce([Fornecedor.Empresa.Nome], '') + coalesce([Fornecedor.Empresa.CNPJ], '') + coalesce([Fornecedor.Contato.Nome], '') + coalesce([Fornecedor.Contato.CPF], '') " +
                     @" like '" + chaves.ToSqlSearchKey() + @"')";

            if (filtro != null)
            {
                // BuildPartialWhereBase adds the common filter clauses before the type-specific
                // ones below.
                w += BuildPartialWhereBase(filtro);

                if (filtro.CodigoAutorizacao.ToHasValue())
                    w += " and CodigoAutorizacao like '" + filtro.CodigoAutorizacao.ToSqlWildcard() + "'";

                if (filtro.CodigoTrancacao.ToHasValue())
                    w += " and CodigoTrancacao like '" + filtro.CodigoTrancacao.ToSqlWildcard() + "'";

                if (filtro.NumeroCartaoParcial.ToHasValue())
                    w += " and NumeroCartaoParcial like '" + filtro.NumeroCartaoParcial.ToSqlWildcard() + "'";

                if (filtro.Fornecedor?.Empresa != null)
                {
                    if (filtro.Fornecedor.Empresa.ID.ToHasValue())
                        w += $" and [Fornecedor.Empresa.ID] = '{filtro.Fornecedor.Empresa.ID}'";

                    if (filtro.Fornecedor.Empresa.Codigo.ToHasValue())
                        w += " and [Fornecedor.Empresa.Codigo] like '" + filtro.Fornecedor.Empresa.Codigo.ToSqlWildcard() + "'";

                    // A trailing % is added to Nome filters only, so names match by prefix, while
                    // Codigo filters use just the ToSqlWildcard result.
                    if (filtro.Fornecedor.Empresa.Nome.ToHasValue())
                        w += " and [Fornecedor.Empresa.Nome] like '" + filtro.Fornecedor.Empresa.Nome.ToSqlWildcard() + "%'";

                    if (filtro.Fornecedor.Empresa.CNPJ.ToHasValue())
                    {
                        // Non-digits are removed, the rest is parsed as UInt64 and formatted as a
                        // CNPJ. For example, "01.234.567/0001-95" gives digits "01234567000195",
                        // the number 1234567000195, and back "01.234.567/0001-95". Input with no
                        // digits makes Convert.ToUInt64 throw. The caller's filtro is changed in
                        // place.
                        filtro.Fornecedor.Empresa.CNPJ = System.Convert.ToUInt64(System.Text.RegularExpressions.Regex.Replace(filtro.Fornecedor.Empresa.CNPJ, "[^\\d]", "")).ToString(@"00\.000\.000\/0000\-00");
                        // Stored values may be formatted or bare digits, so both are accepted.
                        // Because the digits are taken from the re-formatted value, leading zeros
                        // come back, giving "01234567000195" in the example above.
                        w += " and [Fornecedor.Empresa.CNPJ] in ('" + filtro.Fornecedor.Empresa.CNPJ + "', '" + System.Text.RegularExpressions.Regex.Replace(filtro.Fornecedor.Empresa.CNPJ, "[^\\d]", "") + "')";
                    }
                }
                if (filtro.Fornecedor?.Contato != null)
                {
                    if (filtro.Fornecedor.Contato.ID.ToHasValue())
                        w += $" and [Fornecedor.Contato.ID] = '{filtro.Fornecedor.Contato.ID}'";

                    if (filtro.Fornecedor.Contato.Codigo.ToHasValue())
                        w += " and [Fornecedor.Contato.Codigo] like '" + filtro.Fornecedor.Contato.Codigo.ToSqlWildcard() + "'";

                    if (filtro.Fornecedor.Contato.Nome.ToHasValue())
                        w += " and [Fornecedor.Contato.Nome] like '" + filtro.Fornecedor.Contato.Nome.ToSqlWildcard() + "%'";

                    if (filtro.Fornecedor.Contato.CPF.ToHasValue())
                    {
                        // The CPF is normalised the same way as the CNPJ, with the 11-digit mask.
                        // For example, "123.456.789-01" becomes 12345678901 and is formatted back
                        // to "123.456.789-01", and this value is written back into the caller's
                        // filtro.
                        filtro.Fornecedor.Contato.CPF = System.Convert.ToUInt64(System.Text.RegularExpressions.Regex.Replace(filtro.Fornecedor.Contato.CPF, "[^\\d]", "")).ToString(@"000\.000\.000\-00");
                        // This matches either the formatted CPF or its zero-padded digits-only
                        // form.
                        w += " and [Fornecedor.Contato.CPF] in ('" + filtro.Fornecedor.Contato.CPF + "', '" + System.Text.RegularExpressions.Regex.Replace(filtro.Fornecedor.Contato.CPF, "[^\\d]", "") + "')";
                    }
                }
                // The whole Filial block depends on Filial.Empresa, so a CodigoLoja given without
                // an Empresa object adds no clause.
                if (filtro.Filial?.Empresa != null)
                {
                    if (!string.IsNullOrWhiteSpace(filtro.Filial.CodigoLoja))
                        w += " and [Filial.CodigoLoja] like '" + filtro.Filial.CodigoLoja.ToSqlWildcard() + "'";

                    // This block tests Guid.Empty and IsNullOrWhiteSpace directly instead of
                    // ToHasValue, so whitespace-only text is skipped here.
                    if (filtro.Filial.Empresa.ID != System.Guid.Empty)
                        w += $" and [Filial.Empresa.ID] = '{filtro.Filial.Empresa.ID}'";

                    if (!string.IsNullOrWhiteSpace(filtro.Filial.Empresa.Codigo))
                        w += " and [Filial.Empresa.Codigo] like '" + filtro.Filial.Empresa.Codigo.ToSqlWildcard() + "'";

                    if (!string.IsNullOrWhiteSpace(filtro.Filial.Empresa.Nome))
                        w += " and [Filial.Empresa.Nome] like '" + filtro.Filial.Empresa.Nome.ToSqlWildcard() + "%'";

                    if (!string.IsNullOrWhiteSpace(filtro.Filial.Empresa.CNPJ))
                    {
                        filtro.Filial.Empresa.CNPJ = System.Convert.ToUInt64(System.Text.RegularExpressions.Regex.Replace(filtro.Filial.Empresa.CNPJ, "[^\\d]", "")).ToString(@"00\.000\.000\/0000\-00");
                        w += " and [Filial.Empresa.CNPJ] in ('" + filtro.Filial.Empresa.CNPJ + "', '" + System.Text.RegularExpressions.Regex.Replace(filtro.Filial.Empresa.CNPJ, "[^\\d]", "") + "')";
                    }

                }
                // Bandeira and Origem follow the same pattern as the supplier blocks: an exact ID
                // match, a Codigo LIKE, and a Nome prefix LIKE.
                if (filtro.Bandeira != null)
                {
                    if (filtro.Bandeira.ID.ToHasValue())
                        w += $" and [Bandeira.ID] = '{filtro.Bandeira.ID}'";

                    if (filtro.Bandeira.Codigo.ToHasValue())
                        w += " and [Bandeira.Codigo] like '" + filtro.Bandeira.Codigo.ToSqlWildcard() + "'";

                    if (filtro.Bandeira.Nome.ToHasValue())
                        w += " and [Bandeira.Nome] like '" + filtro.Bandeira.Nome.ToSqlWildcard() + "%'";

                }
                if (filtro.Origem != null)
                {
                    if (filtro.Origem.ID.ToHasValue())
                        w += $" and [Origem.ID] = '{filtro.Origem.ID}'";

                    if (filtro.Origem.Codigo.ToHasValue())
                        w += " and [Origem.Codigo] like '" + filtro.Origem.Codigo.ToSqlWildcard() + "'";

                    if (filtro.Origem.Nome.ToHasValue())
                        w += " and [Origem.Nome] like '" + filtro.Origem.Nome.ToSqlWildcard() + "%'";

                }
            }

            // filtroDe supplies inclusive lower bounds. With filtroDe.ValorOriginal = 100 and
            // filtroAte.ValorOriginal = 200, the query keeps rows with ValorOriginal from 100 to
            // 200, both ends included.
            if (filtroDe != null)
            {
                if (filtroDe.Emissao.HasValue)
                {
                    w += " and [Emissao] >= '" + filtroDe.Emissao.ToSqlString() + "'";
                }
                if (filtroDe.NumeroParcelas.HasValue)
                {
                    // NumeroParcelas is interpolated inside quotes, so the bound goes to SQL as a
                    // string literal.
                    w += $" and [NumeroParcelas] >= '{filtroDe.NumeroParcelas}'";
                }
                if (filtroDe.ValorOriginal.HasValue)
                {
                    w += " and [ValorOriginal] >= '" + filtroDe.ValorOriginal.ToSqlString() + "'";
                }
                if (filtroDe.ValorEmAberto.HasValue)
                {
                    w += " and [ValorEmAberto] >= '" + filtroDe.ValorEmAberto.ToSqlString() + "'";
                }
                if (filtroDe.ValorLiquidado.HasValue)
                {
                    w += " and [ValorLiquidado] >= '" + filtroDe.ValorLiquidado.ToSqlString() + "'";
                }
                if (filtroDe.ValorAbatido.HasValue)
                {
                    w += " and [ValorAbatido] >= '" + filtroDe.ValorAbatido.ToSqlString() + "'";
                }
                if (filtroDe.CodigoAutorizacao.ToHasValue())
                {
                    // Text bounds double any single quote so the literal stays closed, and they
                    // compare by the column's string ordering rather than by number.
                    w += " and [CodigoAutorizacao] >= '" + filtroDe.CodigoAutorizacao.Replace("'", "''") + "'";
                }
                if (filtroDe.CodigoTrancacao.ToHasValue())
                {
                    w += " and [CodigoTrancacao] >= '" + filtroDe.CodigoTrancacao.Replace("'", "''") + "'";
                }
            }

            // filtroAte mirrors filtroDe with inclusive upper bounds on the same fields.
            if (filtroAte != null)
            {
                if (filtroAte.Emissao.HasValue)
                {
                    w += " and [Emissao] <= '" + filtroAte.Emissao.ToSqlString() + "'";
                }
                if (filtroAte.NumeroParcelas.HasValue)
                {
                    w += $" and [NumeroParcelas] <= '{filtroAte.NumeroParcelas}'";
                }
                if (filtroAte.ValorOriginal.HasValue)
                {
                    w += " and [ValorOriginal] <= '" + filtroAte.ValorOriginal.ToSqlString() + "'";
                }
                if (filtroAte.ValorEmAberto.HasValue)
                {
                    w += " and [ValorEmAberto] <= '" + filtroAte.ValorEmAberto.ToSqlString() + "'";
                }
                if (filtroAte.ValorLiquidado.HasValue)
                {
                    w += " and [ValorLiquidado] <= '" + filtroAte.ValorLiquidado.ToSqlString() + "'";
                }
                if (filtroAte.ValorAbatido.HasValue)
                {
                    w += " and [ValorAbatido] <= '" + filtroAte.ValorAbatido.ToSqlString() + "'";
                }
                if (filtroAte.CodigoAutorizacao.ToHasValue())
                {
                    w += " and [CodigoAutorizacao] <= '" + filtroAte.CodigoAutorizacao.Replace("'", "''") + "'";
                }
                if (filtroAte.CodigoTrancacao.ToHasValue())
                {
                    w += " and [CodigoTrancacao] <= '" + filtroAte.CodigoTrancacao.Replace("'", "''") + "'";
                }
            }

            // The dotted aliases exist only in the inner select's output, so the base query
            // becomes the derived table sw and the bracketed names can be used in the WHERE.
            // Substring(5) removes the first leading " and ": " and Codigo like 'x'" becomes
            // "Codigo like 'x'".
            if (w.ToHasValue())
                query = "select * from (" + query + ") as sw where " + w.Substring(5);

            return query;
        }

        #region Virtual Query Methods
        /// <summary>
        /// These short overloads pass null range filters, so only chaves and filtro apply.
        /// </summary>
        public virtual List<entities.CartaoPagar> GetAll(string chaves, entities.CartaoPagar filtro)
        {
            return GetAll(chaves, filtro, null, null);
        }

        /// <summary>
        /// This is the paged form without range filters. sortExpression, skip and take are passed
        /// unchanged to the full overload.
        /// </summary>
        public virtual List<entities.CartaoPagar> GetAll(string chaves, entities.CartaoPagar filtro, string sortExpression, int skip, int take)
        {
            return GetAll(chaves, filtro, null, null, sortExpression, skip, take);
        }

        public virtual int Count(string chaves, entities.CartaoPagar filtro)
        {
            return Count(chaves, filtro, null, null);
        }

        /// <summary>
        /// The query text is built by QueryAll, and each returned row is mapped by ConvertData.
        /// </summary>
        public virtual List<entities.CartaoPagar> GetAll(string chaves, entities.CartaoPagar filtro, entities.CartaoPagar filtroDe, entities.CartaoPagar filtroAte)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte);
            var data = Command.ExecuteReader(query);
            var returnValue = ConvertData(data);
            return returnValue;
        }

        public virtual List<entities.CartaoPagar> GetAll(string chaves, entities.CartaoPagar filtro, entities.CartaoPagar filtroDe,
            entities.CartaoPagar filtroAte, string sortExpression, int skip, int take)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte);
            // Sorting and paging are handed to Command.ExecuteReader together with the unsorted
            // filtered query.
            var data = Command.ExecuteReader(query, sortExpression, skip, take);
            var returnValue = ConvertData(data);
            return returnValue;
        }

        public virtual int Count(string chaves, entities.CartaoPagar filtro, entities.CartaoPagar filtroDe, entities.CartaoPagar filtroAte)
        {
            // The filtered query becomes the derived table sc and its rows are counted. No sort or
            // paging is applied, so the count covers every matching row.
            var query = "select count(0) from (" + QueryAll(chaves, filtro, filtroDe, filtroAte) + ") sc";
            var returnValue = Command.ExecuteScalar(query).ToInt32();
            return returnValue;
        }

        #endregion

        #endregion

        #region Implementation of INonQueryBuilder

        /// <summary>
        /// The base version runs first, then a fragment for TableName under the current ChangeKind
        /// gets one column per mapped field. Entity names map to different column names, for
        /// example ValorOriginal to Amount and NumeroParcelas to Installment. The row is matched on
        /// ID.
        /// </summary>
        public override void BuildSaveCommand(entities.CartaoPagar entity)
        {
            base.BuildSaveCommand(entity);
            var commandEntity = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            commandEntity.DataQuery.AddColumnItem("ID", entity.ID, true);
            // The company's ID is tried first. When it gives null, the contact's ID fills
            // SupplierID, so a supplier with both keeps the company.
            commandEntity.DataQuery.AddColumnItem("SupplierID", entity.Fornecedor?.Empresa?.ID.ToNullIfEmpty() ?? entity.Fornecedor?.Contato?.ID.ToNullIfEmpty());
            // These three columns are added only when their nested object exists, so a null
            // Filial.Empresa, Origem or Bandeira leaves the column out of the fragment.
            // SupplierID, by contrast, is always added.
            if (entity.Filial?.Empresa != null) commandEntity.DataQuery.AddColumnItem("BusinessUnitID", entity.Filial.Empresa.ID.ToNullIfEmpty());
            if (entity.Origem != null) commandEntity.DataQuery.AddColumnItem("OriginID", entity.Origem.ID.ToNullIfEmpty());
            if (entity.Bandeira != null) commandEntity.DataQuery.AddColumnItem("CardBrandID", entity.Bandeira.ID.ToNullIfEmpty());
            commandEntity.DataQuery.AddColumnItem("DateOfIssue", entity.Emissao);
            commandEntity.DataQuery.AddColumnItem("Amount", entity.ValorOriginal);
            commandEntity.DataQuery.AddColumnItem("Outstanding", entity.ValorEmAberto);
            commandEntity.DataQuery.AddColumnItem("PaidAmount", entity.ValorLiquidado);
            commandEntity.DataQuery.AddColumnItem("RebateAmount", entity.ValorAbatido);
            commandEntity.DataQuery.AddColumnItem("Installment", entity.NumeroParcelas);
            commandEntity.DataQuery.AddColumnItem("PartialCardNumber", entity.NumeroCartaoParcial);
            commandEntity.DataQuery.AddColumnItem("AuthorizationCode", entity.CodigoAutorizacao);
            commandEntity.DataQuery.AddColumnItem("GatewayTransactionCode", entity.CodigoTrancacao);
            commandEntity.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }

        /// <summary>
        /// Delete adds nothing here, so the command is built entirely by the base implementation.
        /// </summary>
        public override void BuildDeleteCommand(entities.CartaoPagar entity)
        {
            base.BuildDeleteCommand(entity);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Both constructors assign this property, and it has a public setter.
        /// </summary>
        public ParcelaCartaoPagar ParcelaCartaoPagar { get; set; }

        #endregion
    }
}
