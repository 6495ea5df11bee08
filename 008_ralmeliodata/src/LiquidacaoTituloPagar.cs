/*
 * Reads and saves settlements of payable bills. Reads run a view query, optionally wrapped in a
 * filter built from three example entities: one for exact or pattern matches, one for lower bounds
 * and one for upper bounds. The resulting rows come back as dictionaries keyed by dotted column
 * names, which ConvertData turns into nested entity graphs. The GetAll and Count overloads all go
 * through QueryAll, so each read applies the same filter text. Saves go the other way:
 * BuildSaveCommand maps the entity's fields onto the physical table's columns through the shared
 * command builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
    /// <summary>
    /// Data access for settlements of payable bills, built on the generic Base with the entities
    /// type of the same name.
    /// </summary>
    public class LiquidacaoTituloPagar : Base<ralmelio.entities.LiquidacaoTituloPagar>
    {
        /// <summary>
        /// Takes an external command builder and sync task provider, passing both with the physical
        /// name used on writes.
        /// </summary>
        public LiquidacaoTituloPagar(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("APBillPayment", commandBuilder, syncTaskProvider) { }
        /// <summary>
        /// Passes only the physical name, leaving the base class to supply the rest.
        /// </summary>
        public LiquidacaoTituloPagar() : base("APBillPayment") { }

        #region Métodos Privados
        /// <summary>
        /// The nolock hint reads without taking shared locks, so rows from uncommitted transactions
        /// can appear in results.
        /// </summary>
        protected override string GetQuery()
        {
            var query = @"
                select * 
                    from [CLiquidacaoTituloPagar] a (nolock)
                    ";
            return query;

        }

        /// <summary>
        /// Each view column name is a dotted path, such as Titulo.Fatura.Fornecedor.Empresa.CNPJ,
        /// and gives the property it fills. Every nested object is always created, even when its
        /// columns carry no data, so callers never meet a null Titulo, Fatura or ContaLiquidacao
        /// here. The two float rates and Lote fall back to 0 through their conversion arguments.
        /// Tipo goes through ToEnum while IndicadorDRE uses the nullable variant.
        /// </summary>
        protected override List<ralmelio.entities.LiquidacaoTituloPagar> ConvertData(List<Dictionary<string, object>> data)
        {
            var retorno = data
                .Select(item => new ralmelio.entities.LiquidacaoTituloPagar
                {
                    ID = item.GetValue("ID").ToGuid(),
                    Titulo = new entities.TituloPagar
                    {
                        ID = item.GetValue("Titulo.ID").ToGuid(),
                        Codigo = item.GetValue("Titulo.Codigo").ToString(),
                        Nome = item.GetValue("Titulo.Nome").ToString(),
                        Vencimento = item.GetValue("Titulo.Vencimento").ToDateTime(),
                        VencimentoOriginal = item.GetValue("Titulo.VencimentoOriginal").ToDateTime(),
                        Competencia = new entities.Competencia
                        {
                            ID = item.GetValue("Titulo.Competencia.ID").ToGuid(),
                            Codigo = item.GetValue("Titulo.Competencia.Codigo").ToString(),
                            Nome = item.GetValue("Titulo.Competencia.Nome").ToString(),
                            Inicio = item.GetValue("Titulo.Competencia.Inicio").ToDateTime(),
                            Termino = item.GetValue("Titulo.Competencia.Termino").ToDateTime(),
                        },
                        Categoria = new entities.CategoriaFinanceira
                        {
                            ID = item.GetValue("Titulo.Categoria.ID").ToGuid(),
                            Codigo = item.GetValue("Titulo.Categoria.Codigo").ToString(),
                            Nome = item.GetValue("Titulo.Categoria.Nome").ToString(),
                        },
                        Subcategoria = new entities.CategoriaFinanceira
                        {
                            ID = item.GetValue("Titulo.Subcategoria.ID").ToGuid(),
                            Codigo = item.GetValue("Titulo.Subcategoria.Codigo").ToString(),
                            Nome = item.GetValue("Titulo.Subcategoria.Nome").ToString(),
                            IndicadorDRE = item.GetValue("Titulo.Subcategoria.IndicadorDRE").ToEnumNullable<IndicadorDRE>()
                        },
                        Fatura = new entities.FaturaPagar
                        {
                            ID = item.GetValue("Titulo.Fatura.ID").ToGuid(),
                            Emissao = item.GetValue("Titulo.Fatura.Emissao").ToDateTime(),
                            JurosMoraDia = item.GetValue("Titulo.Fatura.JurosMoraDia").ToFloat(0),
                            MultaPorAtraso = item.GetValue("Titulo.Fatura.MultaPorAtraso").ToFloat(0),
                            Fornecedor = new Fornecedor
                            {
                                Empresa = new entities.Empresa
                                {
                                    ID = item.GetValue("Titulo.Fatura.Fornecedor.Empresa.ID").ToGuid(),
                                    Codigo = item.GetValue("Titulo.Fatura.Fornecedor.Empresa.Codigo").ToString(),
                                    Nome = item.GetValue("Titulo.Fatura.Fornecedor.Empresa.Nome").ToString(),
                                    CNPJ = item.GetValue("Titulo.Fatura.Fornecedor.Empresa.CNPJ").ToString(),
                                },
                                Contato = new entities.Contato
                                {
                                    ID = item.GetValue("Titulo.Fatura.Fornecedor.Contato.ID").ToGuid(),
                                    Codigo = item.GetValue("Titulo.Fatura.Fornecedor.Contato.Codigo").ToString(),
                                    Nome = item.GetValue("Titulo.Fatura.Fornecedor.Contato.Nome").ToString(),
                                    CPF = item.GetValue("Titulo.Fatura.Fornecedor.Contato.CPF").ToString(),
                                }
                            },
                            Filial = new Filial
                            {
                                CodigoLoja = item.GetValue("Titulo.Fatura.Filial.CodigoLoja").ToString(),
                                Empresa = new entities.Empresa
                                {
                                    ID = item.GetValue("Titulo.Fatura.Filial.Empresa.ID").ToGuid(),
                                    Codigo = item.GetValue("Titulo.Fatura.Filial.Empresa.Codigo").ToString(),
                                    Nome = item.GetValue("Titulo.Fatura.Filial.Empresa.Nome").ToString(),
                                    CNPJ = item.GetValue("Titulo.Fatura.Filial.Empresa.CNPJ").ToString(),
                                }
                            }
                        }
                    },
                    Data = item.GetValue("Data").ToDateTime(),
                    Tipo = item.GetValue("Tipo").ToEnum<LiquidacaoTituloTipo>(),
                    Valor = item.GetValue("Valor").ToDecimal(),
                    ContaLiquidacao = new entities.ContaContabil
                    {
                        ID = item.GetValue("ContaLiquidacao.ID").ToGuid(),
                        Codigo = item.GetValue("ContaLiquidacao.Codigo").ToString(),
                        Nome = item.GetValue("ContaLiquidacao.Nome").ToString(),
                    },
                    MovimentacaoConta = new entities.MovimentacaoConta
                    {
                        ID = item.GetValue("MovimentacaoConta.ID").ToGuid(),
                        Codigo = item.GetValue("MovimentacaoConta.Codigo").ToString(),
                        Data = item.GetValue("MovimentacaoConta.Data").ToDateTime(),
                        IndicaConciliado = item.GetValue("MovimentacaoConta.IndicaConciliado").ToBoolean()
                    },
                    IndicaAbatimento = item.GetValue("IndicaAbatimento").ToBoolean(),
                    Lote = item.GetValue("Lote").ToInt32(0),
                    Observacoes = item.GetValue("Observacoes").ToString()
                })
                .ToList();
            return retorno;
        }

        /// <summary>
        /// Builds the SQL text in three passes: filtro adds equality and like tests, filtroDe adds
        /// inclusive lower bounds and filtroAte adds inclusive upper bounds. Any of the three may
        /// be null, and that pass is then skipped. Empty Guids and blank strings are treated as "no
        /// filter" and add nothing.
        /// </summary>
        public string QueryAll(ralmelio.entities.LiquidacaoTituloPagar filtro, ralmelio.entities.LiquidacaoTituloPagar filtroDe, ralmelio.entities.LiquidacaoTituloPagar filtroAte)
        {
            var query = Query;

            // Every clause is appended with a leading " and ", which is five characters, and the
            // final Substring(5) depends on that exact prefix.
            var where = string.Empty;
            if (filtro != null)
            {

                if (filtro.ID != Guid.Empty) where += string.Format(" and ID = '{0}'", filtro.ID);
                // The enum is written as its integer value in quotes, for example a Tipo whose
                // underlying value is 2 adds " and Tipo = '2'".
                if (filtro.Tipo.HasValue) where += string.Format(" and Tipo = '{0}'", (int)filtro.Tipo.Value);
                if (filtro.Lote.HasValue) where += string.Format(" and Lote = '{0}'", filtro.Lote.Value);
                // A bool formats as True or False, so the clause compares the column against the
                // text 'True' or 'False'.
                if (filtro.IndicaAbatimento.HasValue) where += string.Format(" and IndicaAbatimento = '{0}'", filtro.IndicaAbatimento.Value);
                // Quotes are doubled before the text goes into the literal. The value is wrapped
                // in percent signs on both sides, so Observacoes is matched anywhere in the
                // column.
                if (!string.IsNullOrWhiteSpace(filtro.Observacoes)) where += " and Observacoes like '%" + filtro.Observacoes.Replace("'", "''").ToSqlWildcard() + "%'";

                // Dotted column names must be bracketed to be read as a single identifier rather
                // than a table-qualified name.
                if (filtro.Titulo != null)
                {
                    if (filtro.Titulo.ID != Guid.Empty) where += string.Format(" and [Titulo.ID] = '{0}'", filtro.Titulo.ID);
                    // Unlike Observacoes, no percent signs are added here, so Codigo and Nome
                    // match the whole column against whatever pattern ToSqlWildcard returns.
                    if (!string.IsNullOrWhiteSpace(filtro.Titulo.Codigo)) where += " and [Titulo.Codigo] like '" + filtro.Titulo.Codigo.Replace("'", "''").ToSqlWildcard() + "'";
                    if (!string.IsNullOrWhiteSpace(filtro.Titulo.Nome)) where += " and [Titulo.Nome] like '" + filtro.Titulo.Nome.Replace("'", "''").ToSqlWildcard() + "'";

                    // Fatura fields are only looked at when Titulo is also set, because the check
                    // is nested inside it.
                    if (filtro.Titulo.Fatura != null)
                    {
                        if (filtro.Titulo.Fatura.ID != Guid.Empty) where += string.Format(" and [Titulo.Fatura.ID] = '{0}'", filtro.Titulo.Fatura.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.Titulo.Fatura.Codigo)) where += " and [Titulo.Fatura.Codigo] like '" + filtro.Titulo.Fatura.Codigo.Replace("'", "''").ToSqlWildcard() + "'";
                        if (!string.IsNullOrWhiteSpace(filtro.Titulo.Fatura.Nome)) where += " and [Titulo.Fatura.Nome] like '" + filtro.Titulo.Fatura.Nome.Replace("'", "''").ToSqlWildcard() + "'";
                    }
                }

                if (filtro.ContaLiquidacao != null)
                {
                    if (filtro.ContaLiquidacao.ID != Guid.Empty) where += string.Format(" and [ContaLiquidacao.ID] = '{0}'", filtro.ContaLiquidacao.ID);
                    if (!string.IsNullOrWhiteSpace(filtro.ContaLiquidacao.Codigo)) where += " and [ContaLiquidacao.Codigo] like '" + filtro.ContaLiquidacao.Codigo.Replace("'", "''").ToSqlWildcard() + "'";
                    // Nome gets a trailing percent sign only, so it matches column values that
                    // begin with the given text.
                    if (!string.IsNullOrWhiteSpace(filtro.ContaLiquidacao.Nome)) where += " and [ContaLiquidacao.Nome] like '" + filtro.ContaLiquidacao.Nome.Replace("'", "''").ToSqlWildcard() + "%'";
                }

            }

            // Lower bounds use >=, so the boundary value itself is included. The null-conditional
            // chains turn a missing Titulo or Fatura into null, and that bound is skipped.
            if (filtroDe != null)
            {
                if (filtroDe.Titulo?.Fatura?.Emissao != null) where += " and [Titulo.Fatura.Emissao] >= '" + filtroDe.Titulo?.Fatura?.Emissao.ToSqlString() + "'";
                if (filtroDe.Titulo?.Vencimento != null) where += " and [Titulo.Vencimento] >= '" + filtroDe.Titulo?.Vencimento.ToSqlString() + "'";
                if (filtroDe.Titulo?.VencimentoOriginal != null) where += " and [Titulo.VencimentoOriginal] >= '" + filtroDe.Titulo?.VencimentoOriginal.ToSqlString() + "'";

                if (filtroDe.Data != null) where += " and [Data] >= '" + filtroDe.Data.ToSqlString() + "'";
                // Valor and Lote are compared as quoted literals produced by ToSqlString, the same
                // as the dates.
                if (filtroDe.Valor != null) where += " and [Valor] >= '" + filtroDe.Valor.ToSqlString() + "'";
                if (filtroDe.Lote != null) where += " and [Lote] >= '" + filtroDe.Lote.ToSqlString() + "'";
            }
            // Upper bounds use <=. Setting the same field in filtroDe and filtroAte yields an
            // inclusive range, for example Valor 10 and 50 adds "[Valor] >= '...' and [Valor] <=
            // '...'" for both ends.
            if (filtroAte != null)
            {
                if (filtroAte.Titulo?.Fatura?.Emissao != null) where += " and [Titulo.Fatura.Emissao] <= '" + filtroAte.Titulo?.Fatura?.Emissao.ToSqlString() + "'";
                if (filtroAte.Titulo?.Vencimento != null) where += " and [Titulo.Vencimento] <= '" + filtroAte.Titulo?.Vencimento.ToSqlString() + "'";
                if (filtroAte.Titulo?.VencimentoOriginal != null) where += " and [Titulo.VencimentoOriginal] <= '" + filtroAte.Titulo?.VencimentoOriginal.ToSqlString() + "'";

                if (filtroAte.Data != null) where += " and [Data] <= '" + filtroAte.Data.ToSqlString() + "'";
                if (filtroAte.Valor != null) where += " and [Valor] <= '" + filtroAte.Valor.ToSqlString() + "'";
                if (filtroAte.Lote != null) where += " and [Lote] <= '" + filtroAte.Lote.ToSqlString() + "'";
            }

            // When no clause was added, the base query is returned unwrapped. Otherwise it becomes
            // a derived table aliased sw, so the dotted view columns can be filtered by name. For
            // example, where " and ID = 'x'" becomes "... sw where ID = 'x'".
            if (!string.IsNullOrWhiteSpace(where)) query = "select * from (" + query + ") sw where " + where.Substring(5);

            return query;
        }

        /// <summary>
        /// Shortcut that filters by filtro alone, with no range bounds.
        /// </summary>
        public virtual List<ralmelio.entities.LiquidacaoTituloPagar> GetAll(ralmelio.entities.LiquidacaoTituloPagar filtro)
        {
            return GetAll(filtro, null, null);
        }
        /// <summary>
        /// Paged variant with no range bounds. Sorting, skip and take are handed to the command's
        /// reader rather than put in the SQL built here.
        /// </summary>
        public virtual List<ralmelio.entities.LiquidacaoTituloPagar> GetAll(ralmelio.entities.LiquidacaoTituloPagar filtro, string sortExpression, int skip, int take)
        {
            return GetAll(filtro, null, null, sortExpression, skip, take);
        }
        /// <summary>
        /// Counts with filtro alone, so it matches the two-argument GetAll above.
        /// </summary>
        public virtual int Count(ralmelio.entities.LiquidacaoTituloPagar filtro)
        {
            return Count(filtro, null, null);
        }

        /// <summary>
        /// Runs the filtered query unpaged, then maps every returned row with ConvertData.
        /// </summary>
        public virtual List<ralmelio.entities.LiquidacaoTituloPagar> GetAll(ralmelio.entities.LiquidacaoTituloPagar filtro, ralmelio.entities.LiquidacaoTituloPagar filtroDe, ralmelio.entities.LiquidacaoTituloPagar filtroAte)
        {
            var query = QueryAll(filtro, filtroDe, filtroAte);

            var data = Command.ExecuteReader(query);

            var retorno = ConvertData(data);
            return retorno;
        }

        /// <summary>
        /// Builds the same filter text as the unpaged overload, so paging and Count stay consistent
        /// with one another.
        /// </summary>
        public virtual List<ralmelio.entities.LiquidacaoTituloPagar> GetAll(ralmelio.entities.LiquidacaoTituloPagar filtro, ralmelio.entities.LiquidacaoTituloPagar filtroDe, ralmelio.entities.LiquidacaoTituloPagar filtroAte, string sortExpression, int skip, int take)
        {
            var query = QueryAll(filtro, filtroDe, filtroAte);

            var data = Command.ExecuteReader(query, sortExpression, skip, take);

            var retorno = ConvertData(data);
            return retorno;
        }
        /// <summary>
        /// Wraps the filtered query as a derived table aliased sc and counts its rows. Sorting and
        /// paging do not apply, so the result is the total before skip and take.
        /// </summary>
        public virtual int Count(ralmelio.entities.LiquidacaoTituloPagar filtro, ralmelio.entities.LiquidacaoTituloPagar filtroDe, ralmelio.entities.LiquidacaoTituloPagar filtroAte)
        {
            var query = @"select count(0) from (" + QueryAll(filtro, filtroDe, filtroAte) + ") sc";

            var retorno = Command.ExecuteScalar(query).ToInt32();

            return retorno;
        }
        #endregion

        /// <summary>
        /// The base call runs first and must come before the table fragment, since the fragment is
        /// added with ChangeKind and Credentials from the base. The columns are the physical
        /// table's names, not the view's dotted names, for example Data maps to PaidDue and Lote to
        /// Batch.
        /// </summary>
        public override void BuildSaveCommand(ralmelio.entities.LiquidacaoTituloPagar entity)
        {
            base.BuildSaveCommand(entity);

            var table = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            table.DataQuery.AddColumnItem("ID", entity.ID, true);
            // APBillID is only set when Titulo is present. With no Titulo the column is left out
            // of the command entirely.
            if (entity.Titulo != null) table.DataQuery.AddColumnItem("APBillID", entity.Titulo.ID);

            table.DataQuery.AddColumnItem("PaidDue", entity.Data);
            table.DataQuery.AddColumnItem("Amount", entity.Valor);
            // Tipo must have a value: .Value on an empty nullable throws InvalidOperationException
            // before anything is written.
            table.DataQuery.AddColumnItem("TypeCode", (int)entity.Tipo.Value);
            table.DataQuery.AddColumnItem("Notes", entity.Observacoes);
            table.DataQuery.AddColumnItem("Batch", entity.Lote);
            // Both foreign keys go through ToNullIfEmpty, and each is skipped entirely when its
            // object is null.
            if (entity.ContaLiquidacao != null) table.DataQuery.AddColumnItem("AccountID", entity.ContaLiquidacao.ID.ToNullIfEmpty());
            if (entity.MovimentacaoConta != null) table.DataQuery.AddColumnItem("AccountTransactionID", entity.MovimentacaoConta.ID.ToNullIfEmpty());

            // The modification stamp is written on every save, while the creation stamp below is
            // added only for INSERT.
            table.DataQuery.AddColumnItem("ModifiedByID", Credentials);
            table.DataQuery.AddColumnItem("ModifiedOn", DateTime.Now);

            if (ChangeKind == ralmelio.entities.ChangeKind.INSERT)
            {
                table.DataQuery.AddColumnItem("CreatedByID", Credentials);
                table.DataQuery.AddColumnItem("CreatedOn", DateTime.Now);
            }
            // The row is matched by ID equality, with the same ID that was also added as the first
            // column item.
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }

    }
}
