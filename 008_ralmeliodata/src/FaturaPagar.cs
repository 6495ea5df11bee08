/*
 * Reads, filters, counts and saves payable invoices (FaturaPagar) through the shared data layer.
 * Reads start from the base query, which QueryAll wraps in a filtered outer select; GetAll then
 * executes it and ConvertData maps each flat row, whose dotted column names such as
 * "Fornecedor.Empresa.ID" become nested entity objects. Saving goes through BuildSaveCommand,
 * which writes the invoice's own columns and then asks the two child data objects to add commands
 * for the invoice's origins and installment titles. Those child objects are created in the
 * constructors and share this instance's CommandBuilder and SyncTaskProvider, so their commands
 * land in the same builder as the parent's.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace ralmelio.data
{
    public class FaturaPagar: ralmelio.data.BaseObject<ralmelio.entities.FaturaPagar>
    {
        /// <summary>
        /// Creates the child data objects with the same command builder and sync provider passed to
        /// the base, so child save commands are collected alongside the invoice's.
        /// </summary>
        public FaturaPagar(ralmelio.data.SQLCommandBuilder commandBuilder, ralmelio.data.ISyncTaskProvider syncTaskProvider) : base(commandBuilder, syncTaskProvider, ralmelio.data.Classe.Default.FaturaPagar)
        {
            this.TituloPagar = new TituloPagar(this.CommandBuilder, this.SyncTaskProvider);
            this.OrigemFaturaPagar = new OrigemFaturaPagar(this.CommandBuilder, this.SyncTaskProvider);
        }

        /// <summary>
        /// Uses whatever CommandBuilder and SyncTaskProvider the base constructor leaves set for
        /// this class, and hands those same instances to the child data objects.
        /// </summary>
        public FaturaPagar() : base(ralmelio.data.Classe.Default.FaturaPagar)
        {
            this.TituloPagar = new TituloPagar(this.CommandBuilder, this.SyncTaskProvider);
            this.OrigemFaturaPagar = new OrigemFaturaPagar(this.CommandBuilder, this.SyncTaskProvider);
        }

        /// <summary>
        /// Selects every column of the invoice view, limited to the IDs returned by dbo.GetItem for
        /// the current Credentials. The nolock hint reads without taking shared locks, so
        /// uncommitted rows can appear in results.
        /// </summary>
        protected override string GetQuery()
        {
            return string.Format(@"
                select a.*
                    from [CFaturaPagar] a (nolock)
                        join dbo.GetItem('{0}') ai on a.ID = ai.ID
                    ", Credentials);
        }

        /// <summary>
        /// Builds one entity per row. Dotted keys fill nested objects, so "Filial.Empresa.CNPJ"
        /// becomes Filial.Empresa.CNPJ. Nested objects are always created, even when their columns
        /// are empty. Numeric fields pass 0 as the conversion fallback, and Codigo, Nome and
        /// Descricao use ?. so a null value stays null instead of calling ToString on it.
        /// </summary>
        protected override List<ralmelio.entities.FaturaPagar> ConvertData(List<Dictionary<string, object>> data)
        {
            var result = data.Select(item => new ralmelio.entities.FaturaPagar {
                ID = item.GetValue("ID").ToGuid(),
                Codigo = item.GetValue("Codigo")?.ToString(),
                Nome = item.GetValue("Nome")?.ToString(),
                Descricao = item.GetValue("Descricao")?.ToString(),
                Ativo = item.GetValue("Ativo").ToBoolean(),
                CriadoEm = item.GetValue("CriadoEm").ToDateTime(),
                CriadoPor = new ralmelio.entities.Usuario {
                    ID = item.GetValue("CriadoPor.ID").ToGuid(),
                },
                ModificadoEm = item.GetValue("ModificadoEm").ToDateTime(),
                ModificadoPor = new ralmelio.entities.Usuario {
                    ID = item.GetValue("ModificadoPor.ID").ToGuid(),
                },
                ChaveExterna = item.GetValue("ChaveExterna").ToString(),
                IndicaRestrito = item.GetValue("IndicaRestrito").ToBoolean(),
                Fornecedor = new ralmelio.entities.Fornecedor {
                    Empresa = new ralmelio.entities.Empresa {
                        ID = item.GetValue("Fornecedor.Empresa.ID").ToGuid(),
                        Codigo = item.GetValue("Fornecedor.Empresa.Codigo").ToString(),
                        Nome = item.GetValue("Fornecedor.Empresa.Nome").ToString(),
                        CNPJ = item.GetValue("Fornecedor.Empresa.CNPJ").ToString(),
                    },
                    Contato = new ralmelio.entities.Contato {
                        ID = item.GetValue("Fornecedor.Contato.ID").ToGuid(),
                        Codigo = item.GetValue("Fornecedor.Contato.Codigo").ToString(),
                        Nome = item.GetValue("Fornecedor.Contato.Nome").ToString(),
                        CPF = item.GetValue("Fornecedor.Contato.CPF").ToString(),
                    },
                },
                Filial = new ralmelio.entities.Filial {
                    CodigoLoja = item.GetValue("Filial.CodigoLoja").ToString(),
                    Empresa = new ralmelio.entities.Empresa {
                        ID = item.GetValue("Filial.Empresa.ID").ToGuid(),
                        Codigo = item.GetValue("Filial.Empresa.Codigo").ToString(),
                        Nome = item.GetValue("Filial.Empresa.Nome").ToString(),
                        CNPJ = item.GetValue("Filial.Empresa.CNPJ").ToString(),
                    },
                },
                Emissao = item.GetValue("Emissao").ToDateTime(),
                Indice = new ralmelio.entities.IndiceMonetario {
                    ID = item.GetValue("Indice.ID").ToGuid(),
                    Codigo = item.GetValue("Indice.Codigo").ToString(),
                    Nome = item.GetValue("Indice.Nome").ToString(),
                },
                JurosMoraDia = item.GetValue("JurosMoraDia").ToFloat(0),
                MultaPorAtraso = item.GetValue("MultaPorAtraso").ToFloat(0),
                NumeroParcelas = item.GetValue("NumeroParcelas").ToInt32(0),
                ValorOriginal = item.GetValue("ValorOriginal").ToDecimal(0),
                ValorEmAberto = item.GetValue("ValorEmAberto").ToDecimal(0),
                ValorLiquidado = item.GetValue("ValorLiquidado").ToDecimal(0),
                ValorAbatido = item.GetValue("ValorAbatido").ToDecimal(0),
            }).ToList();
            return result;
        }

        /// <summary>
        /// Returns SQL text without running it; GetAll and Count both build on it. Each condition
        /// is appended as " and ...", and at the end the base query is wrapped as a subselect named
        /// sw so the filters can refer to its column aliases. With no conditions the base query
        /// comes back unchanged.
        /// </summary>
        public string QueryAll(string chaves, ralmelio.entities.FaturaPagar filtro, ralmelio.entities.FaturaPagar filtroDe, ralmelio.entities.FaturaPagar filtroAte)
        {
            var query = Query;
            var where = string.Empty;

            // Free-text keys match either the invoice's Codigo + Nome + Descricao (a null
            // Descricao is treated as empty so the concatenation is not null) or any linked origin
            // row whose Origem.Codigo + Origem.Nome matches the same search key.
            if (!string.IsNullOrWhiteSpace(chaves))
            {
                var exitsOrigens = "exists(select null from [COrigemFaturaPagar] t0 where ID = t0.[Fatura.ID] and (t0.[Origem.Codigo] + t0.[Origem.Nome] like '" + chaves.ToSqlSearchKey() + "'))";
                where += " and ((Codigo + Nome + coalesce(Descricao, '') like '" + chaves.ToSqlSearchKey() + "') or (" + exitsOrigens + "))";
            }

            // Fields are filtered only when set. A Guid.Empty ID or a blank string adds no
            // condition.
            if (filtro != null)
            {
                where += BuildPartialWhereBase(filtro);
                // Codigo is compared with LIKE as given, while Nome gets a trailing % so it
                // matches as a prefix.
                if (filtro.Fornecedor?.Empresa != null)
                {
                    if (filtro.Fornecedor.Empresa.ID != Guid.Empty) where += $" and [Fornecedor.Empresa.ID] = '{filtro.Fornecedor.Empresa.ID}'";
                    if (!string.IsNullOrWhiteSpace(filtro.Fornecedor.Empresa.Codigo)) where += " and [Fornecedor.Empresa.Codigo] like '" + filtro.Fornecedor.Empresa.Codigo.ToSqlWildcard() + "'";
                    if (!string.IsNullOrWhiteSpace(filtro.Fornecedor.Empresa.Nome)) where += " and [Fornecedor.Empresa.Nome] like '" + filtro.Fornecedor.Empresa.Nome.ToSqlWildcard() + "%'";
                    if (!string.IsNullOrWhiteSpace(filtro.Fornecedor.Empresa.CNPJ))
                    {
                        // Normalizes the CNPJ to digits and reformats it, and it writes the result
                        // back into the caller's filter object. For example, "1234567000189"
                        // becomes 1234567000189, which formats as "01.234.567/0001-89". The IN
                        // list then accepts both that masked form and the 14-digit form
                        // "01234567000189". Input with no digits makes Convert.ToUInt64 throw
                        // FormatException.
                        filtro.Fornecedor.Empresa.CNPJ = Convert.ToUInt64(Regex.Replace(filtro.Fornecedor.Empresa.CNPJ, @"[^\d]", "")).ToString(@"00\.000\.000\/0000\-00");
                        where += " and [Fornecedor.Empresa.CNPJ] in ('" + filtro.Fornecedor.Empresa.CNPJ + "', '" + Regex.Replace(filtro.Fornecedor.Empresa.CNPJ, @"[^\d]", "") + "')";
                    }
                }
                // Same rules as the company supplier block, but for a person supplier.
                if (filtro.Fornecedor?.Contato != null)
                {
                    if (filtro.Fornecedor.Contato.ID != Guid.Empty) where += $" and [Fornecedor.Contato.ID] = '{filtro.Fornecedor.Contato.ID}'";
                    if (!string.IsNullOrWhiteSpace(filtro.Fornecedor.Contato.Codigo)) where += " and [Fornecedor.Contato.Codigo] like '" + filtro.Fornecedor.Contato.Codigo.ToSqlWildcard() + "'";
                    if (!string.IsNullOrWhiteSpace(filtro.Fornecedor.Contato.Nome)) where += " and [Fornecedor.Contato.Nome] like '" + filtro.Fornecedor.Contato.Nome.ToSqlWildcard() + "%'";
                    if (!string.IsNullOrWhiteSpace(filtro.Fornecedor.Contato.CPF))
                    {
                        // The CPF is padded to 11 digits and masked as 000.000.000-00. It is
                        // written back to the filter, and both the masked and the digits-only
                        // forms are accepted.
                        filtro.Fornecedor.Contato.CPF = Convert.ToUInt64(Regex.Replace(filtro.Fornecedor.Contato.CPF, @"[^\d]", "")).ToString(@"000\.000\.000\-00");
                        where += " and [Fornecedor.Contato.CPF] in ('" + filtro.Fornecedor.Contato.CPF + "', '" + Regex.Replace(filtro.Fornecedor.Contato.CPF, @"[^\d]", "") + "')";
                    }
                }
                // The whole branch, CodigoLoja included, runs only when Filial.Empresa is
                // non-null. A filter that sets only Filial.CodigoLoja adds no condition.
                if (filtro.Filial?.Empresa != null)
                {
                    if (!string.IsNullOrWhiteSpace(filtro.Filial.CodigoLoja)) where += " and [Filial.CodigoLoja] like '" + filtro.Filial.CodigoLoja.ToSqlWildcard() + "'";
                    if (filtro.Filial.Empresa.ID != Guid.Empty) where += $" and [Filial.Empresa.ID] = '{filtro.Filial.Empresa.ID}'";
                    if (!string.IsNullOrWhiteSpace(filtro.Filial.Empresa.Codigo)) where += " and [Filial.Empresa.Codigo] like '" + filtro.Filial.Empresa.Codigo.ToSqlWildcard() + "'";
                    if (!string.IsNullOrWhiteSpace(filtro.Filial.Empresa.Nome)) where += " and [Filial.Empresa.Nome] like '" + filtro.Filial.Empresa.Nome.ToSqlWildcard() + "%'";
                    if (!string.IsNullOrWhiteSpace(filtro.Filial.Empresa.CNPJ))
                    {
                        filtro.Filial.Empresa.CNPJ = Convert.ToUInt64(Regex.Replace(filtro.Filial.Empresa.CNPJ, @"[^\d]", "")).ToString(@"00\.000\.000\/0000\-00");
                        where += " and [Filial.Empresa.CNPJ] in ('" + filtro.Filial.Empresa.CNPJ + "', '" + Regex.Replace(filtro.Filial.Empresa.CNPJ, @"[^\d]", "") + "')";
                    }
                }
                if (filtro.Indice != null)
                {
                    if (filtro.Indice.ID != Guid.Empty) where += $" and [Indice.ID] = '{filtro.Indice.ID}'";
                    if (!string.IsNullOrWhiteSpace(filtro.Indice.Codigo)) where += " and [Indice.Codigo] like '" + filtro.Indice.Codigo.ToSqlWildcard() + "'";
                    if (!string.IsNullOrWhiteSpace(filtro.Indice.Nome)) where += " and [Indice.Nome] like '" + filtro.Indice.Nome.ToSqlWildcard() + "%'";
                }
            }

            // Lower bounds, inclusive. Only fields with a value add a condition.
            if (filtroDe != null)
            {
                // Emissao is used as a plain inclusive bound: with filtroDe.Emissao at the start
                // of a day and filtroAte.Emissao at the same day, only rows stamped exactly at
                // that time fall inside, depending on what ToSqlString emits.
                if (filtroDe.Emissao.HasValue) {where += " and [Emissao] >= '" + filtroDe.Emissao.ToSqlString() + "'";}
                if (filtroDe.NumeroParcelas.HasValue) {where += $" and [NumeroParcelas] >= '{filtroDe.NumeroParcelas}'";}
                if (filtroDe.JurosMoraDia.HasValue) {where += " and [JurosMoraDia] >= '" + filtroDe.JurosMoraDia.ToSqlString() + "'";}
                if (filtroDe.MultaPorAtraso.HasValue) {where += " and [MultaPorAtraso] >= '" + filtroDe.MultaPorAtraso.ToSqlString() + "'";}
                if (filtroDe.ValorOriginal.HasValue) {where += " and [ValorOriginal] >= '" + filtroDe.ValorOriginal.ToSqlString() + "'";}
                if (filtroDe.ValorEmAberto.HasValue) {where += " and [ValorEmAberto] >= '" + filtroDe.ValorEmAberto.ToSqlString() + "'";}
                if (filtroDe.ValorLiquidado.HasValue) {where += " and [ValorLiquidado] >= '" + filtroDe.ValorLiquidado.ToSqlString() + "'";}
            }

            // Upper bounds, inclusive, mirroring the filtroDe block field for field.
            if (filtroAte != null)
            {
                if (filtroAte.Emissao.HasValue) {where += " and [Emissao] <= '" + filtroAte.Emissao.ToSqlString() + "'";}
                if (filtroAte.NumeroParcelas.HasValue) {where += $" and [NumeroParcelas] <= '{filtroAte.NumeroParcelas}'";}
                if (filtroAte.JurosMoraDia.HasValue) {where += " and [JurosMoraDia] <= '" + filtroAte.JurosMoraDia.ToSqlString() + "'";}
                if (filtroAte.MultaPorAtraso.HasValue) {where += " and [MultaPorAtraso] <= '" + filtroAte.MultaPorAtraso.ToSqlString() + "'";}
                if (filtroAte.ValorOriginal.HasValue) {where += " and [ValorOriginal] <= '" + filtroAte.ValorOriginal.ToSqlString() + "'";}
                if (filtroAte.ValorEmAberto.HasValue) {where += " and [ValorEmAberto] <= '" + filtroAte.ValorEmAberto.ToSqlString() + "'";}
                if (filtroAte.ValorLiquidado.HasValue) {where += " and [ValorLiquidado] <= '" + filtroAte.ValorLiquidado.ToSqlString() + "'";}
            }

            // Substring(5) drops the leading " and " (five characters) of the first condition. It
            // relies on every fragment, including those from BuildPartialWhereBase, starting with
            // exactly that prefix. For example, " and [Indice.ID] = 'x'" becomes "[Indice.ID] =
            // 'x'".
            if (!string.IsNullOrWhiteSpace(where)) query = $"select * from ({query}) as sw where " + where.Substring(5);
            return query;
        }


        /// <summary>
        /// Convenience overload with no range filters.
        /// </summary>
        public virtual List<ralmelio.entities.FaturaPagar> GetAll(string chaves, ralmelio.entities.FaturaPagar filtro)
        {
            return this.GetAll(chaves, filtro, null, null);
        }

        /// <summary>
        /// Paged overload with no range filters.
        /// </summary>
        public virtual List<ralmelio.entities.FaturaPagar> GetAll(string chaves, ralmelio.entities.FaturaPagar filtro, string sortExpression, int skip, int take)
        {
            return this.GetAll(chaves, filtro, null, null, sortExpression, skip, take);
        }

        /// <summary>
        /// Count with no range filters, matching the two-argument GetAll.
        /// </summary>
        public virtual int Count(string chaves, ralmelio.entities.FaturaPagar filtro)
        {
            return this.Count(chaves, filtro, null, null);
        }

        /// <summary>
        /// Runs the full filtered query without paging or an explicit sort, then maps the rows.
        /// </summary>
        public virtual List<ralmelio.entities.FaturaPagar> GetAll(string chaves, ralmelio.entities.FaturaPagar filtro, ralmelio.entities.FaturaPagar filtroDe, ralmelio.entities.FaturaPagar filtroAte)
        {
            var query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);
            var data = this.Command.ExecuteReader(query);
            var result = this.ConvertData(data);
            return result;
        }

        /// <summary>
        /// Same query as the unpaged overload, but ExecuteReader receives a sort, skip and take. A
        /// missing sortExpression is replaced by "ModificadoEm desc" through ToDefault, so the
        /// newest changes come first.
        /// </summary>
        public virtual List<ralmelio.entities.FaturaPagar> GetAll(string chaves, ralmelio.entities.FaturaPagar filtro, ralmelio.entities.FaturaPagar filtroDe, ralmelio.entities.FaturaPagar filtroAte, string sortExpression, int skip, int take)
        {
            var query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);
            var data = this.Command.ExecuteReader(query, sortExpression.ToDefault("ModificadoEm desc"), skip, take);
            var result = this.ConvertData(data);
            return result;
        }

        /// <summary>
        /// Wraps the same filtered query in count(0), so the count matches what GetAll returns for
        /// the same filters before paging. A null scalar result converts to 0.
        /// </summary>
        public virtual int Count(string chaves, ralmelio.entities.FaturaPagar filtro, ralmelio.entities.FaturaPagar filtroDe, ralmelio.entities.FaturaPagar filtroAte)
        {
            var query = "select count(0) from (" + this.QueryAll(chaves, filtro, filtroDe, filtroAte) + ") sc";
            var result = this.Command.ExecuteScalar(query).ToInt32(0);
            return result;
        }

        /// <summary>
        /// Calls the base first, then adds this class's table fragment with the current ChangeKind,
        /// keyed and filtered by ID. Child origins and titles are built only after the parent
        /// fragment has been added.
        /// </summary>
        public override void BuildSaveCommand(ralmelio.entities.FaturaPagar entity)
        {
            base.BuildSaveCommand(entity);

            var table = this.CommandBuilder.AddTableFragment(this.TableName, this.ChangeKind);
            table.DataQuery.AddColumnItem("ID", entity.ID, isPrimaryKey: true);
            // ToNullIfEmpty turns Guid.Empty into null, so ?? falls through to the next source.
            // For example, a company ID of Guid.Empty with contact ID X stores X, and a non-empty
            // company ID wins over the contact. When neither is set, no SupplierID column is
            // written.
            var SupplierID = entity.Fornecedor?.Empresa?.ID.ToNullIfEmpty() ?? entity.Fornecedor?.Contato?.ID.ToNullIfEmpty();
            if (SupplierID != null) table.DataQuery.AddColumnItem("SupplierID", SupplierID.Value);
            // These columns are added only when the nested object exists. An empty ID inside it is
            // passed through ToNullIfEmpty instead of being skipped.
            if (entity.Filial?.Empresa != null) table.DataQuery.AddColumnItem("BusinessUnitID", entity.Filial.Empresa.ID.ToNullIfEmpty());
            if (entity.Indice != null) table.DataQuery.AddColumnItem("IndexID", entity.Indice.ID.ToNullIfEmpty());
            table.DataQuery.AddColumnItem("DateOfIssue", entity.Emissao);
            // Numeric fields fall back to 0 when unset, so a save always writes a number to these
            // columns.
            table.DataQuery.AddColumnItem("BillCount", entity.NumeroParcelas.GetValueOrDefault());
            table.DataQuery.AddColumnItem("Fine", entity.MultaPorAtraso.GetValueOrDefault());
            table.DataQuery.AddColumnItem("InterestOnArrears", entity.JurosMoraDia.GetValueOrDefault());
            table.DataQuery.AddColumnItem("Amount", entity.ValorOriginal.GetValueOrDefault());
            table.DataQuery.AddColumnItem("Outstanding", entity.ValorEmAberto.GetValueOrDefault());
            table.DataQuery.AddColumnItem("PaidAmount", entity.ValorLiquidado.GetValueOrDefault());
            table.DataQuery.AddColumnItem("RebateAmount", entity.ValorAbatido.GetValueOrDefault());

            // The write targets the row whose ID equals the entity's ID.
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

            // A null Origens or Titulos list is treated as empty, so no child commands are added.
            // Each child goes through its own data object's BuildSaveCommand.
            foreach (var child1 in entity.Origens ?? new List<ralmelio.entities.OrigemFaturaPagar>())
                this.OrigemFaturaPagar.BuildSaveCommand(child1);
            foreach (var child1 in entity.Titulos ?? new List<ralmelio.entities.TituloPagar>())
                this.TituloPagar.BuildSaveCommand(child1);
        }

        /// <summary>
        /// Delegates entirely to the base. No commands are added here for Origens or Titulos.
        /// </summary>
        public override void BuildDeleteCommand(ralmelio.entities.FaturaPagar entity)
        {
            base.BuildDeleteCommand(entity);
        }

        /// <summary>
        /// Child data objects created in the constructors and used by BuildSaveCommand. Replacing
        /// them through the setters changes which builder receives the child commands.
        /// </summary>
        public TituloPagar TituloPagar { get; set; }
        public OrigemFaturaPagar OrigemFaturaPagar { get; set; }
    }
}
