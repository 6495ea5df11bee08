/*
 * Reads and writes payment records for payable cheques through a base-class repository bound to
 * the APCheckPayment table. Reads select every column of the CLiquidacaoChequePagar view. QueryAll
 * narrows those rows with a WHERE clause built from three filter objects: one for exact or pattern
 * matches, one for lower bounds and one for upper bounds. ConvertData turns each returned row,
 * keyed by dotted column names, into a nested entity graph. GetAll and Count all go through
 * QueryAll, so a filter added there applies to listing, paging and counting alike, while
 * BuildSaveCommand runs the base step first and then adds this table's columns and audit stamps.
 */
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace ralmelio.data
{
    /// <summary>
    /// Repository for cheque payments. Reads come from a flattened view whose column names are
    /// dotted paths such as Cheque.Fornecedor.Empresa.ID, while writes target the APCheckPayment
    /// table with its own English column names.
    /// </summary>
    public class LiquidacaoChequePagar : Base<entities.LiquidacaoChequePagar>
    {
        /// <summary>
        /// Hands the table name, command builder and sync task provider to the base class, which
        /// supplies TableName, Command, CommandBuilder, Credentials and ChangeKind to the methods
        /// below.
        /// </summary>
        public LiquidacaoChequePagar(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
    : base("APCheckPayment", commandBuilder, syncTaskProvider) {
        }

        /// <summary>
        /// Supplies only the table name to the base class.
        /// </summary>
        public LiquidacaoChequePagar()
        : base("APCheckPayment") {
        }

        /// <summary>
        /// Unfiltered select over the whole view. The nolock hint reads rows without waiting on
        /// locks, so it can also return data from uncommitted transactions.
        /// </summary>
        protected override string GetQuery()
        {
            string query = @"
                select * 
                    from [CLiquidacaoChequePagar] a (nolock)
                    ";

            return query;
        }

        protected override List<entities.LiquidacaoChequePagar> ConvertData(List<Dictionary<string, object>> data)
        {
            // Builds one entity per row by reading dotted keys into nested objects, so every
            // nested object is created for every row even when its columns are empty. Each
            // converter receives the column value, and numeric reads pass 0 as the fallback.
            // CriadoPor and ModificadoPor only get their ID filled, so names or other user data
            // are not loaded here.
            List<entities.LiquidacaoChequePagar> retorno = data.Select(item => new entities.LiquidacaoChequePagar()
            {
                ID = item.GetValue("ID").ToGuid(),
                Cheque = new entities.ChequePagar()
                {
                    Codigo = item.GetValue("Cheque.Codigo").ToString(),
                    Ativo = item.GetValue("Cheque.Ativo").ToBoolean(),
                    Fornecedor = new entities.Fornecedor()
                    {
                        Empresa = new entities.Empresa()
                        {
                            ID = item.GetValue("Cheque.Fornecedor.Empresa.ID").ToGuid(),
                            Codigo = item.GetValue("Cheque.Fornecedor.Empresa.Codigo").ToString(),
                            Nome = item.GetValue("Cheque.Fornecedor.Empresa.Nome").ToString(),
                            CNPJ = item.GetValue("Cheque.Fornecedor.Empresa.CNPJ").ToString()
                        },
                        Contato = new entities.Contato()
                        {
                            ID = item.GetValue("Cheque.Fornecedor.Contato.ID").ToGuid(),
                            Codigo = item.GetValue("Cheque.Fornecedor.Contato.Codigo").ToString(),
                            Nome = item.GetValue("Cheque.Fornecedor.Contato.Nome").ToString(),
                            CPF = item.GetValue("Cheque.Fornecedor.Contato.CPF").ToString()
                        }
                    },
                    Categoria = new entities.CategoriaFinanceira()
                    {
                        ID = item.GetValue("Cheque.Categoria.ID").ToGuid(),
                        Codigo = item.GetValue("Cheque.Categoria.Codigo").ToString(),
                        Nome = item.GetValue("Cheque.Categoria.Nome").ToString()
                    },
                    Subcategoria = new entities.CategoriaFinanceira()
                    {
                        ID = item.GetValue("Cheque.Subcategoria.ID").ToGuid(),
                        Codigo = item.GetValue("Cheque.Subcategoria.Codigo").ToString(),
                        Nome = item.GetValue("Cheque.Subcategoria.Nome").ToString(),
                        IndicadorDRE = item.GetValue("Cheque.Subcategoria.IndicadorDRE").ToEnumNullable<IndicadorDRE>()
                    },
                    Emissao = item.GetValue("Cheque.Emissao").ToDateTime(),
                    Vencimento = item.GetValue("Cheque.Vencimento").ToDateTime(),
                    VencimentoOriginal = item.GetValue("Cheque.VencimentoOriginal").ToDateTime(),
                    ValorOriginal = item.GetValue("Cheque.ValorOriginal").ToDecimal(0),
                    ValorEmAberto = item.GetValue("Cheque.ValorEmAberto").ToDecimal(0),
                    ValorLiquidado = item.GetValue("Cheque.ValorLiquidado").ToDecimal(0),
                    ValorAbatido = item.GetValue("Cheque.ValorAbatido").ToDecimal(0),
                    Favorecido = item.GetValue("Cheque.Favorecido").ToString(),
                    Banco = new entities.Banco()
                    {
                        ID = item.GetValue("Cheque.Banco.ID").ToGuid(),
                        Codigo = item.GetValue("Cheque.Banco.Codigo").ToString(),
                        Nome = item.GetValue("Cheque.Banco.Nome").ToString()
                    },
                    Agencia = item.GetValue("Cheque.Agencia").ToString(),
                    ContaCorrente = item.GetValue("Cheque.ContaCorrente").ToString(),
                    CMC7 = item.GetValue("Cheque.CMC7").ToString(),
                    IndicaCruzado = item.GetValue("Cheque.IndicaCruzado").ToBoolean()
                },
                Data = item.GetValue("Data").ToDateTime(),
                Valor = item.GetValue("Valor").ToDecimal(0),
                Tipo = item.GetValue("Tipo").ToEnum<entities.LiquidacaoChequeTipo>(entities.LiquidacaoChequeTipo.Acerto),
                AlineaDevolucao = item.GetValue("AlineaDevolucao").ToString(),
                ContaLiquidacao = new entities.ContaContabil()
                {
                    ID = item.GetValue("ContaLiquidacao.ID").ToGuid(),
                    Codigo = item.GetValue("ContaLiquidacao.Codigo").ToString(),
                    Nome = item.GetValue("ContaLiquidacao.Nome").ToString()
                },
                MovimentacaoConta = new entities.MovimentacaoConta()
                {
                    ID = item.GetValue("MovimentacaoConta.ID").ToGuid(),
                    Codigo = item.GetValue("MovimentacaoConta.Codigo").ToString(),
                    Data = item.GetValue("MovimentacaoConta.Data").ToDateTime(),
                    IndicaConciliado = item.GetValue("MovimentacaoConta.IndicaConciliado").ToBoolean()
                },
                Observacoes = item.GetValue("Observacoes").ToString(),
                CriadoPor = new entities.Usuario()
                {
                    ID = item.GetValue("CriadoPor").ToGuid()
                },
                CriadoEm = item.GetValue("CriadoEm").ToDateTime(),
                ModificadoPor = new entities.Usuario()
                {
                    ID = item.GetValue("ModificadoPor").ToGuid()
                },
                ModificadoEm = item.GetValue("ModificadoEm").ToDateTime()
            }).ToList();

            return retorno;
        }

        /// <summary>
        /// Produces the select text used by GetAll and Count by appending one " and ..." condition
        /// per populated filter property and wrapping the base Query at the end. Any of the three
        /// filters may be null, and in that case it contributes nothing. With no condition at all,
        /// the base Query is returned unchanged. For example, filtro.Tipo set and filtroDe.Data set
        /// yields "select * from (query) sw where Tipo = 'n' and [Data] &gt;= 'date'".
        /// </summary>
        public string QueryAll(entities.LiquidacaoChequePagar filtro, entities.LiquidacaoChequePagar filtroDe, entities.LiquidacaoChequePagar filtroAte)
        {
            string query = Query;
            string where = string.Empty;

            if (filtro != null)
            {
                // ID is matched exactly. The Guid is formatted inside quotes so SQL Server
                // compares it as a uniqueidentifier literal.
                if (filtro.ID.ToHasValue())
                    where += string.Format(" and ID = '{0}'", filtro.ID);
                // The enum is written as its integer value, which is the form the view's Tipo
                // column is compared against.
                if (filtro.Tipo.HasValue)
                    where += string.Format(" and Tipo = '{0}'", (int)filtro.Tipo.Value);
                // Observacoes gets % on both sides, so it matches text anywhere in the notes.
                // Codigo and the names below get only a trailing % and so match as prefixes.
                if (filtro.Observacoes.ToHasValue())
                    where += " and Observacoes like '%" + filtro.Observacoes.ToSqlWildcard() + "%'";
                if (filtro.Cheque != null)
                {
                    if (filtro.Cheque.ID.ToHasValue())
                        where += string.Format(" and [Cheque.ID] = '{0}'", filtro.Cheque.ID);
                    if (filtro.Cheque.Codigo.ToHasValue())
                        where += " and [Cheque.Codigo] like '" + filtro.Cheque.Codigo.ToSqlWildcard() + "%'";
                    if (filtro.Cheque.Favorecido.ToHasValue())
                        where += " and [Cheque.Favorecido] like '" + filtro.Cheque.Favorecido.ToSqlWildcard() + "%'";
                    // Agencia, ContaCorrente and CMC7 get no % appended, so they match the whole
                    // column value unless the converted text itself carries wildcards.
                    if (filtro.Cheque.Agencia.ToHasValue())
                        where += " and [Cheque.Agencia] like '" + filtro.Cheque.Agencia.ToSqlWildcard() + "'";
                    if (filtro.Cheque.ContaCorrente.ToHasValue())
                        where += " and [Cheque.ContaCorrente] like '" + filtro.Cheque.ContaCorrente.ToSqlWildcard() + "'";
                    if (filtro.Cheque.CMC7.ToHasValue())
                        where += " and [Cheque.CMC7] like '" + filtro.Cheque.CMC7.ToSqlWildcard() + "'";
                    // The bool is formatted as 'True' or 'False', which SQL Server converts to bit
                    // 1 or 0 for the comparison.
                    if (filtro.Cheque.IndicaCruzado.HasValue)
                        where += string.Format(" and [Cheque.IndicaCruzado] = '{0}'", filtro.Cheque.IndicaCruzado.Value);

                    if (filtro.Cheque.Fornecedor != null)
                    {
                        if (filtro.Cheque.Fornecedor.Empresa != null)
                        {
                            if (filtro.Cheque.Fornecedor.Empresa.ID.ToHasValue())
                                where += string.Format(" and [Cheque.Fornecedor.Empresa.ID] = '{0}'", filtro.Cheque.Fornecedor.Empresa.ID);
                            if (filtro.Cheque.Fornecedor.Empresa.Codigo.ToHasValue())
                                where += " and [Cheque.Fornecedor.Empresa.Codigo] like '" + filtro.Cheque.Fornecedor.Empresa.Codigo.ToSqlWildcard() + "'";
                            if (filtro.Cheque.Fornecedor.Empresa.Nome.ToHasValue())
                                where += " and [Cheque.Fornecedor.Empresa.Nome] like '" + filtro.Cheque.Fornecedor.Empresa.Nome.ToSqlWildcard() + "%'";
                            if (filtro.Cheque.Fornecedor.Empresa.CNPJ.ToHasValue())
                            {
                                // Normalises the CNPJ by keeping only its digits, parsing them as
                                // a number and reformatting with the mask, which also restores
                                // dropped leading zeros. For example, "01234567000189" becomes
                                // 1234567000189 and then "01.234.567/0001-89". The filter property
                                // is overwritten with this formatted value, so the caller's object
                                // changes. Input with no digits makes Convert.ToUInt64 throw. The
                                // IN list then matches rows stored either masked or as plain
                                // digits.
                                filtro.Cheque.Fornecedor.Empresa.CNPJ = Convert.ToUInt64(Regex.Replace(filtro.Cheque.Fornecedor.Empresa.CNPJ, "[^\\d]", "")).ToString(@"00\.000\.000\/0000\-00");
                                where += " and [Cheque.Fornecedor.Empresa.CNPJ] in ('" + filtro.Cheque.Fornecedor.Empresa.CNPJ + "', '" + Regex.Replace(filtro.Cheque.Fornecedor.Empresa.CNPJ, "[^\\d]", "") + "')";
                            }
                        }
                        if (filtro.Cheque.Fornecedor.Contato != null)
                        {
                            if (filtro.Cheque.Fornecedor.Contato.ID.ToHasValue())
                                where += string.Format(" and [Cheque.Fornecedor.Contato.ID] = '{0}'", filtro.Cheque.Fornecedor.Contato.ID);
                            if (filtro.Cheque.Fornecedor.Contato.Codigo.ToHasValue())
                                where += " and [Cheque.Fornecedor.Contato.Codigo] like '" + filtro.Cheque.Fornecedor.Contato.Codigo.ToSqlWildcard() + "'";
                            if (filtro.Cheque.Fornecedor.Contato.Nome.ToHasValue())
                                where += " and [Cheque.Fornecedor.Contato.Nome] like '" + filtro.Cheque.Fornecedor.Contato.Nome.ToSqlWildcard() + "%'";
                            if (filtro.Cheque.Fornecedor.Contato.CPF.ToHasValue())
                            {
                                // Same normalisation as the CNPJ above, with the CPF mask. For
                                // example, "12345678909" becomes "123.456.789-09", and rows match
                                // in either the masked or the digits-only form.
                                filtro.Cheque.Fornecedor.Contato.CPF = Convert.ToUInt64(Regex.Replace(filtro.Cheque.Fornecedor.Contato.CPF, "[^\\d]", "")).ToString(@"000\.000\.000\-00");
                                where += " and [Cheque.Fornecedor.Contato.CPF] in ('" + filtro.Cheque.Fornecedor.Contato.CPF + "', '" + Regex.Replace(filtro.Cheque.Fornecedor.Contato.CPF, "[^\\d]", "") + "')";
                            }
                        }
                    }
                    if (filtro.Cheque.Banco != null)
                    {
                        if (filtro.Cheque.Banco.ID.ToHasValue())
                            where += string.Format(" and [Cheque.Banco.ID] = '{0}'", filtro.Cheque.Banco.ID);
                        if (filtro.Cheque.Banco.Codigo.ToHasValue())
                            where += " and [Cheque.Banco.Codigo] like '" + filtro.Cheque.Banco.Codigo.ToSqlWildcard() + "'";
                        if (filtro.Cheque.Banco.Nome.ToHasValue())
                            where += " and [Cheque.Banco.Nome] like '" + filtro.Cheque.Banco.Nome.ToSqlWildcard() + "%'";
                    }
                    if (filtro.Cheque.Categoria != null)
                    {
                        if (filtro.Cheque.Categoria.ID.ToHasValue())
                            where += string.Format(" and [Cheque.Categoria.ID] = '{0}'", filtro.Cheque.Categoria.ID);
                        if (filtro.Cheque.Categoria.Codigo.ToHasValue())
                            where += " and [Cheque.Categoria.Codigo] like '" + filtro.Cheque.Categoria.Codigo.ToSqlWildcard() + "'";
                        if (filtro.Cheque.Categoria.Nome.ToHasValue())
                            where += " and [Cheque.Categoria.Nome] like '" + filtro.Cheque.Categoria.Nome.ToSqlWildcard() + "%'";
                    }
                    if (filtro.Cheque.Subcategoria != null)
                    {
                        if (filtro.Cheque.Subcategoria.ID.ToHasValue())
                            where += string.Format(" and [Cheque.Subcategoria.ID] = '{0}'", filtro.Cheque.Subcategoria.ID);
                        if (filtro.Cheque.Subcategoria.Codigo.ToHasValue())
                            where += " and [Cheque.Subcategoria.Codigo] like '" + filtro.Cheque.Subcategoria.Codigo.ToSqlWildcard() + "'";
                        if (filtro.Cheque.Subcategoria.Nome.ToHasValue())
                            where += " and [Cheque.Subcategoria.Nome] like '" + filtro.Cheque.Subcategoria.Nome.ToSqlWildcard() + "%'";
                    }
                    // RateioCentroCusto is only filtered here; ConvertData does not fill it.
                    if (filtro.Cheque.RateioCentroCusto != null)
                    {
                        if (filtro.Cheque.RateioCentroCusto.ID.ToHasValue())
                            where += string.Format(" and [Cheque.RateioCentroCusto.ID] = '{0}'", filtro.Cheque.RateioCentroCusto.ID);
                        if (filtro.Cheque.RateioCentroCusto.Codigo.ToHasValue())
                            where += " and [Cheque.RateioCentroCusto.Codigo] like '" + filtro.Cheque.RateioCentroCusto.Codigo.ToSqlWildcard() + "'";
                        if (filtro.Cheque.RateioCentroCusto.Nome.ToHasValue())
                            where += " and [Cheque.RateioCentroCusto.Nome] like '" + filtro.Cheque.RateioCentroCusto.Nome.ToSqlWildcard() + "%'";
                    }
                }
                if (filtro.ContaLiquidacao != null)
                {
                    if (filtro.ContaLiquidacao.ID.ToHasValue())
                        where += string.Format(" and [ContaLiquidacao.ID] = '{0}'", filtro.ContaLiquidacao.ID);
                    if (filtro.ContaLiquidacao.Codigo.ToHasValue())
                        where += " and [ContaLiquidacao.Codigo] like '" + filtro.ContaLiquidacao.Codigo.ToSqlWildcard() + "'";
                    if (filtro.ContaLiquidacao.Nome.ToHasValue())
                        where += " and [ContaLiquidacao.Nome] like '" + filtro.ContaLiquidacao.Nome.ToSqlWildcard() + "%'";
                }
            }
            // filtroDe only carries lower bounds. Each populated value adds an inclusive >=
            // condition on the same view column.
            if (filtroDe != null)
            {
                if (filtroDe.Cheque != null)
                {
                    if (filtroDe.Cheque.Vencimento.HasValue)
                    {
                        where += " and [Cheque.Vencimento] >= '" + filtroDe.Cheque.Vencimento.ToSqlString() + "'";
                    }
                    if (filtroDe.Cheque.VencimentoOriginal.HasValue)
                    {
                        where += " and [Cheque.VencimentoOriginal] >= '" + filtroDe.Cheque.VencimentoOriginal.ToSqlString() + "'";
                    }
                    if (filtroDe.Cheque.ValorOriginal.HasValue)
                    {
                        where += " and [Cheque.ValorOriginal] >= '" + filtroDe.Cheque.ValorOriginal.ToSqlString() + "'";
                    }
                    if (filtroDe.Cheque.ValorEmAberto.HasValue)
                    {
                        where += " and [Cheque.ValorEmAberto] >= '" + filtroDe.Cheque.ValorEmAberto.ToSqlString() + "'";
                    }
                    if (filtroDe.Cheque.ValorLiquidado.HasValue)
                    {
                        where += " and [Cheque.ValorLiquidado] >= '" + filtroDe.Cheque.ValorLiquidado.ToSqlString() + "'";
                    }
                    if (filtroDe.Cheque.ValorAbatido.HasValue)
                    {
                        where += " and [Cheque.ValorAbatido] >= '" + filtroDe.Cheque.ValorAbatido.ToSqlString() + "'";
                    }
                    // Codigo and CMC7 bounds compare as strings under the column's collation, not
                    // numerically. Single quotes are doubled so a value like A'1 becomes 'A''1' in
                    // the SQL text.
                    if (filtroDe.Cheque.Codigo.ToHasValue())
                    {
                        where += " and [Cheque.Codigo] >= '" + filtroDe.Cheque.Codigo.Replace("'", "''") + "'";
                    }
                    if (filtroDe.Cheque.CMC7.ToHasValue())
                    {
                        where += " and [Cheque.CMC7] >= '" + filtroDe.Cheque.CMC7.Replace("'", "''") + "'";
                    }
                }
                if (filtroDe.Data.HasValue)
                {
                    where += " and [Data] >= '" + filtroDe.Data.ToSqlString() + "'";
                }
                if (filtroDe.Valor.HasValue)
                {
                    where += " and [Valor] >= '" + filtroDe.Valor.ToSqlString() + "'";
                }
            }
            // filtroAte mirrors filtroDe with inclusive <= conditions. Setting the same property
            // in both gives a closed range: for example, Data from the 1st to the 31st keeps rows
            // on both end days, but only up to the exact time the upper bound carries.
            if (filtroAte != null)
            {
                if (filtroAte.Cheque != null)
                {
                    if (filtroAte.Cheque.Vencimento.HasValue)
                    {
                        where += " and [Cheque.Vencimento] <= '" + filtroAte.Cheque.Vencimento.ToSqlString() + "'";
                    }
                    if (filtroAte.Cheque.VencimentoOriginal.HasValue)
                    {
                        where += " and [Cheque.VencimentoOriginal] <= '" + filtroAte.Cheque.VencimentoOriginal.ToSqlString() + "'";
                    }
                    if (filtroAte.Cheque.ValorOriginal.HasValue)
                    {
                        where += " and [Cheque.ValorOriginal] <= '" + filtroAte.Cheque.ValorOriginal.ToSqlString() + "'";
                    }
                    if (filtroAte.Cheque.ValorEmAberto.HasValue)
                    {
                        where += " and [Cheque.ValorEmAberto] <= '" + filtroAte.Cheque.ValorEmAberto.ToSqlString() + "'";
                    }
                    if (filtroAte.Cheque.ValorLiquidado.HasValue)
                    {
                        where += " and [Cheque.ValorLiquidado] <= '" + filtroAte.Cheque.ValorLiquidado.ToSqlString() + "'";
                    }
                    if (filtroAte.Cheque.ValorAbatido.HasValue)
                    {
                        where += " and [Cheque.ValorAbatido] <= '" + filtroAte.Cheque.ValorAbatido.ToSqlString() + "'";
                    }
                    if (filtroAte.Cheque.Codigo.ToHasValue())
                    {
                        where += " and [Cheque.Codigo] <= '" + filtroAte.Cheque.Codigo.Replace("'", "''") + "'";
                    }
                    if (filtroAte.Cheque.CMC7.ToHasValue())
                    {
                        where += " and [Cheque.CMC7] <= '" + filtroAte.Cheque.CMC7.Replace("'", "''") + "'";
                    }
                }
                if (filtroAte.Data.HasValue)
                {
                    where += " and [Data] <= '" + filtroAte.Data.ToSqlString() + "'";
                }
                if (filtroAte.Valor.HasValue)
                {
                    where += " and [Valor] <= '" + filtroAte.Valor.ToSqlString() + "'";
                }
            }

            // Every condition starts with " and ", which is 5 characters, so Substring(5) drops
            // the first connector. For example, " and ID = 'x' and Tipo = '2'" becomes "ID = 'x'
            // and Tipo = '2'". Wrapping the base query as the derived table sw lets the dotted
            // column aliases be used directly in the WHERE clause.
            if (where.ToHasValue())
                query = "select * from (" + query + ") sw where " + where.Substring(5);

            return query;
        }

        /// <summary>
        /// Filters by exact or pattern matches only, with no range bounds.
        /// </summary>
        public virtual List<entities.LiquidacaoChequePagar> GetAll(entities.LiquidacaoChequePagar filtro)
        {
            return GetAll(filtro, null, null);
        }

        /// <summary>
        /// Same as the single-filter overload, but also passes sort expression and paging through
        /// to the reader.
        /// </summary>
        public virtual List<entities.LiquidacaoChequePagar> GetAll(entities.LiquidacaoChequePagar filtro, string sortExpression, int skip, int take)
        {
            return GetAll(filtro, null, null, sortExpression, skip, take);
        }

        /// <summary>
        /// Counts with exact or pattern matches only, so it pairs with the single-filter GetAll for
        /// paging totals.
        /// </summary>
        public virtual int Count(entities.LiquidacaoChequePagar filtro)
        {
            return Count(filtro, null, null);
        }

        public virtual List<entities.LiquidacaoChequePagar> GetAll(entities.LiquidacaoChequePagar filtro, entities.LiquidacaoChequePagar filtroDe, entities.LiquidacaoChequePagar filtroAte)
        {
            // The filtered text is executed as is. The resulting rows are dictionaries keyed by
            // the view's column names, which is the shape ConvertData expects.
            string q = QueryAll(filtro, filtroDe, filtroAte);
            var data = Command.ExecuteReader(q);
            var retorno = ConvertData(data);
            return retorno;
        }

        public virtual List<entities.LiquidacaoChequePagar> GetAll(entities.LiquidacaoChequePagar filtro, entities.LiquidacaoChequePagar filtroDe, entities.LiquidacaoChequePagar filtroAte, string sortExpression, int skip, int take)
        {
            string q = QueryAll(filtro, filtroDe, filtroAte);
            // Sorting, skip and take are handled by Command.ExecuteReader around the filtered
            // query. The sort expression must therefore name columns of the view.
            var data = Command.ExecuteReader(q, sortExpression, skip, take);
            var retorno = ConvertData(data);
            return retorno;
        }

        public virtual int Count(entities.LiquidacaoChequePagar filtro, entities.LiquidacaoChequePagar filtroDe, entities.LiquidacaoChequePagar filtroAte)
        {
            // Wraps the same filtered query in a count so totals agree with GetAll. A null scalar
            // result converts to 0.
            string q = "select count(0) from (" + QueryAll(filtro, filtroDe, filtroAte) + ") sc";
            var total = Command.ExecuteScalar(q).ToInt32(0);
            return total;
        }

        /// <summary>
        /// Builds the insert or update for one entity. The base call must run first, because it is
        /// where ChangeKind and the rest of the base state used below come from. Tipo must have a
        /// value, since reading Value on an empty nullable throws InvalidOperationException.
        /// </summary>
        public override void BuildSaveCommand(entities.LiquidacaoChequePagar entity)
        {
            base.BuildSaveCommand(entity);

            // A fragment for this table is added to the shared command builder under the current
            // ChangeKind. Columns and the WHERE item are then attached to that fragment.
            TableCommandFragmentGenerator tableCommandFragment = CommandBuilder.AddTableFragment(TableName, ChangeKind);

            // ID is the only column added with the extra true argument.
            tableCommandFragment.DataQuery.AddColumnItem("ID", entity.ID, true);
            // Related IDs are written only when the related object exists. An empty Guid is turned
            // into null rather than stored as a zero Guid.
            if (entity.Cheque != null)
                tableCommandFragment.DataQuery.AddColumnItem("APCheckID", entity.Cheque.ID.ToNullIfEmpty());
            tableCommandFragment.DataQuery.AddColumnItem("Date", entity.Data);
            tableCommandFragment.DataQuery.AddColumnItem("Amount", entity.Valor);
            // Stored as the enum's integer code, the same form QueryAll filters Tipo with.
            tableCommandFragment.DataQuery.AddColumnItem("TypeCode", (int)entity.Tipo.Value);
            tableCommandFragment.DataQuery.AddColumnItem("BouncedCode", entity.AlineaDevolucao);
            tableCommandFragment.DataQuery.AddColumnItem("Notes", entity.Observacoes);
            if (entity.ContaLiquidacao != null)
                tableCommandFragment.DataQuery.AddColumnItem("AccountID", entity.ContaLiquidacao.ID.ToNullIfEmpty());
            if (entity.MovimentacaoConta != null)
                tableCommandFragment.DataQuery.AddColumnItem("AccountTransactionID", entity.MovimentacaoConta.ID.ToNullIfEmpty());

            // Modified stamps are written on every save, taking the user from Credentials and the
            // time from the local clock.
            tableCommandFragment.DataQuery.AddColumnItem("ModifiedByID", Credentials);
            tableCommandFragment.DataQuery.AddColumnItem("ModifiedOn", DateTime.Now);
            // Creation stamps are added only for new records, so updates keep their original
            // CreatedByID and CreatedOn.
            if (ChangeKind == ChangeKind.New)
            {
                tableCommandFragment.DataQuery.AddColumnItem("CreatedByID", Credentials);
                tableCommandFragment.DataQuery.AddColumnItem("CreatedOn", DateTime.Now);
            }
            // Targets the row whose ID equals the entity's ID.
            tableCommandFragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
    }
}
