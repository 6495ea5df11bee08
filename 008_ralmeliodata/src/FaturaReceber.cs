/*
 * Reads, filters, counts and saves receivable invoices. Reading starts from a base query limited
 * to IDs returned for the current credentials. QueryAll then wraps that query in a WHERE clause
 * built from a keyword, an equality filter and lower and upper bound objects. ConvertData turns
 * the rows into nested entities. Saving adds a fragment for the invoice to the shared command
 * builder, then one for each of its origins and titles through the two child data objects, which
 * use that same builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ralmelio.entities;

namespace ralmelio.data
{
    public class FaturaReceber : BaseObject<entities.FaturaReceber>
    {
        /// <summary>
        /// Both child data objects get this instance's builder and sync provider, so their save
        /// fragments are collected in the same batch as the invoice's own.
        /// </summary>
        public FaturaReceber(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, Classe.Default.FaturaReceber)
        {

            TituloReceber = new TituloReceber(CommandBuilder, SyncTaskProvider);
            OrigemFaturaReceber = new OrigemFaturaReceber(CommandBuilder, SyncTaskProvider);
        }

        /// <summary>
        /// Same wiring as the other constructor, but the builder and provider are whatever the base
        /// constructor set up from the class descriptor alone.
        /// </summary>
        public FaturaReceber()
            : base(Classe.Default.FaturaReceber)
        {

            TituloReceber = new TituloReceber(CommandBuilder, SyncTaskProvider);
            OrigemFaturaReceber = new OrigemFaturaReceber(CommandBuilder, SyncTaskProvider);
        }

        /// <summary>
        /// The join to dbo.GetItem with the Credentials value keeps only the rows whose IDs that
        /// function returns. Every query in this class starts from this text through Query.
        /// </summary>
        protected override string GetQuery()
        {
            return string.Format(@"
                select a.*
                    from [CFaturaReceber] a (nolock)
                        join dbo.GetItem('{0}') ai on a.ID = ai.ID
                    ", Credentials);
        }

        /// <summary>
        /// Dotted column names such as "Cliente.Empresa.CNPJ" are rebuilt into nested objects.
        /// CriadoPor and ModificadoPor carry only their ID; no other user data is read.
        /// </summary>
        protected override List<entities.FaturaReceber> ConvertData(List<Dictionary<string, object>> data)
        {
            return data.Select(item => new entities.FaturaReceber
            {

                ID = item.GetValue("ID").ToGuid(),
                Codigo = item.GetValue("Codigo")?.ToString(),
                Nome = item.GetValue("Nome")?.ToString(),
                Descricao = item.GetValue("Descricao")?.ToString(),
                Ativo = item.GetValue("Ativo").ToBoolean(),
                CriadoEm = item.GetValue("CriadoEm").ToDateTime(),
                CriadoPor = new entities.Usuario(){ ID = item.GetValue("CriadoPor.ID").ToGuid()},
                ModificadoEm = item.GetValue("ModificadoEm").ToDateTime(),
                ModificadoPor = new entities.Usuario(){ ID = item.GetValue("ModificadoPor.ID").ToGuid()},
                ChaveExterna = item.GetValue("ChaveExterna").ToString(),
                IndicaRestrito = item.GetValue("IndicaRestrito").ToBoolean(),
                Cliente = new entities.Cliente()
                {
                    Empresa = new entities.Empresa()
                    {
                        ID = item.GetValue("Cliente.Empresa.ID").ToGuid(),
                        Codigo = item.GetValue("Cliente.Empresa.Codigo").ToString(),
                        Nome = item.GetValue("Cliente.Empresa.Nome").ToString(),
                        CNPJ = item.GetValue("Cliente.Empresa.CNPJ").ToString()
                    },
                    Contato = new entities.Contato()
                    {
                        ID = item.GetValue("Cliente.Contato.ID").ToGuid(),
                        Codigo = item.GetValue("Cliente.Contato.Codigo").ToString(),
                        Nome = item.GetValue("Cliente.Contato.Nome").ToString(),
                        CPF = item.GetValue("Cliente.Contato.CPF").ToString()
                    }
                },
                Filial = new entities.Filial()
                {
                    CodigoLoja = item.GetValue("Filial.CodigoLoja").ToString(),
                    Empresa = new entities.Empresa()
                    {
                        ID = item.GetValue("Filial.Empresa.ID").ToGuid(),
                        Codigo = item.GetValue("Filial.Empresa.Codigo").ToString(),
                        Nome = item.GetValue("Filial.Empresa.Nome").ToString(),
                        CNPJ = item.GetValue("Filial.Empresa.CNPJ").ToString()
                    }
                },
                Emissao = item.GetValue("Emissao").ToDateTime(),
                Indice = new entities.IndiceMonetario()
                {
                    ID = item.GetValue("Indice.ID").ToGuid(),
                    Codigo = item.GetValue("Indice.Codigo").ToString(),
                    Nome = item.GetValue("Indice.Nome").ToString()
                },
                JurosMoraDia = item.GetValue("JurosMoraDia").ToFloat(),
                MultaPorAtraso = item.GetValue("MultaPorAtraso").ToFloat(),
                NumeroParcelas = item.GetValue("NumeroParcelas").ToInt32(),
                ValorOriginal = item.GetValue("ValorOriginal").ToDecimal(),
                ValorEmAberto = item.GetValue("ValorEmAberto").ToDecimal(),
                ValorLiquidado = item.GetValue("ValorLiquidado").ToDecimal(),
                ValorAbatido = item.GetValue("ValorAbatido").ToDecimal()
            }).ToList();
        }

        /// <summary>
        /// Each active filter appends a clause starting with " and ", and all of them combine with
        /// AND. When nothing is appended, the bare base query is returned unchanged.
        /// </summary>
        public string QueryAll(string chaves, entities.FaturaReceber filtro, entities.FaturaReceber filtroDe, entities.FaturaReceber filtroAte)
        {
            string query = Query;
            string all = string.Empty;
            // A match on the invoice's own text or on any of its origins' code plus name is
            // enough.
            if (!string.IsNullOrWhiteSpace(chaves))
            {
                // The correlation sw.ID refers to the alias given to the wrapped query at the end
                // of this method, so this fragment only works inside that wrapper.
                string origensSubQuery = "exists(select null from [COrigemFaturaReceber] t0 where sw.ID = t0.[Fatura.ID] and (t0.[Origem.Codigo] + t0.[Origem.Nome] like '" +
                    chaves.ToSqlSearchKey() + "'))";
                // coalesce keeps a null Descricao from turning the whole concatenation null under
                // the default SQL null-concatenation rule, which would otherwise hide rows that
                // match on code or name.
                all += " and ((Codigo + Nome + coalesce(Descricao, '') like '" + chaves.ToSqlSearchKey() + "') or (" + origensSubQuery + "))";
            }
            if (filtro != null)
            {
                all += BuildPartialWhereBase(filtro);
                if (filtro.Cliente?.Empresa != null)
                {
                    // A non-empty company ID takes precedence: code, name and CNPJ are then
                    // ignored. The contact block below has no such precedence and combines every
                    // field that is set.
                    if (filtro.Cliente.Empresa.ID != Guid.Empty)
                        all += string.Format(@" and [Cliente.Empresa.ID] = '{0}'", filtro.Cliente.Empresa.ID);
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(filtro.Cliente.Empresa.Codigo))
                            all += " and [Cliente.Empresa.Codigo] like '" + filtro.Cliente.Empresa.Codigo.ToSqlString(true) + "'";
                        if (!string.IsNullOrWhiteSpace(filtro.Cliente.Empresa.Nome))
                            all += " and [Cliente.Empresa.Nome] like '" + filtro.Cliente.Empresa.Nome.ToSqlSearchKey() + "'";
                        if (!string.IsNullOrWhiteSpace(filtro.Cliente.Empresa.CNPJ))
                        {
                            // The CNPJ is reduced to digits and reformatted, and the caller's
                            // filter object is overwritten with the result. For example,
                            // "01.234.567/0001-89" becomes 1234567000189 and formats back to
                            // "01.234.567/0001-89" because the mask pads the leading zero. The row
                            // then matches either that form or "01234567000189". Input with no
                            // digits gives an empty string, and Convert.ToUInt64 throws
                            // FormatException.
                            filtro.Cliente.Empresa.CNPJ = Convert.ToUInt64(Regex.Replace(filtro.Cliente.Empresa.CNPJ, @"[^\d]", ""))
                                .ToString(@"00\.000\.000\/0000\-00");
                            all += " and [Cliente.Empresa.CNPJ] in ('" + filtro.Cliente.Empresa.CNPJ + "', '" +
                                   Regex.Replace(filtro.Cliente.Empresa.CNPJ, @"[^\d]", "") + "')";
                        }
                    }
                }

                if (filtro.Cliente?.Contato != null)
                {
                    if (filtro.Cliente.Contato.ID != Guid.Empty)
                        all += string.Format(@" and [Cliente.Contato.ID] = '{0}'", filtro.Cliente.Contato.ID);
                    if (!string.IsNullOrWhiteSpace(filtro.Cliente.Contato.Codigo))
                        all += " and [Cliente.Contato.Codigo] like '" + filtro.Cliente.Contato.Codigo.ToSqlString(true) + "'";
                    if (!string.IsNullOrWhiteSpace(filtro.Cliente.Contato.Nome))
                        all += " and [Cliente.Contato.Nome] like '" + filtro.Cliente.Contato.Nome.ToSqlSearchKey() + "%'";
                    if (!string.IsNullOrWhiteSpace(filtro.Cliente.Contato.CPF))
                    {
                        // Same normalisation as the CNPJ, with the 11-digit CPF mask. The
                        // formatted value is also written back into the caller's filter.
                        filtro.Cliente.Contato.CPF = Convert.ToUInt64(Regex.Replace(filtro.Cliente.Contato.CPF, @"[^\d]", ""))
                            .ToString(@"000\.000\.000\-00");
                        all += " and [Cliente.Contato.CPF] in ('" + filtro.Cliente.Contato.CPF + "', '" +
                               Regex.Replace(filtro.Cliente.Contato.CPF, @"[^\d]", "") + "')";

                    }
                }

                // This block is entered only when Filial.Empresa is set, so a store code given
                // without a company object is never applied.
                if (filtro.Filial?.Empresa != null)
                {
                    if (!string.IsNullOrWhiteSpace(filtro.Filial.CodigoLoja))
                        all += " and [Filial.CodigoLoja] like '" + filtro.Filial.CodigoLoja.ToSqlString(true) + "'";
                    if (filtro.Filial.Empresa.ID != Guid.Empty)
                        all += string.Format(@" and [Filial.Empresa.ID] = '{0}'", filtro.Filial.Empresa.ID);
                    if (!string.IsNullOrWhiteSpace(filtro.Filial.Empresa.Codigo))
                        all += " and [Filial.Empresa.Codigo] like '" + filtro.Filial.Empresa.Codigo.ToSqlString(true) + "'";
                    if (!string.IsNullOrWhiteSpace(filtro.Filial.Empresa.Nome))
                        all += " and [Filial.Empresa.Nome] like '" + filtro.Filial.Empresa.Nome.ToSqlSearchKey() + "'";
                    if (!string.IsNullOrWhiteSpace(filtro.Filial.Empresa.CNPJ))
                    {
                        filtro.Filial.Empresa.CNPJ = Convert.ToUInt64(Regex.Replace(filtro.Filial.Empresa.CNPJ, @"[^\d]", ""))
                            .ToString(@"00\.000\.000\/0000\-00");
                        all += " and [Filial.Empresa.CNPJ] in ('" + filtro.Filial.Empresa.CNPJ + "', '" +
                               Regex.Replace(filtro.Filial.Empresa.CNPJ, @"[^\d]", "") + "')";
                    }
                }

                if (filtro.Indice != null)
                {
                    if (filtro.Indice.ID != Guid.Empty)
                        all += string.Format(@" and [Indice.ID] = '{0}'", filtro.Indice.ID);
                    if (!string.IsNullOrWhiteSpace(filtro.Indice.Codigo))
                        all += " and [Indice.Codigo] like '" + filtro.Indice.Codigo.ToSqlWildcard() + "'";
                    // The index name is a prefix match because of the trailing '%'; the index code
                    // is not.
                    if (!string.IsNullOrWhiteSpace(filtro.Indice.Nome))
                        all += " and [Indice.Nome] like '" + filtro.Indice.Nome.ToSqlWildcard() + "%'";
                }
            }
            // filtroDe supplies inclusive lower bounds and filtroAte inclusive upper bounds.
            // Setting the same field in both gives a closed range, for example issue dates from
            // the first to the last day of a month.
            if (filtroDe != null)
            {

                if (filtroDe.Emissao.HasValue)
                {
                    all += " and [Emissao] >= '" + filtroDe.Emissao.ToSqlString() + "'";
                }
                if (filtroDe.NumeroParcelas.HasValue)
                {
                    all += string.Format(@" and [NumeroParcelas] >= '{0}'", filtroDe.NumeroParcelas);
                }
                if (filtroDe.JurosMoraDia.HasValue)
                {
                    all += " and [JurosMoraDia] >= '" + filtroDe.JurosMoraDia.ToSqlString() + "'";
                }
                if (filtroDe.MultaPorAtraso.HasValue)
                {
                    all += " and [MultaPorAtraso] >= '" + filtroDe.MultaPorAtraso.ToSqlString() + "'";
                }
                if (filtroDe.ValorOriginal.HasValue)
                {
                    all += " and [ValorOriginal] >= '" + filtroDe.ValorOriginal.ToSqlString() + "'";
                }
                if (filtroDe.ValorEmAberto.HasValue)
                {
                    all += " and [ValorEmAberto] >= '" + filtroDe.ValorEmAberto.ToSqlString() + "'";
                }
                if (filtroDe.ValorLiquidado.HasValue)
                {
                    all += " and [ValorLiquidado] >= '" + filtroDe.ValorLiquidado.ToSqlString() + "'";
                }
            }
            if (filtroAte != null)
            {

                if (filtroAte.Emissao.HasValue)
                {
                    all += " and [Emissao] <= '" + filtroAte.Emissao.ToSqlString() + "'";
                }
                if (filtroAte.NumeroParcelas.HasValue)
                {
                    all += string.Format(@" and [NumeroParcelas] <= '{0}'", filtroAte.NumeroParcelas);
                }
                if (filtroAte.JurosMoraDia.HasValue)
                {
                    all += " and [JurosMoraDia] <= '" + filtroAte.JurosMoraDia.ToSqlString() + "'";
                }
                if (filtroAte.MultaPorAtraso.HasValue)
                {
                    all += " and [MultaPorAtraso] <= '" + filtroAte.MultaPorAtraso.ToSqlString() + "'";
                }
                if (filtroAte.ValorOriginal.HasValue)
                {
                    all += " and [ValorOriginal] <= '" + filtroAte.ValorOriginal.ToSqlString() + "'";
                }
                if (filtroAte.ValorEmAberto.HasValue)
                {
                    all += " and [ValorEmAberto] <= '" + filtroAte.ValorEmAberto.ToSqlString() + "'";
                }
                if (filtroAte.ValorLiquidado.HasValue)
                {
                    all += " and [ValorLiquidado] <= '" + filtroAte.ValorLiquidado.ToSqlString() + "'";
                }
            }
            if (!string.IsNullOrWhiteSpace(all))
                query = @"select * from (" + query + @") as sw where " + all.Substring(5);
            return query;
        }

        /// <summary>
        /// Convenience overloads that pass null bounds, so only the keyword and equality filter
        /// apply.
        /// </summary>
        public virtual List<entities.FaturaReceber> GetAll(string chaves, entities.FaturaReceber filtro)
        {
            return GetAll(chaves, filtro, null, null);
        }
        public virtual List<entities.FaturaReceber> GetAll(string chaves, entities.FaturaReceber filtro, string sortExpression, int skip, int take)
        {
            return GetAll(chaves, filtro, null, null, sortExpression, skip, take);
        }
        public virtual int Count(string chaves, entities.FaturaReceber filtro)
        {
            return Count(chaves, filtro, null, null);
        }

        public virtual List<entities.FaturaReceber> GetAll(string chaves, entities.FaturaReceber filtro, entities.FaturaReceber filtroDe, entities.FaturaReceber filtroAte)
        {
            // The full filtered query is read with no paging or ordering.
            string query = QueryAll(chaves, filtro, filtroDe, filtroAte);
            var data = Command.ExecuteReader(query);
            var result = ConvertData(data);
            return result;
        }

        public virtual List<entities.FaturaReceber> GetAll(string chaves, entities.FaturaReceber filtro, entities.FaturaReceber filtroDe,
            entities.FaturaReceber filtroAte, string sortExpression, int skip, int take)
        {
            string query = QueryAll(chaves, filtro, filtroDe, filtroAte);
            // When no sort expression is given, rows come most recently modified first. Paging is
            // delegated to the command together with the sort.
            var data = Command.ExecuteReader(query, sortExpression.ToDefault("ModificadoEm desc"), skip, take);
            var result = ConvertData(data);
            return result;
        }

        public virtual int Count(string chaves, entities.FaturaReceber filtro, entities.FaturaReceber filtroDe, entities.FaturaReceber filtroAte)
        {
            // The filtered query is wrapped in count(0), so the total matches exactly the rows
            // that GetAll with the same filters would return before paging.
            string query = @"select count(0) from (" + QueryAll(chaves, filtro, filtroDe, filtroAte) + @") sc";
            var data = Command.ExecuteScalar(query).ToInt32();
            return data;
        }


        /// <summary>
        /// The base fragment is built first, and then this type's table fragment, keyed by ID, with
        /// the change kind the base has set. Column names here are the table's own, not the dotted
        /// names used when reading.
        /// </summary>
        public override void BuildSaveCommand(entities.FaturaReceber entity)
        {
            base.BuildSaveCommand(entity);
            TableCommandFragmentGenerator cmd = CommandBuilder.AddTableFragment(TableName, ChangeKind);

            cmd.DataQuery.AddColumnItem("ID", entity.ID, isPrimaryKey: true);

            // The customer is the company's ID when that yields a value, otherwise the contact's
            // ID. If neither does, the CustomerID column is left out of the command entirely.
            var empresaId = entity.Cliente?.Empresa?.ID.ToNullIfEmpty() ?? entity.Cliente?.Contato?.ID.ToNullIfEmpty();

            if (empresaId.HasValue)
                cmd.DataQuery.AddColumnItem("CustomerID", empresaId.Value);
            // When Filial.Empresa or Indice is absent, the column is omitted rather than written
            // as null.
            if (entity.Filial?.Empresa != null)
                cmd.DataQuery.AddColumnItem("BusinessUnitID", entity.Filial.Empresa.ID.ToNullIfEmpty());
            if (entity.Indice != null)
                cmd.DataQuery.AddColumnItem("IndexID",entity.Indice.ID.ToNullIfEmpty());

            cmd.DataQuery.AddColumnItem("DateOfIssue", entity.Emissao);
            // Missing numeric values are stored as zero. Emissao is passed as-is and may be null.
            cmd.DataQuery.AddColumnItem("BillCount", entity.NumeroParcelas.GetValueOrDefault());
            cmd.DataQuery.AddColumnItem("Fine", entity.MultaPorAtraso.GetValueOrDefault());
            cmd.DataQuery.AddColumnItem("InterestOnArrears", entity.JurosMoraDia.GetValueOrDefault());
            cmd.DataQuery.AddColumnItem("Amount", entity.ValorOriginal.GetValueOrDefault());
            cmd.DataQuery.AddColumnItem("Outstanding", entity.ValorEmAberto.GetValueOrDefault());
            cmd.DataQuery.AddColumnItem("PaidAmount", entity.ValorLiquidado.GetValueOrDefault());
            cmd.DataQuery.AddColumnItem("RebateAmount", entity.ValorAbatido.GetValueOrDefault());

            // The WHERE on ID targets the row being saved when the change kind is an update.
            cmd.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

            // Children are added after the invoice's fragment, so they follow it in the builder. A
            // null collection saves no children instead of throwing.
            foreach (var item in entity.Origens ?? new List<entities.OrigemFaturaReceber>())
                OrigemFaturaReceber.BuildSaveCommand(item);

            foreach (var item in entity.Titulos ?? new List<entities.TituloReceber>())
                TituloReceber.BuildSaveCommand(item);
        }

        /// <summary>
        /// Deletion adds nothing beyond the base. Unlike saving, it does not visit origins or
        /// titles.
        /// </summary>
        public override void BuildDeleteCommand(entities.FaturaReceber entity)
        {
            base.BuildDeleteCommand(entity);
        }

        /// <summary>
        /// Child data object used by BuildSaveCommand for each title. It shares this instance's
        /// command builder.
        /// </summary>
        public TituloReceber TituloReceber { get; set; }

        /// <summary>
        /// Child data object used by BuildSaveCommand for each origin. Its table is also the one
        /// the keyword search's subquery reads.
        /// </summary>
        public OrigemFaturaReceber OrigemFaturaReceber { get; set; }
    }
}
