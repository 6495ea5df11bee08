/*
 * Loads and saves receivable-cheque settlement records. Reads go through a flat view whose columns
 * carry dotted names such as "Cheque.Cliente.Empresa.ID". ConvertData turns each row back into a
 * nested entity graph. QueryAll turns three filter entities into one WHERE clause: one for
 * matches, one for lower bounds and one for upper bounds. The GetAll and Count overloads run that
 * text through Command. BuildSaveCommand writes an entity to the table named in the constructors,
 * under English column names that differ from the view's names, and reads ChangeKind only after
 * the base call to decide whether creation columns are added.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using ralmelio.entities;

namespace ralmelio.data
{
    /// <summary>
    /// Data-access class for the settlement entity. The generic base holds the table name, Command,
    /// CommandBuilder, Credentials and ChangeKind used below.
    /// </summary>
    public class LiquidacaoChequeReceber : Base<ralmelio.entities.LiquidacaoChequeReceber>
    {
        #region CONSTRUTOR

        /// <summary>
        /// Passes the write table name "ARCheckPayment" together with the command builder and
        /// sync-task provider to the base. BuildSaveCommand later reads the table name back as
        /// TableName.
        /// </summary>
        public LiquidacaoChequeReceber(SQLCommandBuilder commandBuilder,
            ISyncTaskProvider syncTaskProvider)
            : base("ARCheckPayment", commandBuilder, syncTaskProvider)
        { 
        }

        /// <summary>
        /// Passes only the table name. Anything else the base needs is left to the base class.
        /// </summary>
        public LiquidacaoChequeReceber() : base("ARCheckPayment") 
        {
        }

        #endregion

        #region GET

        /// <summary>
        /// Base select over the view. QueryAll begins from the Query property and wraps it when
        /// filters apply. The view's dotted column names are the keys ConvertData reads and the
        /// bracketed names QueryAll filters on.
        /// </summary>
        protected override string GetQuery()
        {
            // The nolock hint reads without taking shared locks, so rows still being written by
            // other transactions can appear in the results.
            return @"
                select * 
                    from [CLiquidacaoChequeReceber] a (nolock)
                    ";
        }

        #endregion

        #region CONVERT

        /// <summary>
        /// Builds one entity per row dictionary, keeping row order. Every nested object is created
        /// even when its columns are null, so callers get empty sub-objects rather than null
        /// references. An empty row list yields an empty entity list.
        /// </summary>
        protected override List<ralmelio.entities.LiquidacaoChequeReceber> ConvertData(List<Dictionary<string, object>> data)
        {
            // Each key is the dotted path of the property it fills, so a new view column must be
            // added here under the same path. Tipo falls back to LiquidacaoChequeTipo.Liquidacao
            // when the value cannot be read as the enum. CriadoPor and ModificadoPor carry only
            // their IDs.
            List<ralmelio.entities.LiquidacaoChequeReceber> entityList = data.Select(item => new ralmelio.entities.LiquidacaoChequeReceber
            {
                ID = item.GetValue("ID").ToGuid(),
                Cheque = new entities.ChequeReceber
                {
                    ID = item.GetValue("Cheque.ID").ToGuid(),
                    Codigo = item.GetValue("Cheque.Codigo").ToString(),
                    Ativo = item.GetValue("Cheque.Ativo").ToBoolean(),
                    Cliente = new entities.Cliente
                    {
                        Empresa = new entities.Empresa
                        {
                            ID = item.GetValue("Cheque.Cliente.Empresa.ID").ToGuid(),
                            Codigo = item.GetValue("Cheque.Cliente.Empresa.Codigo").ToString(),
                            Nome = item.GetValue("Cheque.Cliente.Empresa.Nome").ToString(),
                            CNPJ = item.GetValue("Cheque.Cliente.Empresa.CNPJ").ToString()
                        },
                        Contato = new entities.Contato
                        {
                            ID = item.GetValue("Cheque.Cliente.Contato.ID").ToGuid(),
                            Codigo = item.GetValue("Cheque.Cliente.Contato.Codigo").ToString(),
                            Nome = item.GetValue("Cheque.Cliente.Contato.Nome").ToString(),
                            CPF = item.GetValue("Cheque.Cliente.Contato.CPF").ToString()
                        }
                    },
                    Filial = new entities.Filial
                    {
                        Empresa = new entities.Empresa
                        {
                            ID = item.GetValue("Cheque.Filial.Empresa.ID").ToGuid(),
                            Codigo = item.GetValue("Cheque.Filial.Empresa.Codigo").ToString(),
                            Nome = item.GetValue("Cheque.Filial.Empresa.Nome").ToString(),
                            CNPJ = item.GetValue("Cheque.Filial.Empresa.CNPJ").ToString()
                        },
                        CodigoLoja = item.GetValue("Cheque.Filial.CodigoLoja").ToString(),
                    },
                    Numero = item.GetValue("Cheque.Numero").ToString(),
                    Nome = item.GetValue("Cheque.Nome").ToString(),
                    Categoria = new entities.CategoriaFinanceira
                    {
                        ID = item.GetValue("Cheque.Categoria.ID").ToGuid(),
                        Codigo = item.GetValue("Cheque.Categoria.Codigo").ToString(),
                        Nome = item.GetValue("Cheque.Categoria.Nome").ToString(),
                    },
                    Subcategoria = new entities.CategoriaFinanceira
                    {
                        ID = item.GetValue("Cheque.Subcategoria.ID").ToGuid(),
                        Codigo = item.GetValue("Cheque.Subcategoria.Codigo").ToString(),
                        Nome = item.GetValue("Cheque.Subcategoria.Nome").ToString(),
                        IndicadorDRE = item.GetValue("Cheque.Subcategoria.IndicadorDRE").ToEnumNullable<IndicadorDRE>()
                    },
                    ContaAnalitica = new entities.ContaContabil
                    {
                        ID = item.GetValue("Cheque.ContaAnalitica.ID").ToGuid(),
                        Codigo = item.GetValue("Cheque.ContaAnalitica.Codigo").ToString(),
                        Nome = item.GetValue("Cheque.ContaAnalitica.Nome").ToString()
                    },
                    RateioCentroCusto = new entities.RateioCentroCusto
                    {
                        ID = item.GetValue("Cheque.RateioCentroCusto.ID").ToGuid(),
                        Codigo = item.GetValue("Cheque.RateioCentroCusto.Codigo").ToString(),
                        Nome = item.GetValue("Cheque.RateioCentroCusto.Nome").ToString()
                    },
                    Emissao = item.GetValue("Cheque.Emissao").ToDateTime(),
                    Vencimento = item.GetValue("Cheque.Vencimento").ToDateTime(),
                    VencimentoOriginal = item.GetValue("Cheque.VencimentoOriginal").ToDateTime(),
                    ValorOriginal = item.GetValue("Cheque.ValorOriginal").ToDecimal(),
                    ValorEmAberto = item.GetValue("Cheque.ValorEmAberto").ToDecimal(),
                    ValorLiquidado = item.GetValue("Cheque.ValorLiquidado").ToDecimal(),
                    ValorAbatido = item.GetValue("Cheque.ValorAbatido").ToDecimal(),
                    Favorecido = item.GetValue("Cheque.Favorecido").ToString(),
                    Banco = new entities.Banco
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
                Valor = item.GetValue("Valor").ToDecimal(),
                Tipo = item.GetValue("Tipo").ToEnum<LiquidacaoChequeTipo>(LiquidacaoChequeTipo.Liquidacao),
                AlineaDevolucao = item.GetValue("AlineaDevolucao").ToString(),
                ContaLiquidacao = new entities.ContaContabil
                {
                    ID = item.GetValue("ContaLiquidacao.ID").ToGuid(),
                    Codigo = item.GetValue("ContaLiquidacao.Codigo").ToString(),
                    Nome = item.GetValue("ContaLiquidacao.Nome").ToString()
                },
                MovimentacaoConta = new entities.MovimentacaoConta
                {
                    ID = item.GetValue("MovimentacaoConta.ID").ToGuid(),
                    Codigo = item.GetValue("MovimentacaoConta.Codigo").ToString(),
                    Data = item.GetValue("MovimentacaoConta.Data").ToDateTime(),
                    IndicaConciliado = item.GetValue("MovimentacaoConta.IndicaConciliado").ToBoolean()
                },
                Observacoes = item.GetValue("Observacoes").ToString(),
                CriadoPor = new entities.Usuario
                {
                    ID = item.GetValue("CriadoPor.ID").ToGuid()
                },
                CriadoEm = item.GetValue("CriadoEm").ToDateTime(),
                ModificadoPor = new entities.Usuario
                {
                    ID = item.GetValue("ModificadoPor.ID").ToGuid()
                },
                ModificadoEm = item.GetValue("ModificadoEm").ToDateTime()
            }).ToList();

            // The list is materialised by ToList, so the row dictionaries are not read again after
            // this point.
            return entityList;
        }

        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Returns SQL text, not results, so GetAll and Count can share it. filtro adds equality
        /// and LIKE conditions, filtroDe adds inclusive "&gt;=" bounds, and filtroAte adds
        /// inclusive "&lt;=" bounds. Any null filter or null nested object adds nothing. Each
        /// condition starts with " and " so they can be joined in any order.
        /// </summary>
        public string QueryAll(
           ralmelio.entities.LiquidacaoChequeReceber filtro,
           ralmelio.entities.LiquidacaoChequeReceber filtroDe,
           ralmelio.entities.LiquidacaoChequeReceber filtroAte)
        {
            // Starts from the unfiltered base query, which is returned unchanged when no condition
            // is produced.
            string query = Query;

            // Stays empty when every filter is null or carries no values. The final check relies
            // on that to skip wrapping.
            string where = string.Empty;

            #region FILTRO

            if (filtro != null)
            {
                // IDs are compared as the quoted string form of the Guid, leaving the conversion
                // to the database.
                if (filtro.ID.ToHasValue()) where += string.Format(" and ID = '{0}'", filtro.ID);
                // The enum is cast to int because the stored code is numeric. The same cast is
                // used when saving the TypeCode column.
                if (filtro.Tipo.HasValue) where += string.Format(" and Tipo = '{0}'", (int)filtro.Tipo);
                // Observacoes gets a % on both sides, so it matches anywhere in the text. Most
                // Nome and Codigo fields below add only a trailing %, which makes them prefix
                // matches.
                if (filtro.Observacoes.ToHasValue()) where += @" and Observacoes like '%" + filtro.Observacoes.ToSqlWildcard() + "%'";

                if (filtro.Cheque != null)
                {
                    if (filtro.Cheque.ID.ToHasValue()) where += string.Format(" and [Cheque.ID] = '{0}'", filtro.Cheque.ID);
                    // Codigo and Favorecido add a trailing %, so "12" matches codes starting with
                    // "12".
                    if (filtro.Cheque.Codigo.ToHasValue()) where += @" and [Cheque.Codigo] like '" + filtro.Cheque.Codigo.ToSqlWildcard() + "%'";
                    if (filtro.Cheque.Favorecido.ToHasValue()) where += @" and [Cheque.Favorecido] like '" + filtro.Cheque.Favorecido.ToSqlWildcard() + "%'";
                    // Agencia, ContaCorrente and CMC7 add no % of their own, so the match depends
                    // only on the text ToSqlWildcard returns.
                    if (filtro.Cheque.Agencia.ToHasValue()) where += @" and [Cheque.Agencia] like '" + filtro.Cheque.Agencia.ToSqlWildcard() + "'";
                    if (filtro.Cheque.ContaCorrente.ToHasValue()) where += @" and [Cheque.ContaCorrente] like '" + filtro.Cheque.ContaCorrente.ToSqlWildcard() + "'";
                    if (filtro.Cheque.CMC7.ToHasValue()) where += @" and [Cheque.CMC7] like '" + filtro.Cheque.CMC7.ToSqlWildcard() + "'";
                    // The bool is formatted as 'True' or 'False'. SQL Server converts these
                    // strings when comparing against a bit column.
                    if (filtro.Cheque.IndicaCruzado.HasValue) where += string.Format(" and [Cheque.IndicaCruzado] = '{0}'", filtro.Cheque.IndicaCruzado.Value);

                    // Client conditions apply only when the filter's Cheque.Cliente is set.
                    // Empresa and Contato are checked independently of each other.
                    if (filtro.Cheque.Cliente != null)
                    {
                        if (filtro.Cheque.Cliente.Empresa != null)
                        {
                            if (filtro.Cheque.Cliente.Empresa.ID.ToHasValue()) where += string.Format(" and [Cheque.Cliente.Empresa.ID] = '{0}'", filtro.Cheque.Cliente.Empresa.ID);
                            if (filtro.Cheque.Cliente.Empresa.Codigo.ToHasValue()) where += @" and [Cheque.Cliente.Empresa.Codigo] like '" + filtro.Cheque.Cliente.Empresa.Codigo.ToSqlWildcard() + "'";
                            if (filtro.Cheque.Cliente.Empresa.Nome.ToHasValue()) where += @" and [Cheque.Cliente.Empresa.Nome] like '" + filtro.Cheque.Cliente.Empresa.Nome.ToSqlWildcard() + "%'";
                            if (filtro.Cheque.Cliente.Empresa.CNPJ.ToHasValue())
                            {
                                // Strips non-digits, parses the result as a number and re-masks
                                // it. This overwrites the caller's filter object. For example,
                                // "1222333000181" becomes "01.222.333/0001-81", restoring the
                                // leading zero. The IN list then accepts either the masked form or
                                // the 14-digit form "01222333000181". Input with no digits makes
                                // Convert.ToUInt64 throw FormatException.
                                filtro.Cheque.Cliente.Empresa.CNPJ = Convert.ToUInt64(Regex.Replace(filtro.Cheque.Cliente.Empresa.CNPJ, "[^\\d]", "")).ToString(@"00\.000\.000\/0000\-00");
                                where += @" and [Cheque.Cliente.Empresa.CNPJ] in ('" + filtro.Cheque.Cliente.Empresa.CNPJ + @"', '" + Regex.Replace(filtro.Cheque.Cliente.Empresa.CNPJ, "[^\\d]", "") + "')"; 
                            }
                        }

                        if (filtro.Cheque.Cliente.Contato != null)
                        {
                            if (filtro.Cheque.Cliente.Contato.ID.ToHasValue()) where += string.Format(" and [Cheque.Cliente.Contato.ID] = '{0}'", filtro.Cheque.Cliente.Contato.ID);
                            if (filtro.Cheque.Cliente.Contato.Codigo.ToHasValue()) where += @" and [Cheque.Cliente.Contato.Codigo] like '" + filtro.Cheque.Cliente.Contato.Codigo.ToSqlWildcard() + "'";
                            if (filtro.Cheque.Cliente.Contato.Nome.ToHasValue()) where += @" and [Cheque.Cliente.Contato.Nome] like '" + filtro.Cheque.Cliente.Contato.Nome.ToSqlWildcard() + "%'";
                            if (filtro.Cheque.Cliente.Contato.CPF.ToHasValue())
                            {
                                // Same normalisation with the CPF mask. For example,
                                // "123.456.789-09" becomes 12345678909 and is re-masked as
                                // "123.456.789-09". Stored values are then matched in masked or
                                // digits-only form. This also overwrites the caller's filter
                                // value.
                                filtro.Cheque.Cliente.Contato.CPF = Convert.ToUInt64(Regex.Replace(filtro.Cheque.Cliente.Contato.CPF, "[^\\d]", "")).ToString(@"000\.000\.000\-00");
                                where += @" and [Cheque.Cliente.Contato.CPF] in ('" + filtro.Cheque.Cliente.Contato.CPF + @"', '" + Regex.Replace(filtro.Cheque.Cliente.Contato.CPF, "[^\\d]", "") + "')";
                            }
                        }
                    }

                    // Bank filters follow the pattern ID equals, Codigo like without %, Nome like
                    // with a trailing %. Categoria, Subcategoria and RateioCentroCusto repeat it.
                    if (filtro.Cheque.Banco != null)
                    {
                        if (filtro.Cheque.Banco.ID.ToHasValue()) where += string.Format(" and [Cheque.Banco.ID] = '{0}'", filtro.Cheque.Banco.ID);
                        if (filtro.Cheque.Banco.Codigo.ToHasValue()) where += @" and [Cheque.Banco.Codigo] like '" + filtro.Cheque.Banco.Codigo.ToSqlWildcard() + "'";
                        if (filtro.Cheque.Banco.Nome.ToHasValue()) where += @" and [Cheque.Banco.Nome] like '" + filtro.Cheque.Banco.Nome.ToSqlWildcard() + "%'";
                    }

                    // Categoria and Subcategoria are separate view columns, so filtering one does
                    // not constrain the other.
                    if (filtro.Cheque.Categoria != null)
                    {
                        if (filtro.Cheque.Categoria.ID.ToHasValue()) where += string.Format(" and [Cheque.Categoria.ID] = '{0}'", filtro.Cheque.Categoria.ID);
                        if (filtro.Cheque.Categoria.Codigo.ToHasValue()) where += @" and [Cheque.Categoria.Codigo] like '" + filtro.Cheque.Categoria.Codigo.ToSqlWildcard() + "'";
                        if (filtro.Cheque.Categoria.Nome.ToHasValue()) where += @" and [Cheque.Categoria.Nome] like '" + filtro.Cheque.Categoria.Nome.ToSqlWildcard() + "%'";
                    }

                    // Subcategoria has IndicadorDRE in ConvertData, but it adds no condition here.
                    if (filtro.Cheque.Subcategoria != null)
                    {
                        if (filtro.Cheque.Subcategoria.ID.ToHasValue()) where += string.Format(" and [Cheque.Subcategoria.ID] = '{0}'", filtro.Cheque.Subcategoria.ID);
                        if (filtro.Cheque.Subcategoria.Codigo.ToHasValue()) where += @" and [Cheque.Subcategoria.Codigo] like '" + filtro.Cheque.Subcategoria.Codigo.ToSqlWildcard() + "'";
                        if (filtro.Cheque.Subcategoria.Nome.ToHasValue()) where += @" and [Cheque.Subcategoria.Nome] like '" + filtro.Cheque.Subcategoria.Nome.ToSqlWildcard() + "%'";
                    }

                    // Filters on the cost-centre allocation attached to the cheque.
                    if (filtro.Cheque.RateioCentroCusto != null)
                    {
                        if (filtro.Cheque.RateioCentroCusto.ID.ToHasValue()) where += string.Format(" and [Cheque.RateioCentroCusto.ID] = '{0}'", filtro.Cheque.RateioCentroCusto.ID);
                        if (filtro.Cheque.RateioCentroCusto.Codigo.ToHasValue()) where += @" and [Cheque.RateioCentroCusto.Codigo] like '" + filtro.Cheque.RateioCentroCusto.Codigo.ToSqlWildcard() + "'";
                        if (filtro.Cheque.RateioCentroCusto.Nome.ToHasValue()) where += @" and [Cheque.RateioCentroCusto.Nome] like '" + filtro.Cheque.RateioCentroCusto.Nome.ToSqlWildcard() + "%'";
                    }
                }

                // ContaLiquidacao sits on the settlement itself, not on the cheque, so it is
                // checked outside the Cheque block.
                if (filtro.ContaLiquidacao != null)
                {
                    if (filtro.ContaLiquidacao.ID.ToHasValue()) where += string.Format(" and [ContaLiquidacao.ID] = '{0}'", filtro.ContaLiquidacao.ID);
                    if (filtro.ContaLiquidacao.Codigo.ToHasValue()) where += @" and [ContaLiquidacao.Codigo] like '" + filtro.ContaLiquidacao.Codigo.ToSqlWildcard() + "'";
                    if (filtro.ContaLiquidacao.Nome.ToHasValue()) where += @" and [ContaLiquidacao.Nome] like '" + filtro.ContaLiquidacao.Nome.ToSqlWildcard() + "%'";
                }
            }
            #endregion
            #region FILTRO LIMITE INFERIOR

            // Lower bounds are inclusive. Combined with filtroAte on the same field, they form a
            // closed range.
            if (filtroDe != null)
            {
                if (filtroDe.Cheque != null)
                {
                    // Dates and amounts go through ToSqlString and are quoted, so the database
                    // converts the literal to the column's type.
                    if (filtroDe.Cheque.Vencimento != null)
                    {
                        where += " and [Cheque.Vencimento] >= '" + filtroDe.Cheque.Vencimento.ToSqlString() + "'";
                    }

                    if (filtroDe.Cheque.VencimentoOriginal != null)
                    {
                        where += " and [Cheque.VencimentoOriginal] >= '" + filtroDe.Cheque.VencimentoOriginal.ToSqlString() + "'";
                    }

                    if (filtroDe.Cheque.ValorOriginal != null)
                    {
                        where += " and [Cheque.ValorOriginal] >= '" + filtroDe.Cheque.ValorOriginal.ToSqlString() + "'";
                    }

                    if (filtroDe.Cheque.ValorEmAberto != null)
                    {
                        where += " and [Cheque.ValorEmAberto] >= '" + filtroDe.Cheque.ValorEmAberto.ToSqlString() + "'";
                    }

                    if (filtroDe.Cheque.ValorLiquidado != null)
                    {
                        where += " and [Cheque.ValorLiquidado] >= '" + filtroDe.Cheque.ValorLiquidado.ToSqlString() + "'";
                    }

                    if (filtroDe.Cheque.ValorAbatido != null)
                    {
                        where += " and [Cheque.ValorAbatido] >= '" + filtroDe.Cheque.ValorAbatido.ToSqlString() + "'";
                    }

                    // Codigo and CMC7 bounds compare strings under the column's collation, so "9"
                    // sorts after "10". Single quotes are doubled so the value stays inside the
                    // literal.
                    if (filtroDe.Cheque.Codigo.ToHasValue())
                    {
                        where += " and [Cheque.Codigo] >= '" + filtroDe.Cheque.Codigo.Replace("'", "''") + "'";
                    }

                    if (filtroDe.Cheque.CMC7.ToHasValue())
                    {
                        where += " and [Cheque.CMC7] >= '" + filtroDe.Cheque.CMC7.Replace("'", "''") + "'";
                    }
                }

                // Bounds on the settlement's own date, as distinct from the cheque's due dates
                // above.
                if (filtroDe.Data != null)
                {
                    where += " and [Data] >= '" + filtroDe.Data.ToSqlString() + "'";
                }

                // Bounds on the settled amount, as distinct from the cheque's original or open
                // amounts.
                if (filtroDe.Valor != null)
                {
                    where += " and [Valor] >= '" + filtroDe.Valor.ToSqlString() + "'";
                }
            }
            #endregion

            #region FILTRO LIMITE SUPERIOR

            // Mirrors the lower-bound block with inclusive "<=". For example, filtroDe.Valor = 100
            // and filtroAte.Valor = 200 keep rows whose Valor is between 100 and 200, both ends
            // included.
            if (filtroAte != null)
            {
                if (filtroAte.Cheque != null)
                {
                    // A date upper bound is compared in whatever form ToSqlString produces, so any
                    // time part it carries decides whether same-day rows fall inside.
                    if (filtroAte.Cheque.Vencimento != null)
                    {
                        where += " and [Cheque.Vencimento] <= '" + filtroAte.Cheque.Vencimento.ToSqlString() + "'";
                    }

                    if (filtroAte.Cheque.VencimentoOriginal != null)
                    {
                        where += " and [Cheque.VencimentoOriginal] <= '" + filtroAte.Cheque.VencimentoOriginal.ToSqlString() + "'";
                    }

                    if (filtroAte.Cheque.ValorOriginal != null)
                    {
                        where += " and [Cheque.ValorOriginal] <= '" + filtroAte.Cheque.ValorOriginal.ToSqlString() + "'";
                    }

                    if (filtroAte.Cheque.ValorEmAberto != null)
                    {
                        where += " and [Cheque.ValorEmAberto] <= '" + filtroAte.Cheque.ValorEmAberto.ToSqlString() + "'";
                    }

                    if (filtroAte.Cheque.ValorLiquidado != null)
                    {
                        where += " and [Cheque.ValorLiquidado] <= '" + filtroAte.Cheque.ValorLiquidado.ToSqlString() + "'";
                    }

                    if (filtroAte.Cheque.ValorAbatido != null)
                    {
                        where += " and [Cheque.ValorAbatido] <= '" + filtroAte.Cheque.ValorAbatido.ToSqlString() + "'";
                    }

                    // String upper bounds use the same ordering rules as the lower bounds.
                    if (filtroAte.Cheque.Codigo.ToHasValue())
                    {
                        where += " and [Cheque.Codigo] <= '" + filtroAte.Cheque.Codigo.Replace("'", "''") + "'";
                    }

                    if (filtroAte.Cheque.CMC7.ToHasValue())
                    {
                        where += " and [Cheque.CMC7] <= '" + filtroAte.Cheque.CMC7.Replace("'", "''") + "'";
                    }
                }

                // Upper bound on the settlement date.
                if (filtroAte.Data != null)
                {
                    where += " and [Data] <= '" + filtroAte.Data.ToSqlString() + "'";
                }

                // Upper bound on the settled amount.
                if (filtroAte.Valor != null)
                {
                    where += " and [Valor] <= '" + filtroAte.Valor.ToSqlString() + "'";
                }
            }

            #endregion

            // Substring(5) drops the first " and ". For example, " and ID = 'x' and Tipo = '2'"
            // becomes "ID = 'x' and Tipo = '2'". Wrapping the query as derived table sw lets the
            // dotted aliases be referenced in brackets.
            if (where.ToHasValue()) query = @"select * from (" + query + @") sw where " + where.Substring(5);

            return query;
        }

        /// <summary>
        /// Shorthand overload that applies no range bounds.
        /// </summary>
        public virtual List<ralmelio.entities.LiquidacaoChequeReceber> GetAll(ralmelio.entities.LiquidacaoChequeReceber filtro)
        {
            return GetAll(filtro, null as ralmelio.entities.LiquidacaoChequeReceber, null as ralmelio.entities.LiquidacaoChequeReceber);
        }

        /// <summary>
        /// Paged shorthand overload with no range bounds.
        /// </summary>
        public virtual List<ralmelio.entities.LiquidacaoChequeReceber> GetAll(ralmelio.entities.LiquidacaoChequeReceber filtro, string sortExpression, int skip, int take)
        {
            return GetAll(filtro, null as ralmelio.entities.LiquidacaoChequeReceber, null as ralmelio.entities.LiquidacaoChequeReceber, sortExpression, skip, take);
        }

        /// <summary>
        /// Count shorthand overload with no range bounds. It counts the same rows GetAll(filtro)
        /// returns.
        /// </summary>
        public virtual int Count(ralmelio.entities.LiquidacaoChequeReceber filtro)
        {
            return Count(filtro, null as ralmelio.entities.LiquidacaoChequeReceber, null as ralmelio.entities.LiquidacaoChequeReceber);
        }

        /// <summary>
        /// Builds the filtered query, runs it, and maps each returned row dictionary through
        /// ConvertData.
        /// </summary>
        public virtual List<ralmelio.entities.LiquidacaoChequeReceber> GetAll(
           ralmelio.entities.LiquidacaoChequeReceber filtro,
           ralmelio.entities.LiquidacaoChequeReceber filtroDe,
           ralmelio.entities.LiquidacaoChequeReceber filtroAte)
        {
            // The caller's CNPJ and CPF filter values may be rewritten in masked form during this
            // call.
            string query = QueryAll(filtro, filtroDe, filtroAte);

            List<Dictionary<string, object>> dictionary = Command.ExecuteReader(query);

            List<ralmelio.entities.LiquidacaoChequeReceber> entityList = ConvertData(dictionary);

            return entityList;
        }

        /// <summary>
        /// The query text carries no ORDER BY. Sorting and the skip/take window are passed to
        /// ExecuteReader, which applies them to this query.
        /// </summary>
        public virtual List<ralmelio.entities.LiquidacaoChequeReceber> GetAll(
           ralmelio.entities.LiquidacaoChequeReceber filtro,
           ralmelio.entities.LiquidacaoChequeReceber filtroDe,
           ralmelio.entities.LiquidacaoChequeReceber filtroAte,
           string sortExpression, int skip, int take)
        {
            // Uses the same filter text as Count, so a page and its total come from one
            // definition.
            string query = QueryAll(filtro, filtroDe, filtroAte);

            // skip and take are handed to ExecuteReader unchanged, so ExecuteReader decides what
            // out-of-range values do.
            List<Dictionary<string, object>> dictionary = Command.ExecuteReader(query, sortExpression, skip, take);

            List<ralmelio.entities.LiquidacaoChequeReceber> entityList = ConvertData(dictionary);

            return entityList;
        }

        /// <summary>
        /// Wraps the filtered query as derived table sc and counts its rows. This gives the total
        /// before any paging.
        /// </summary>
        public virtual int Count(
           ralmelio.entities.LiquidacaoChequeReceber filtro,
           ralmelio.entities.LiquidacaoChequeReceber filtroDe,
           ralmelio.entities.LiquidacaoChequeReceber filtroAte)
        {
            // Each call to QueryAll re-applies the document masks to the filter objects. A second
            // call reformats already-masked values to the same text.
            string query = @"select count(0) from (" + QueryAll(filtro, filtroDe, filtroAte) + @") sc";

            // The scalar result is converted with ToInt32 before being returned.
            int count = Command.ExecuteScalar(query).ToInt32();

            return count;
        }

        #endregion

        #region SAVE BUILDER

        /// <summary>
        /// Maps the entity onto the ARCheckPayment columns, which use English names unlike the view
        /// read by GetQuery.
        /// </summary>
        public override void BuildSaveCommand(ralmelio.entities.LiquidacaoChequeReceber entity)
        {
            // The base call runs first, and this.ChangeKind is read only after it. The fragment
            // kind and the Inclusion check below both depend on that value.
            base.BuildSaveCommand(entity);

            // Registers this table's fragment on the shared CommandBuilder, so this save joins
            // whatever else the builder already holds.
            TableCommandFragmentGenerator table = CommandBuilder.AddTableFragment(this.TableName, this.ChangeKind);

            // ID is the only column added with the extra true argument, and the WHERE clause below
            // uses the same value.
            table.DataQuery.AddColumnItem("ID", entity.ID, true);
            // A null Cheque leaves the ARCheckID column out of the command rather than writing it.
            // A present Cheque has its ID passed through ToNullIfEmpty.
            if ((object)entity.Cheque != null) table.DataQuery.AddColumnItem("ARCheckID", entity.Cheque.ID.ToNullIfEmpty());
            // Settlement date and amount are written as given, with no rounding or conversion
            // here.
            table.DataQuery.AddColumnItem("Date", entity.Data);
            table.DataQuery.AddColumnItem("Amount", entity.Valor);
            // The enum is stored as its int value, the same form QueryAll compares against.
            table.DataQuery.AddColumnItem("TypeCode", (int)entity.Tipo);
            // The returned-cheque reason code is stored in BouncedCode.
            table.DataQuery.AddColumnItem("BouncedCode", entity.AlineaDevolucao);
            table.DataQuery.AddColumnItem("Notes", entity.Observacoes);
            // Account and account-transaction links follow the same rule as Cheque: the column is
            // left out when the object is null.
            if ((object)entity.ContaLiquidacao != null) table.DataQuery.AddColumnItem("AccountID", entity.ContaLiquidacao.ID.ToNullIfEmpty());
            if ((object)entity.MovimentacaoConta != null) table.DataQuery.AddColumnItem("AccountTransactionID", entity.MovimentacaoConta.ID.ToNullIfEmpty());
            // The modifier is this instance's Credentials. The timestamp is the local
            // DateTime.Now, set again on every save.
            table.DataQuery.AddColumnItem("ModifiedByID", this.Credentials);
            table.DataQuery.AddColumnItem("ModifiedOn", DateTime.Now);

            // Creator columns are added only for an Inclusion save. Other change kinds leave the
            // stored creator and creation time untouched.
            if (this.ChangeKind == ralmelio.entities.ChangeKind.Inclusion)
            {
                table.DataQuery.AddColumnItem("CreatedByID", this.Credentials);
                table.DataQuery.AddColumnItem("CreatedOn", DateTime.Now);
            }

            // Targets the row whose ID equals the entity's ID, so the entity must carry its ID
            // before saving.
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }

        #endregion
    }
}
