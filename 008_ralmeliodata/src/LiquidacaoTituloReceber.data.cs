/*
 * Maps payment records of receivable titles between the database and the entity model. Reads start
 * from [CLiquidacaoTituloReceber]. QueryAll wraps that select in an outer select whose WHERE
 * clause comes from three example entities: one for equality and pattern filters, one for lower
 * bounds and one for upper bounds. GetAll and Count run that SQL through Command, and ConvertData
 * turns each row dictionary into a nested entity graph. BuildSaveCommand adds one table fragment
 * to the shared CommandBuilder with the entity's columns and audit columns, keyed by ID. Building
 * a query can rewrite CNPJ and CPF values inside the filter entity passed in.
 */
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using ralmelio.entities;

namespace ralmelio.data
{
    /// <summary>
    /// Reads use the dotted column names of [CLiquidacaoTituloReceber], such as "Titulo.Fatura.ID",
    /// while saves write columns such as ARBillID, PaidDue and Amount, so each mapping has to be
    /// kept in step separately.
    /// </summary>
    public class LiquidacaoTituloReceber : Base<ralmelio.entities.LiquidacaoTituloReceber>
    {
        /// <summary>
        /// Gives the base the "ARBillPayment" name along with the command builder used by
        /// BuildSaveCommand and a sync task provider.
        /// </summary>
        public LiquidacaoTituloReceber(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("ARBillPayment", commandBuilder, syncTaskProvider) { }
        
        public LiquidacaoTituloReceber() : base("ARBillPayment") { }

        /// <summary>
        /// (nolock) is the SQL Server hint for reading without shared locks, so rows from
        /// uncommitted transactions can be returned; the text must stay a complete select because
        /// QueryAll nests it in parentheses.
        /// </summary>
        protected override string GetQuery()
        {        
            return
@"
                select * 
                    from [CLiquidacaoTituloReceber] a (nolock)
                    ";
        }

        protected override List<ralmelio.entities.LiquidacaoTituloReceber> ConvertData(List<Dictionary<string, object>> data)
        {
            // Yields one entity per row, in row order, and an empty list for no rows. Every nested
            // object (Titulo, Competencia, Categoria, Subcategoria, Fatura, Cliente, Filial,
            // ContaLiquidacao, MovimentacaoConta) is always created, even when its columns are
            // empty, so callers get no null references at these levels.
            var result = data.Select
            (
                (item) => new ralmelio.entities.LiquidacaoTituloReceber()
                {
                    ID = item.GetValue("ID").ToGuid(),
                    Titulo = new ralmelio.entities.TituloReceber()
                    {
                        ID = item.GetValue("Titulo.ID").ToGuid(),
                        Codigo = item.GetValue("Titulo.Codigo").ToString(),
                        Nome = item.GetValue("Titulo.Nome").ToString(),
                        Vencimento = item.GetValue("Titulo.Vencimento").ToDateTime(),
                        VencimentoOriginal = item.GetValue("Titulo.VencimentoOriginal").ToDateTime(),
                        Competencia = new ralmelio.entities.Competencia()
                        {
                            ID = item.GetValue("Titulo.Competencia.ID").ToGuid(),
                            Codigo = item.GetValue("Titulo.Competencia.Codigo").ToString(),
                            Nome = item.GetValue("Titulo.Competencia.Nome").ToString(),
                            Inicio = item.GetValue("Titulo.Competencia.Inicio").ToDateTime(),
                            Termino = item.GetValue("Titulo.Competencia.Termino").ToDateTime()
                        },
                        Categoria = new ralmelio.entities.CategoriaFinanceira()
                        {
                            ID = item.GetValue("Titulo.Categoria.ID").ToGuid(),
                            Codigo = item.GetValue("Titulo.Categoria.Codigo").ToString(),
                            Nome = item.GetValue("Titulo.Categoria.Nome").ToString()
                        },
                        Subcategoria = new ralmelio.entities.CategoriaFinanceira()
                        {
                            ID = item.GetValue("Titulo.Subcategoria.ID").ToGuid(),
                            Codigo = item.GetValue("Titulo.Subcategoria.Codigo").ToString(),
                            Nome = item.GetValue("Titulo.Subcategoria.Nome").ToString(),
                            IndicadorDRE = item.GetValue("Titulo.Subcategoria.IndicadorDRE").ToEnumNullable<IndicadorDRE>()
                        },
                        Fatura = new ralmelio.entities.FaturaReceber()
                        {
                            ID = item.GetValue("Titulo.Fatura.ID").ToGuid(),
                            Emissao = item.GetValue("Titulo.Fatura.Emissao").ToDateTime(),
                            JurosMoraDia = item.GetValue("Titulo.Fatura.JurosMoraDia").ToFloat(0),
                            MultaPorAtraso = item.GetValue("Titulo.Fatura.MultaPorAtraso").ToFloat(0),
                            Cliente = new ralmelio.entities.Cliente()
                            {
                                Empresa = new ralmelio.entities.Empresa()
                                {
                                    ID = item.GetValue("Titulo.Fatura.Cliente.Empresa.ID").ToGuid(),
                                    Codigo = item.GetValue("Titulo.Fatura.Cliente.Empresa.Codigo").ToString(),
                                    Nome = item.GetValue("Titulo.Fatura.Cliente.Empresa.Nome").ToString(),
                                    CNPJ = item.GetValue("Titulo.Fatura.Cliente.Empresa.CNPJ").ToString()
                                },
                                Contato = new ralmelio.entities.Contato()
                                {
                                    ID = item.GetValue("Titulo.Fatura.Cliente.Contato.ID").ToGuid(),
                                    Codigo = item.GetValue("Titulo.Fatura.Cliente.Contato.Codigo").ToString(),
                                    Nome = item.GetValue("Titulo.Fatura.Cliente.Contato.Nome").ToString(),
                                    CPF = item.GetValue("Titulo.Fatura.Cliente.Contato.CPF").ToString()
                                }
                            },
                            Filial = new ralmelio.entities.Filial()
                            {
                                CodigoLoja = item.GetValue("Titulo.Fatura.Filial.CodigoLoja").ToString(),
                                Empresa = new ralmelio.entities.Empresa()
                                {
                                    ID = item.GetValue("Titulo.Fatura.Filial.Empresa.ID").ToGuid(),
                                    Codigo = item.GetValue("Titulo.Fatura.Filial.Empresa.Codigo").ToString(),
                                    Nome = item.GetValue("Titulo.Fatura.Filial.Empresa.Nome").ToString(),
                                    CNPJ = item.GetValue("Titulo.Fatura.Filial.Empresa.CNPJ").ToString()
                                }
                            }
                        }
                    },
                    Data = item.GetValue("Data").ToDateTime(),
                    Tipo = item.GetValue("Tipo").ToEnum(default(LiquidacaoTituloTipo)),
                    Valor = item.GetValue("Valor").ToDecimal(0),
                    ContaLiquidacao = new ralmelio.entities.ContaContabil()
                    {
                        ID = item.GetValue("ContaLiquidacao.ID").ToGuid(),
                        Codigo = item.GetValue("ContaLiquidacao.Codigo").ToString(),
                        Nome = item.GetValue("ContaLiquidacao.Nome").ToString()
                    },
                    MovimentacaoConta = new ralmelio.entities.MovimentacaoConta()
                    {
                        ID = item.GetValue("MovimentacaoConta.ID").ToGuid(),
                        Codigo = item.GetValue("MovimentacaoConta.Codigo").ToString(),
                        Data = item.GetValue("MovimentacaoConta.Data").ToDateTime(),
                        IndicaConciliado = item.GetValue("MovimentacaoConta.IndicaConciliado").ToBoolean()
                    },
                    IndicaAbatimento = item.GetValue("IndicaAbatimento").ToBoolean(),
                    Lote = item.GetValue("Lote").ToInt32(0),
                    Observacoes = item.GetValue("Observacoes").ToString()
                }
            ).ToList();

            return result;
        }

        /// <summary>
        /// Values go into the SQL text as quoted literals, not as parameters. Any of the three
        /// filter objects may be null and is then ignored, and all conditions are joined with AND.
        /// </summary>
        public string QueryAll(ralmelio.entities.LiquidacaoTituloReceber filtro, ralmelio.entities.LiquidacaoTituloReceber filtroDe, ralmelio.entities.LiquidacaoTituloReceber filtroAte)
        {
            var query = Query;

            // Every condition starts with " and ", and the first one has this prefix stripped by
            // the Substring(5) step at the end.
            var where = string.Empty;
            if (filtro != null)
            {                
                // Guid.Empty means "no filter", so an empty ID can never be searched for; the same
                // convention holds for every ID check below.
                if (filtro.ID != Guid.Empty) where += string.Format(" and ID = '{0}'", filtro.ID);
                   
                // Tipo is nullable; the filter compares the enum's integer value, written as a
                // quoted literal.
                if (filtro.Tipo != null) where += string.Format(" and Tipo = '{0}'", (int)filtro.Tipo);
                   
                if (filtro.Lote != null) where += string.Format(" and Lote = '{0}'", filtro.Lote);
                   
                if (filtro.IndicaAbatimento != null) where += string.Format(" and IndicaAbatimento = '{0}'", filtro.IndicaAbatimento);
                   
                // Observacoes is a contains match, because the ToSqlWildcard result is wrapped in
                // % on both sides.
                if (!string.IsNullOrWhiteSpace(filtro.Observacoes)) where += " and Observacoes like '%" + filtro.Observacoes.ToSqlWildcard() + "%'";
                   
                if (filtro.Titulo != null)
                {
                    if (filtro.Titulo.ID != Guid.Empty) where += string.Format(" and [Titulo.ID] = '{0}'", filtro.Titulo.ID);
                       
                    // Codigo and Titulo.Nome get no added %, so they match the whole value unless
                    // the pattern itself contains wildcards.
                    if (!string.IsNullOrWhiteSpace(filtro.Titulo.Codigo)) where += " and [Titulo.Codigo] like '" + filtro.Titulo.Codigo.ToSqlWildcard() + "'";
                       
                    if (!string.IsNullOrWhiteSpace(filtro.Titulo.Nome)) where += " and [Titulo.Nome] like '" + filtro.Titulo.Nome.ToSqlWildcard() + "'";
                       
                    if (filtro.Titulo.Fatura != null)
                    {
                        // The ?. lets a Fatura without a Cliente skip the client filters instead
                        // of throwing.
                        if (filtro.Titulo.Fatura.Cliente?.Empresa != null)
                        {
                            if (filtro.Titulo.Fatura.Cliente.Empresa.ID != Guid.Empty) where += string.Format(" and [Fatura.Cliente.Empresa.ID] = '{0}'", filtro.Titulo.Fatura.Cliente.Empresa.ID);
                               
                            if (!string.IsNullOrWhiteSpace(filtro.Titulo.Fatura.Cliente.Empresa.Codigo)) where += " and [Fatura.Cliente.Empresa.Codigo] like '" + filtro.Titulo.Fatura.Cliente.Empresa.Codigo.ToSqlWildcard() + "'";
                               
                            // Nome filters on Empresa, Contato and ContaLiquidacao add only a
                            // trailing %, which makes them prefix matches.
                            if (!string.IsNullOrWhiteSpace(filtro.Titulo.Fatura.Cliente.Empresa.Nome)) where += " and [Fatura.Cliente.Empresa.Nome] like '" + filtro.Titulo.Fatura.Cliente.Empresa.Nome.ToSqlWildcard() + "%'";
                               
                            if (!string.IsNullOrWhiteSpace(filtro.Titulo.Fatura.Cliente.Empresa.CNPJ))
                            {
                                // Strips non-digits, parses the result as UInt64 and reprints it
                                // with the 14-digit mask, so "12345678000190" becomes
                                // "12.345.678/0001-90". A leading zero lost in the parse comes
                                // back through the mask's zero padding. The masked value is
                                // written back into the filter, and the IN list then accepts both
                                // the masked and the digits-only form. If no digits remain,
                                // Convert.ToUInt64 throws FormatException.
                                filtro.Titulo.Fatura.Cliente.Empresa.CNPJ = Convert.ToUInt64(Regex.Replace(filtro.Titulo.Fatura.Cliente.Empresa.CNPJ, @"[^\d]", "")).ToString(@"00\.000\.000\/0000\-00");

                                where += " and [Fatura.Cliente.Empresa.CNPJ] in ('" + filtro.Titulo.Fatura.Cliente.Empresa.CNPJ + "', '" + Regex.Replace(filtro.Titulo.Fatura.Cliente.Empresa.CNPJ, @"[^\d]", "") + "')";
                            }
                        }

                        if (filtro.Titulo.Fatura.Cliente?.Contato != null)
                        {
                            if (filtro.Titulo.Fatura.Cliente.Contato.ID != Guid.Empty) where += string.Format(" and [Fatura.Cliente.Contato.ID] = '{0}'", filtro.Titulo.Fatura.Cliente.Contato.ID);
                               
                            if (!string.IsNullOrWhiteSpace(filtro.Titulo.Fatura.Cliente.Contato.Codigo)) where += " and [Fatura.Cliente.Contato.Codigo] like '" + filtro.Titulo.Fatura.Cliente.Contato.Codigo.ToSqlWildcard() + "'";
                               
                            if (!string.IsNullOrWhiteSpace(filtro.Titulo.Fatura.Cliente.Contato.Nome)) where += " and [Fatura.Cliente.Contato.Nome] like '" + filtro.Titulo.Fatura.Cliente.Contato.Nome.ToSqlWildcard() + "%'";
                               
                            if (!string.IsNullOrWhiteSpace(filtro.Titulo.Fatura.Cliente.Contato.CPF))
                            {
                                // Same normalisation with the 11-digit CPF mask: "12345678909"
                                // becomes "123.456.789-09", and the IN list matches either stored
                                // form.
                                filtro.Titulo.Fatura.Cliente.Contato.CPF = Convert.ToUInt64(Regex.Replace(filtro.Titulo.Fatura.Cliente.Contato.CPF, @"[^\d]", "")).ToString(@"000\.000\.000\-00");

                                where += " and [Fatura.Cliente.Contato.CPF] in ('" + filtro.Titulo.Fatura.Cliente.Contato.CPF + "', '" + Regex.Replace(filtro.Titulo.Fatura.Cliente.Contato.CPF, @"[^\d]", "") + "')";
                            }
                        }

                        // All branch conditions, CodigoLoja included, apply only when
                        // Filial.Empresa is set; a filter holding just CodigoLoja has no effect.
                        if (filtro.Titulo.Fatura.Filial?.Empresa != null)
                        {
                            if (!string.IsNullOrWhiteSpace(filtro.Titulo.Fatura.Filial.CodigoLoja)) where += " and [Fatura.Filial.CodigoLoja] like '" + filtro.Titulo.Fatura.Filial.CodigoLoja.ToSqlWildcard() + "'";

                            if (filtro.Titulo.Fatura.Filial.Empresa.ID != Guid.Empty) where += string.Format(" and [Fatura.Filial.Empresa.ID] = '{0}'", filtro.Titulo.Fatura.Filial.Empresa.ID);

                            if (!string.IsNullOrWhiteSpace(filtro.Titulo.Fatura.Filial.Empresa.Codigo)) where += " and [Fatura.Filial.Empresa.Codigo] like '" + filtro.Titulo.Fatura.Filial.Empresa.Codigo.ToSqlWildcard() + "'";

                            if (!string.IsNullOrWhiteSpace(filtro.Titulo.Fatura.Filial.Empresa.Nome)) where += " and [Fatura.Filial.Empresa.Nome] like '" + filtro.Titulo.Fatura.Filial.Empresa.Nome.ToSqlWildcard() + "%'";

                            if (!string.IsNullOrWhiteSpace(filtro.Titulo.Fatura.Filial.Empresa.CNPJ))
                            {
                                // Same CNPJ normalisation as for the client company, applied here
                                // to the branch company and written back into the filter.
                                filtro.Titulo.Fatura.Filial.Empresa.CNPJ = Convert.ToUInt64(Regex.Replace(filtro.Titulo.Fatura.Filial.Empresa.CNPJ, @"[^\d]", "")).ToString(@"00\.000\.000\/0000\-00");

                                where += " and [Filial.Empresa.CNPJ] in ('" + filtro.Titulo.Fatura.Filial.Empresa.CNPJ + "', '" + Regex.Replace(filtro.Titulo.Fatura.Filial.Empresa.CNPJ, @"[^\d]", "") + "')";
                            }
                        }

                        if (filtro.Titulo.Fatura.ID != Guid.Empty) where += string.Format(" and [Titulo.Fatura.ID] = '{0}'", filtro.Titulo.Fatura.ID);
                           
                        if (!string.IsNullOrWhiteSpace(filtro.Titulo.Fatura.Codigo)) where += " and [Titulo.Fatura.Codigo] like '" + filtro.Titulo.Fatura.Codigo.ToSqlWildcard() + "'";
                           
                        if (!string.IsNullOrWhiteSpace(filtro.Titulo.Fatura.Nome)) where += " and [Titulo.Fatura.Nome] like '" + filtro.Titulo.Fatura.Nome.ToSqlWildcard() + "'";
                    }
                }
                   
                if (filtro.ContaLiquidacao != null)
                {
                    if (filtro.ContaLiquidacao.ID != Guid.Empty) where += string.Format(" and [ContaLiquidacao.ID] = '{0}'", filtro.ContaLiquidacao.ID);

                    if (!string.IsNullOrWhiteSpace(filtro.ContaLiquidacao.Codigo)) where += " and [ContaLiquidacao.Codigo] like '" + filtro.ContaLiquidacao.Codigo.ToSqlWildcard() + "'";

                    if (!string.IsNullOrWhiteSpace(filtro.ContaLiquidacao.Nome)) where += " and [ContaLiquidacao.Nome] like '" + filtro.ContaLiquidacao.Nome.ToSqlWildcard() + "%'";
                }
            }
                   
            // Lower bounds are inclusive (>=). Through the ?. chains, a missing Titulo or Fatura
            // skips just that bound.
            if (filtroDe != null){
                   
                if (filtroDe.Titulo?.Fatura?.Emissao != null) where += " and [Titulo.Fatura.Emissao] >= '" + filtroDe.Titulo?.Fatura?.Emissao.ToSqlString() + "'";
                   
                if (filtroDe.Titulo?.Vencimento != null) where += " and [Titulo.Vencimento] >= '" + filtroDe.Titulo?.Vencimento.ToSqlString() + "'";
                   
                if (filtroDe.Titulo?.VencimentoOriginal != null) where += " and [Titulo.VencimentoOriginal] >= '" + filtroDe.Titulo?.VencimentoOriginal.ToSqlString() + "'";
                   
                if (filtroDe.Data != null) where += " and [Data] >= '" + filtroDe.Data.ToSqlString() + "'";
                   
                if (filtroDe.Valor != null) where += " and [Valor] >= '" + filtroDe.Valor.ToSqlString() + "'";
                   
                if (filtroDe.Lote != null) where += " and [Lote] >= '" + filtroDe.Lote.ToSqlString() + "'";
        
            }
                
            // Upper bounds are inclusive (<=). For example, filtroDe.Valor = 100 with
            // filtroAte.Valor = 500 keeps rows with Valor from 100 to 500, both ends included.
            if (filtroAte != null){
                   
                if (filtroAte.Titulo?.Fatura?.Emissao != null) where += " and [Titulo.Fatura.Emissao] <= '" + filtroAte.Titulo?.Fatura?.Emissao.ToSqlString() + "'";
                   
                if (filtroAte.Titulo?.Vencimento != null) where += " and [Titulo.Vencimento] <= '" + filtroAte.Titulo?.Vencimento.ToSqlString() + "'";

                if (filtroAte.Titulo?.VencimentoOriginal != null) where += " and [Titulo.VencimentoOriginal] <= '" + filtroAte.Titulo?.VencimentoOriginal.ToSqlString() + "'";

                if (filtroAte.Data != null) where += " and [Data] <= '" + filtroAte.Data.ToSqlString() + "'";

                if (filtroAte.Valor != null) where += " and [Valor] <= '" + filtroAte.Valor.ToSqlString() + "'";

                if (filtroAte.Lote != null) where += " and [Lote] <= '" + filtroAte.Lote.ToSqlString() + "'";
            }

            // Substring(5) drops the first " and ": " and ID = 'x' and Lote = '3'" becomes "ID =
            // 'x' and Lote = '3'". With no conditions the base query is returned as is, without
            // the outer select.
            if (!string.IsNullOrWhiteSpace(where)) query = "select * from (" + query + ") sw where " + where.Substring(5);
            
            return query;
        }

        /// <summary>
        /// Applies only the equality and pattern filter; both range filters are passed as null.
        /// </summary>
        public virtual List<ralmelio.entities.LiquidacaoTituloReceber> GetAll(ralmelio.entities.LiquidacaoTituloReceber filtro)
        {
            return GetAll(filtro, null, null);
        }

        /// <summary>
        /// Paged form without range filters; sorting, skip and take are left to
        /// Command.ExecuteReader.
        /// </summary>
        public virtual List<ralmelio.entities.LiquidacaoTituloReceber> GetAll(ralmelio.entities.LiquidacaoTituloReceber filtro, string sortExpression, int skip, int take)
        {
            return GetAll(filtro, null, null, sortExpression, skip, take);
        }

        /// <summary>
        /// Counts with only the equality and pattern filter, using the same conditions as the
        /// one-filter GetAll.
        /// </summary>
        public virtual int Count(ralmelio.entities.LiquidacaoTituloReceber filtro)
        {
            return Count(filtro, null, null);
        }

        public virtual List<ralmelio.entities.LiquidacaoTituloReceber> GetAll(ralmelio.entities.LiquidacaoTituloReceber filtro, ralmelio.entities.LiquidacaoTituloReceber filtroDe, ralmelio.entities.LiquidacaoTituloReceber filtroAte)
        {
            // Builds the full filtered SQL first, so every GetAll and Count overload shares one
            // set of conditions.
            var query = QueryAll(filtro, filtroDe, filtroAte);

            // Reads all matching rows at once, with no paging.
            var dataResult = Command.ExecuteReader(query);

            var result = ConvertData(dataResult);

            return result;
        }

        public virtual List<ralmelio.entities.LiquidacaoTituloReceber> GetAll(ralmelio.entities.LiquidacaoTituloReceber filtro, ralmelio.entities.LiquidacaoTituloReceber filtroDe, ralmelio.entities.LiquidacaoTituloReceber filtroAte, string sortExpression, int skip, int take)
        {
            var query = QueryAll(filtro, filtroDe, filtroAte);

            // Ordering and paging are passed to ExecuteReader, not into QueryAll, so the filter
            // SQL itself carries no ORDER BY.
            var dataResult = Command.ExecuteReader(query, sortExpression, skip, take);

            var result = ConvertData(dataResult);

            return result;
        }

        public virtual int Count(ralmelio.entities.LiquidacaoTituloReceber filtro, ralmelio.entities.LiquidacaoTituloReceber filtroDe, ralmelio.entities.LiquidacaoTituloReceber filtroAte)
        {
            // Wraps the filtered query as derived table sc, so the count covers exactly the rows
            // GetAll would return without paging.
            var query = "select count(0) from (" + QueryAll(filtro, filtroDe, filtroAte) + ") sc";

            // The scalar result goes through ToInt32(0) before it is returned.
            var result = Command.ExecuteScalar(query).ToInt32(0);

            return result;
        }

        /// <summary>
        /// Adds this entity's statement to the shared CommandBuilder. The base call comes first,
        /// and only after it is ChangeKind read, both for the fragment and for the creator columns.
        /// </summary>
        public override void BuildSaveCommand(ralmelio.entities.LiquidacaoTituloReceber entity) {
            base.BuildSaveCommand(entity);

            var table = CommandBuilder.AddTableFragment(TableName, ChangeKind);

            // ID is the only column added here with a third argument (true).
            table.DataQuery.AddColumnItem("ID", entity.ID, true);

            // ARBillID is added only when Titulo is set, so a null Titulo leaves the column out of
            // the statement.
            if (entity.Titulo != null) table.DataQuery.AddColumnItem("ARBillID", entity.Titulo.ID);

            table.DataQuery.AddColumnItem("PaidDue", entity.Data);

            table.DataQuery.AddColumnItem("Amount", entity.Valor);

            // Tipo.Value throws InvalidOperationException when Tipo is null, so a save needs Tipo
            // to be set.
            table.DataQuery.AddColumnItem("TypeCode", (int)entity.Tipo.Value);

            table.DataQuery.AddColumnItem("Notes", entity.Observacoes);

            table.DataQuery.AddColumnItem("Batch", entity.Lote);

            // AccountID and AccountTransactionID are left out when their object is null; otherwise
            // the ID passes through ToNullIfEmpty.
            if (entity.ContaLiquidacao != null) table.DataQuery.AddColumnItem("AccountID", entity.ContaLiquidacao.ID.ToNullIfEmpty());

            if (entity.MovimentacaoConta != null) table.DataQuery.AddColumnItem("AccountTransactionID", entity.MovimentacaoConta.ID.ToNullIfEmpty());

            // Modifier columns are written on every save, using the local DateTime.Now.
            table.DataQuery.AddColumnItem("ModifiedByID", Credentials);

            table.DataQuery.AddColumnItem("ModifiedOn", DateTime.Now);

            // Creator columns are added only when ChangeKind is Create, so other saves do not
            // change them.
            if (ChangeKind == ChangeKind.Create)
            {
                table.DataQuery.AddColumnItem("CreatedByID", Credentials);

                table.DataQuery.AddColumnItem("CreatedOn", DateTime.Now);
            }

            // The ID condition is added whatever the ChangeKind, so the statement targets the row
            // with the entity's own ID.
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
    }
}
