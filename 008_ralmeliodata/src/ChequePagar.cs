/*
 * Reads, filters, counts, groups and saves cheque-payable records on top of the shared BaseObject
 * plumbing. GetQuery supplies the base SELECT, and ConvertData turns each returned row of dotted
 * column names into a nested entity graph. QueryAll wraps that base query with the conditions
 * built from a free-text key, an equality/like filter and optional lower and upper bound entities.
 * Every GetAll, Count and GroupAll overload runs that same filtered SQL through Command, so their
 * results agree. BuildSaveCommand adds one table fragment for the cheque and one per settlement
 * entry to the shared CommandBuilder.
 */
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace ralmelio.data
{
    /// <summary>
    /// Data-access object for entities.ChequePagar; it also holds a LiquidacaoChequePagar helper
    /// that is built from the same builder and provider properties.
    /// </summary>
    public class ChequePagar : BaseObject<entities.ChequePagar>
    {
        /// <summary>
        /// The builder and provider are passed to the base together with
        /// Classe.Default.ChequePagar. The helper is created afterwards from the CommandBuilder and
        /// SyncTaskProvider properties, so it receives whatever the base constructor stored there.
        /// </summary>
        public ChequePagar(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base(commandBuilder, syncTaskProvider, Classe.Default.ChequePagar)
        {
            LiquidacaoChequePagar = new LiquidacaoChequePagar(CommandBuilder, SyncTaskProvider);
        }

        /// <summary>
        /// Only the class descriptor reaches the base here. The helper is built from whatever
        /// CommandBuilder and SyncTaskProvider the base sets up on its own.
        /// </summary>
        public ChequePagar() : base(Classe.Default.ChequePagar)
        {
            LiquidacaoChequePagar = new LiquidacaoChequePagar(CommandBuilder, SyncTaskProvider);
        }

        /// <summary>
        /// Returns every column of CChequePagar. The inner join keeps only the rows whose ID
        /// appears in dbo.GetItem for the current Credentials value. The nolock hint reads without
        /// taking shared locks. The dotted column names this view exposes, such as
        /// [Fornecedor.Empresa.ID], are the keys that ConvertData and QueryAll rely on.
        /// </summary>
        protected override string GetQuery()
        {
            return $@"
                select a.*
                    from [CChequePagar] a (nolock)
                        join dbo.GetItem('{Credentials}') ai on a.ID = ai.ID
                    ";
        }

        /// <summary>
        /// Maps each row dictionary to one entity, keeping the input order. Each nested object
        /// (Fornecedor, Filial, Banco, Categoria and the rest) is always instantiated, even when
        /// its ID column is empty. Codigo, Nome and Descricao go through ?. so a null column value
        /// stays null.
        /// </summary>
        protected override List<entities.ChequePagar> ConvertData(List<Dictionary<string, dynamic>> data)
        {
            var list = data
                .Select(item =>
                    new entities.ChequePagar
                    {
                        ID = item.GetValue("ID").ToGuid(),
                        Codigo = item.GetValue("Codigo")?.ToString(),
                        Nome = item.GetValue("Nome")?.ToString(),
                        Descricao = item.GetValue("Descricao")?.ToString(),
                        Ativo = item.GetValue("Ativo").ToBoolean(),
                        CriadoEm = item.GetValue("CriadoEm").ToDateTime(),
                        CriadoPor = new entities.Usuario { ID = item.GetValue("CriadoPor.ID").ToGuid() },
                        ModificadoEm = item.GetValue("ModificadoEm").ToDateTime(),
                        ModificadoPor = new entities.Usuario { ID = item.GetValue("ModificadoPor.ID").ToGuid() },
                        ChaveExterna = item.GetValue("ChaveExterna").ToString(),
                        Fornecedor = new Fornecedor
                        {
                            Empresa = new entities.Empresa
                            {
                                ID = item.GetValue("Fornecedor.Empresa.ID").ToGuid(),
                                Codigo = item.GetValue("Fornecedor.Empresa.Codigo").ToString(),
                                Nome = item.GetValue("Fornecedor.Empresa.Nome").ToString(),
                                CNPJ = item.GetValue("Fornecedor.Empresa.CNPJ").ToString()
                            },
                            Contato = new entities.Contato
                            {
                                ID = item.GetValue("Fornecedor.Contato.ID").ToGuid(),
                                Codigo = item.GetValue("Fornecedor.Contato.Codigo").ToString(),
                                Nome = item.GetValue("Fornecedor.Contato.Nome").ToString(),
                                CPF = item.GetValue("Fornecedor.Contato.CPF").ToString()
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
                        Vencimento = item.GetValue("Vencimento").ToDateTime(),
                        VencimentoOriginal = item.GetValue("VencimentoOriginal").ToDateTime(),
                        ValorOriginal = item.GetValue("ValorOriginal").ToDecimal(),
                        ValorEmAberto = item.GetValue("ValorEmAberto").ToDecimal(),
                        ValorLiquidado = item.GetValue("ValorLiquidado").ToDecimal(),
                        ValorAbatido = item.GetValue("ValorAbatido").ToDecimal(),
                        Favorecido = item.GetValue("Favorecido").ToString(),
                        Agencia = item.GetValue("Agencia").ToString(),
                        ContaCorrente = item.GetValue("ContaCorrente").ToString(),
                        Numero = item.GetValue("Numero").ToString(),
                        CMC7 = item.GetValue("CMC7").ToString(),
                        Banco = new entities.Banco
                        {
                            ID = item.GetValue("Banco.ID").ToGuid(),
                            Codigo = item.GetValue("Banco.Codigo").ToString(),
                            Nome = item.GetValue("Banco.Nome").ToString()
                        },
                        IndicaCruzado = item.GetValue("IndicaCruzado").ToBoolean(),
                        Categoria = new entities.CategoriaFinanceira
                        {
                            ID = item.GetValue("Categoria.ID").ToGuid(),
                            Codigo = item.GetValue("Categoria.Codigo").ToString(),
                            Nome = item.GetValue("Categoria.Nome").ToString()
                        },
                        Subcategoria = new entities.CategoriaFinanceira
                        {
                            ID = item.GetValue("Subcategoria.ID").ToGuid(),
                            Codigo = item.GetValue("Subcategoria.Codigo").ToString(),
                            Nome = item.GetValue("Subcategoria.Nome").ToString(),
                            IndicadorDRE = item.GetValue("Subcategoria.IndicadorDRE").ToEnumNullable<IndicadorDRE>()
                        },
                        RateioCentroCusto = new entities.RateioCentroCusto
                        {
                            ID = item.GetValue("RateioCentroCusto.ID").ToGuid(),
                            Codigo = item.GetValue("RateioCentroCusto.Codigo").ToString(),
                            Nome = item.GetValue("RateioCentroCusto.Nome").ToString()
                        },
                        ContaAnalitica = new entities.ContaContabil
                        {
                            ID = item.GetValue("ContaAnalitica.ID").ToGuid(),
                            Codigo = item.GetValue("ContaAnalitica.Codigo").ToString(),
                            Nome = item.GetValue("ContaAnalitica.Nome").ToString()
                        },
                        MovimentacaoConta = new entities.MovimentacaoConta
                        {
                            ID = item.GetValue("MovimentacaoConta.ID").ToGuid(),
                            Codigo = item.GetValue("MovimentacaoConta.Codigo").ToString(),
                            Data = item.GetValue("MovimentacaoConta.Data").ToDateTime(),
                            IndicaConciliado = item.GetValue("MovimentacaoConta.IndicaConciliado").ToBoolean()

                        },
                        Origem = new entities.ObjetoGenerico
                        {
                            ID = item.GetValue("Origem.ID").ToGuid(),
                            Codigo = item.GetValue("Origem.Codigo").ToString(),
                            Nome = item.GetValue("Origem.Nome").ToString()
                        }
                    }
                ).ToList();

            return list;
        }

        /// <summary>
        /// Builds the WHERE text as a chain of fragments, each beginning with " and ". Matches from
        /// filtro use =, like, or like with a trailing %. filtroDe adds inclusive lower bounds
        /// (&gt;=) and filtroAte adds inclusive upper bounds (&lt;=). When no fragment is produced,
        /// the base query is returned unchanged.
        /// </summary>
        public string QueryAll(string chaves, entities.ChequePagar filtro, entities.ChequePagar filtroDe, entities.ChequePagar filtroAte)
        {
            var sql = Query;

            // Must start empty: the final step strips exactly the first five characters, assuming
            // the text begins with " and ".
            var where = string.Empty;

            // The free-text key is matched against Codigo, Nome and the four supplier fields
            // concatenated together. Each supplier field is coalesced to '' so that a row without
            // a supplier still yields a string to test.
            if (chaves.ToHasValue()) where += $" and (Codigo + Nome + coalesce([Fornecedor.Empresa.Nome], '') + coalesce([Fornecedor.Empresa.CNPJ], '') + coalesce([Fornecedor.Contato.Nome], '') + coalesce([Fornecedor.Contato.CPF], '')  like '{chaves.ToSqlSearchKey()}')";

            // BuildPartialWhereBase covers the fields shared with the base class. Its returned
            // text must follow the same leading " and " convention, or the Substring(5) at the end
            // would cut into a condition.
            if (filtro != null)
            {
                where += BuildPartialWhereBase(filtro);

                //Específicos

                if (filtro.Favorecido.ToHasValue()) where += $" and [Favorecido] like '{filtro.Favorecido.ToSqlWildcard()}%'";

                // Codes such as Agencia, ContaCorrente, Numero and CMC7 are compared with like and
                // no added %, so they match the whole value. Only the name-like fields (Favorecido
                // and the various Nome) get a trailing % and match as prefixes.
                if (filtro.Agencia.ToHasValue()) where += $" and [Agencia] like '{filtro.Agencia.ToSqlWildcard()}'";

                if (filtro.ContaCorrente.ToHasValue()) where += $" and [ContaCorrente] like '{filtro.ContaCorrente.ToSqlWildcard()}'";

                if (filtro.Numero.ToHasValue()) where += $" and [Numero] like '{filtro.Numero.ToSqlWildcard()}'";

                if (filtro.CMC7.ToHasValue()) where += $" and [CMC7] like '{filtro.CMC7.ToSqlWildcard()}'";

                // The Boolean is rendered as 'True' or 'False', which SQL Server converts
                // implicitly when comparing with a bit column.
                if (filtro.IndicaCruzado.HasValue) where += $" and [IndicaCruzado] = '{filtro.IndicaCruzado.Value}'";

                #region [ Fornecedor ]

                // The ?. makes this block a no-op when either Fornecedor or its Empresa is null.
                if (filtro.Fornecedor?.Empresa != null)
                {
                    if (filtro.Fornecedor.Empresa.ID.ToHasValue()) where += $" and [Fornecedor.Empresa.ID] = '{filtro.Fornecedor.Empresa.ID}'";
                    if (filtro.Fornecedor.Empresa.Codigo.ToHasValue()) where += $" and [Fornecedor.Empresa.Codigo] like '{filtro.Fornecedor.Empresa.Codigo.ToSqlWildcard()}'";
                    if (filtro.Fornecedor.Empresa.Nome.ToHasValue()) where += $" and [Fornecedor.Empresa.Nome] like '{filtro.Fornecedor.Empresa.Nome.ToSqlWildcard()}%'";
                    // CNPJ is normalized so that either storage format matches. Non-digits are
                    // stripped, the digits are parsed as UInt64, and the result is formatted with
                    // the 14-digit mask. For example, "1234567000190" becomes
                    // "01.234.567/0001-90", and the second IN value, re-stripped from the masked
                    // text, becomes "01234567000190". The caller's filtro is overwritten with the
                    // masked value. Input containing no digits makes Convert.ToUInt64 throw
                    // FormatException.
                    if (filtro.Fornecedor.Empresa.CNPJ.ToHasValue())
                    {
                        filtro.Fornecedor.Empresa.CNPJ = Convert.ToUInt64(Regex.Replace(filtro.Fornecedor.Empresa.CNPJ, "[^\\d]", "")).ToString(@"00\.000\.000\/0000\-00");

                        where += $" and [Fornecedor.Empresa.CNPJ] in ('{filtro.Fornecedor.Empresa.CNPJ}', '{Regex.Replace(filtro.Fornecedor.Empresa.CNPJ, "[^\\d]", "")}')";
                    }
                }

                // Same pattern as for Empresa, applied to the supplier's contact person.
                if (filtro.Fornecedor?.Contato != null)
                {
                    if (filtro.Fornecedor.Contato.ID.ToHasValue()) where += $" and [Fornecedor.Contato.ID] = '{filtro.Fornecedor.Contato.ID}'";
                    if (filtro.Fornecedor.Contato.Codigo.ToHasValue()) where += $" and [Fornecedor.Contato.Codigo] like '{filtro.Fornecedor.Contato.Codigo.ToSqlWildcard()}'";
                    if (filtro.Fornecedor.Contato.Nome.ToHasValue()) where += $" and [Fornecedor.Contato.Nome] like '{filtro.Fornecedor.Contato.Nome.ToSqlWildcard()}%'";
                    // CPF follows the same normalization with an 11-digit mask. For example,
                    // "123.456.789-09" becomes 12345678909 and is then formatted as
                    // "123.456.789-09". The IN list accepts both the masked value and
                    // "12345678909".
                    if (filtro.Fornecedor.Contato.CPF.ToHasValue())
                    {
                        filtro.Fornecedor.Contato.CPF = Convert.ToUInt64(Regex.Replace(filtro.Fornecedor.Contato.CPF, "[^\\d]", "")).ToString(@"000\.000\.000\-00");

                        where += $" and [Fornecedor.Contato.CPF] in ('{filtro.Fornecedor.Contato.CPF}', '{Regex.Replace(filtro.Fornecedor.Contato.CPF, "[^\\d]", "")}')";
                    }
                }

                #endregion

                #region [ Filial ]

                // Both CodigoLoja and the Empresa fields are filtered only when Filial.Empresa is
                // non-null. A filter that sets just Filial.CodigoLoja therefore adds no condition.
                // This block tests values with IsNullOrWhiteSpace and Guid.Empty rather than
                // ToHasValue.
                if (filtro.Filial?.Empresa != null)
                {
                    if (!string.IsNullOrWhiteSpace(filtro.Filial.CodigoLoja)) where += $" and [Filial.CodigoLoja] like '{filtro.Filial.CodigoLoja.ToSqlWildcard()}'";

                    if (filtro.Filial.Empresa.ID != Guid.Empty) where += $" and [Filial.Empresa.ID] = '{filtro.Filial.Empresa.ID}'";
                    if (!string.IsNullOrWhiteSpace(filtro.Filial.Empresa.Codigo)) where += $" and [Filial.Empresa.Codigo] like '{filtro.Filial.Empresa.Codigo.ToSqlWildcard()}'";
                    if (!string.IsNullOrWhiteSpace(filtro.Filial.Empresa.Nome)) where += $" and [Filial.Empresa.Nome] like '{filtro.Filial.Empresa.Nome.ToSqlWildcard()}%'";
                    if (!string.IsNullOrWhiteSpace(filtro.Filial.Empresa.CNPJ))
                    {
                        // Same CNPJ normalization as for the supplier, and it also rewrites the
                        // caller's value in place.
                        filtro.Filial.Empresa.CNPJ = Convert.ToUInt64(Regex.Replace(filtro.Filial.Empresa.CNPJ, "[^\\d]", "")).ToString(@"00\.000\.000\/0000\-00");

                        where += $" and [Filial.Empresa.CNPJ] in ('{filtro.Filial.Empresa.CNPJ}', '{Regex.Replace(filtro.Filial.Empresa.CNPJ, "[^\\d]", "")}')";
                    }
                }

                #endregion

                // Banco, Categoria, Subcategoria, RateioCentroCusto, ContaAnalitica and Origem all
                // follow the same three rules: exact match on ID, like on Codigo, and prefix like
                // on Nome.
                if (filtro.Banco != null)
                {
                    if (filtro.Banco.ID.ToHasValue()) where += $" and [Banco.ID] = '{filtro.Banco.ID}'";
                    if (filtro.Banco.Codigo.ToHasValue()) where += $" and [Banco.Codigo] like '{filtro.Banco.Codigo.ToSqlWildcard()}'";
                    if (filtro.Banco.Nome.ToHasValue()) where += $" and [Banco.Nome] like '{filtro.Banco.Nome.ToSqlWildcard()}%'";
                }

                if (filtro.Categoria != null)
                {
                    if (filtro.Categoria.ID.ToHasValue()) where += $" and [Categoria.ID] = '{filtro.Categoria.ID}'";
                    if (filtro.Categoria.Codigo.ToHasValue()) where += $" and [Categoria.Codigo] like '{filtro.Categoria.Codigo.ToSqlWildcard()}'";
                    if (filtro.Categoria.Nome.ToHasValue()) where += $" and [Categoria.Nome] like '{filtro.Categoria.Nome.ToSqlWildcard()}%'";
                }

                // Subcategoria is filtered by its own columns, independently of Categoria, so
                // setting both narrows the result by both.
                if (filtro.Subcategoria != null)
                {
                    if (filtro.Subcategoria.ID.ToHasValue()) where += $" and [Subcategoria.ID] = '{filtro.Subcategoria.ID}'";
                    if (filtro.Subcategoria.Codigo.ToHasValue()) where += $" and [Subcategoria.Codigo] like '{filtro.Subcategoria.Codigo.ToSqlWildcard()}'";
                    if (filtro.Subcategoria.Nome.ToHasValue()) where += $" and [Subcategoria.Nome] like '{filtro.Subcategoria.Nome.ToSqlWildcard()}%'";
                }

                if (filtro.RateioCentroCusto != null)
                {
                    if (filtro.RateioCentroCusto.ID.ToHasValue()) where += $" and [RateioCentroCusto.ID] = '{filtro.RateioCentroCusto.ID}'";
                    if (filtro.RateioCentroCusto.Codigo.ToHasValue()) where += $" and [RateioCentroCusto.Codigo] like '{filtro.RateioCentroCusto.Codigo.ToSqlWildcard()}'";
                    if (filtro.RateioCentroCusto.Nome.ToHasValue()) where += $" and [RateioCentroCusto.Nome] like '{filtro.RateioCentroCusto.Nome.ToSqlWildcard()}%'";
                }

                if (filtro.ContaAnalitica != null)
                {
                    if (filtro.ContaAnalitica.ID.ToHasValue()) where += $" and [ContaAnalitica.ID] = '{filtro.ContaAnalitica.ID}'";
                    if (filtro.ContaAnalitica.Codigo.ToHasValue()) where += $" and [ContaAnalitica.Codigo] like '{filtro.ContaAnalitica.Codigo.ToSqlWildcard()}'";
                    if (filtro.ContaAnalitica.Nome.ToHasValue()) where += $" and [ContaAnalitica.Nome] like '{filtro.ContaAnalitica.Nome.ToSqlWildcard()}%'";
                }

                if (filtro.Origem != null)
                {
                    if (filtro.Origem.ID.ToHasValue()) where += $" and [Origem.ID] = '{filtro.Origem.ID}'";
                    if (filtro.Origem.Codigo.ToHasValue()) where += $" and [Origem.Codigo] like '{filtro.Origem.Codigo.ToSqlWildcard()}'";
                    if (filtro.Origem.Nome.ToHasValue()) where += $" and [Origem.Nome] like '{filtro.Origem.Nome.ToSqlWildcard()}%'";
                }
            }

            // Inclusive lower bounds. Codigo and CMC7 are compared as strings after doubling
            // single quotes, for example A'1 becomes 'A''1'. String order then applies, so "10"
            // sorts before "9".
            if(filtroDe != null)
            {
                if (filtroDe.Vencimento.HasValue) { where += $" and [Vencimento] >= '{filtroDe.Vencimento.ToSqlString()}'"; }
                if (filtroDe.VencimentoOriginal.HasValue) { where += $" and [VencimentoOriginal] >= '{filtroDe.VencimentoOriginal.ToSqlString()}'"; }
                if (filtroDe.ValorOriginal.HasValue) { where += $" and [ValorOriginal] >= '{filtroDe.ValorOriginal.ToSqlString()}'"; }
                if (filtroDe.ValorEmAberto.HasValue) { where += $" and [ValorEmAberto] >= '{filtroDe.ValorEmAberto.ToSqlString()}'"; }
                if (filtroDe.ValorLiquidado.HasValue) { where += $" and [ValorLiquidado] >= '{filtroDe.ValorLiquidado.ToSqlString()}'"; }
                if (filtroDe.ValorAbatido.HasValue) { where += $" and [ValorAbatido] >= '{filtroDe.ValorAbatido.ToSqlString()}'"; }
                if (filtroDe.Codigo.ToHasValue()) { where += $" and [Codigo] >= '{filtroDe.Codigo.Replace("'", "''")}'"; }
                if (filtroDe.CMC7.ToHasValue()) { where += $" and [CMC7] >= '{filtroDe.CMC7.Replace("'", "''")}'"; }
            }

            // Inclusive upper bounds that pair with filtroDe to form closed ranges. For example,
            // ValorOriginal 100 in filtroDe and 500 in filtroAte keep only values from 100 to 500,
            // both ends included.
            if(filtroAte != null)
            {
                if (filtroAte.Vencimento.HasValue) { where += $" and [Vencimento] <= '{filtroAte.Vencimento.ToSqlString()}'"; }
                if (filtroAte.VencimentoOriginal.HasValue) { where += $" and [VencimentoOriginal] <= '{filtroAte.VencimentoOriginal.ToSqlString()}'"; }
                if (filtroAte.ValorOriginal.HasValue) { where += $" and [ValorOriginal] <= '{filtroAte.ValorOriginal.ToSqlString()}'"; }
                if (filtroAte.ValorEmAberto.HasValue) { where += $" and [ValorEmAberto] <= '{filtroAte.ValorEmAberto.ToSqlString()}'"; }
                if (filtroAte.ValorLiquidado.HasValue) { where += $" and [ValorLiquidado] <= '{filtroAte.ValorLiquidado.ToSqlString()}'"; }
                if (filtroAte.ValorAbatido.HasValue) { where += $" and [ValorAbatido] <= '{filtroAte.ValorAbatido.ToSqlString()}'"; }
                if (filtroAte.Codigo.ToHasValue()) { where += $" and [Codigo] <= '{filtroAte.Codigo.Replace("'", "''")}'"; }
                if (filtroAte.CMC7.ToHasValue()) { where += $" and [CMC7] <= '{filtroAte.CMC7.Replace("'", "''")}'"; }
            }

            // Strips the leading " and ": " and [Numero] like 'x' and [CMC7] like 'y'" becomes
            // "[Numero] like 'x' and [CMC7] like 'y'". Wrapping the base query in the subselect sw
            // lets the conditions refer to the dotted column aliases by name.
            if (where.ToHasValue()) sql = $"select * from ({sql}) sw where {where.Substring(5)}";

            return sql;
        }

        /// <summary>
        /// Convenience overload with no range bounds.
        /// </summary>
        public virtual List<entities.ChequePagar> GetAll(string chaves, entities.ChequePagar filtro) => GetAll(chaves, filtro, null, null);

        /// <summary>
        /// Passes sorting and paging through to the full overload, without range bounds.
        /// </summary>
        public virtual List<entities.ChequePagar> GetAll(string chaves, entities.ChequePagar filtro, string sortExpression, int skip, int take) => GetAll(chaves, filtro, null, null, sortExpression, skip, take);

        /// <summary>
        /// Counts the same rows GetAll(chaves, filtro) returns.
        /// </summary>
        public virtual int Count(string chaves, entities.ChequePagar filtro) => Count(chaves, filtro, null, null);

        /// <summary>
        /// Hands the filtered SQL, without range bounds, to the base GroupAll together with the
        /// expressions, groupings and ordering.
        /// </summary>
        public virtual List<Dictionary<string, dynamic>> GroupAll(string chaves, entities.ChequePagar filtro, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            var sql = QueryAll(chaves, filtro, null, null);

            var retorno = GroupAll(sql, expressoes, agrupamentos, ordem);

            return retorno;
        }

        /// <summary>
        /// Builds the SQL, executes it and maps the rows, in that order. No sorting or paging is
        /// applied.
        /// </summary>
        public virtual List<entities.ChequePagar> GetAll(string chaves, entities.ChequePagar filtro, entities.ChequePagar filtroDe, entities.ChequePagar filtroAte)
        {
            var sql = QueryAll(chaves, filtro, filtroDe, filtroAte);

            var data = Command.ExecuteReader(sql);

            var list = ConvertData(data);

            return list;
        }

        /// <summary>
        /// The SQL carries no ORDER BY of its own. Sorting and the skip/take window are left to the
        /// ExecuteReader overload that receives them.
        /// </summary>
        public virtual List<entities.ChequePagar> GetAll(string chaves, entities.ChequePagar filtro, entities.ChequePagar filtroDe, entities.ChequePagar filtroAte, string sortExpression, int skip, int take)
        {
            var sql = QueryAll(chaves, filtro, filtroDe, filtroAte);

            var data = Command.ExecuteReader(sql, sortExpression, skip, take);

            var list = ConvertData(data);

            return list;
        }

        /// <summary>
        /// Wraps the filtered query as subselect sc and counts it, so the total matches the unpaged
        /// GetAll with the same arguments. The scalar result is converted with ToInt32.
        /// </summary>
        public virtual int Count(string chaves, entities.ChequePagar filtro, entities.ChequePagar filtroDe, entities.ChequePagar filtroAte)
        {
            var sqlCount = $"select count(0) from ({QueryAll(chaves, filtro, filtroDe, filtroAte)}) sc";

            var count = Command.ExecuteScalar(sqlCount).ToInt32();

            return count;
        }

        /// <summary>
        /// Same as the shorter GroupAll, but also applies the filtroDe and filtroAte bounds.
        /// </summary>
        public virtual List<Dictionary<string, dynamic>> GroupAll(string chaves, entities.ChequePagar filtro, entities.ChequePagar filtroDe, entities.ChequePagar filtroAte, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            var sql = QueryAll(chaves, filtro, filtroDe, filtroAte);

            var retorno = GroupAll(sql, expressoes, agrupamentos, ordem);

            return retorno;
        }

        /// <summary>
        /// The base step runs first, so TableName and ChangeKind, read next, reflect whatever it
        /// set. Column names written here are the table's own names, not the dotted aliases read
        /// back by GetQuery.
        /// </summary>
        public override void BuildSaveCommand(entities.ChequePagar entity)
        {
            base.BuildSaveCommand(entity);

            var table = CommandBuilder.AddTableFragment(TableName, ChangeKind);

            table.DataQuery.AddColumnItem("ID", entity.ID, true);

            #region [ Seller ]

            // The Empresa ID takes priority. ToNullIfEmpty turns an empty ID into null so that ??
            // falls through to the Contato ID. For example, an empty Empresa ID and a Contato ID G
            // give SellerID = G. When both are missing, SellerID is left out of the command
            // entirely.
            var seller = entity.Fornecedor?.Empresa?.ID.ToNullIfEmpty() ?? entity.Fornecedor?.Contato?.ID.ToNullIfEmpty();

            if (seller != null) table.DataQuery.AddColumnItem("SellerID", seller.Value);

            #endregion

            #region [ BusinessUnit ]

            // Unlike SellerID, a present Filial.Empresa with an empty ID still writes the column,
            // as null.
            if (entity.Filial?.Empresa != null) table.DataQuery.AddColumnItem("BusinessUnitID", entity.Filial.Empresa.ID.ToNullIfEmpty());

            #endregion

            #region [ Origin ]

            if (entity.Origem != null) table.DataQuery.AddColumnItem("OriginID", entity.Origem.ID.ToNullIfEmpty());

            #endregion

            #region [ Payee ]

            // Payee, and the bank detail fields below, are written on every save, including when
            // they are null.
            table.DataQuery.AddColumnItem("Payee", entity.Favorecido);

            #endregion

            #region [ Bank ]

            // BankID is written only when Banco is set; an empty ID becomes null.
            if (entity.Banco != null) table.DataQuery.AddColumnItem("BankID", entity.Banco.ID.ToNullIfEmpty());

            table.DataQuery.AddColumnItem("AgencyCode", entity.Agencia);

            table.DataQuery.AddColumnItem("AccountCode", entity.ContaCorrente);

            table.DataQuery.AddColumnItem("Number", entity.Numero);

            table.DataQuery.AddColumnItem("CMC7", entity.CMC7);

            #endregion

            // A null IsCrossed is stored as false.
            table.DataQuery.AddColumnItem("IsCrossed", entity.IndicaCruzado.GetValueOrDefault());

            table.DataQuery.AddColumnItem("DateOfIssue", entity.Emissao);

            // The two due dates fall back to each other: if only Vencimento is D, both
            // OriginalDueDate and DueDate become D. Both are null only when neither is set.
            table.DataQuery.AddColumnItem("OriginalDueDate", entity.VencimentoOriginal ?? entity.Vencimento);

            table.DataQuery.AddColumnItem("DueDate", entity.Vencimento ?? entity.VencimentoOriginal);

            // Null amounts, here and in the next three columns, are stored as 0.
            table.DataQuery.AddColumnItem("Amount", entity.ValorOriginal.GetValueOrDefault());

            table.DataQuery.AddColumnItem("Outstanding", entity.ValorEmAberto.GetValueOrDefault());

            table.DataQuery.AddColumnItem("PaidAmount", entity.ValorLiquidado.GetValueOrDefault());

            table.DataQuery.AddColumnItem("RebateAmount", entity.ValorAbatido.GetValueOrDefault());

            // The financial category column takes the Subcategoria ID. Categoria itself is not
            // written.
            if (entity.Subcategoria != null) table.DataQuery.AddColumnItem("FinancialCategoryID", entity.Subcategoria.ID.ToNullIfEmpty());

            if (entity.RateioCentroCusto != null) table.DataQuery.AddColumnItem("CostCenterSplittingID", entity.RateioCentroCusto.ID.ToNullIfEmpty());

            if (entity.ContaAnalitica != null) table.DataQuery.AddColumnItem("AccountID", entity.ContaAnalitica.ID.ToNullIfEmpty());

            if (entity.MovimentacaoConta != null) table.DataQuery.AddColumnItem("AccountTransactionID", entity.MovimentacaoConta.ID.ToNullIfEmpty());

            // The ID condition targets this cheque's own row.
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

            // A null Liquidacoes adds no child fragments. Each entry present gets its own
            // APCheckPayment fragment, with its change kind decided individually.
            if (entity.Liquidacoes != null)
            {
                foreach (var e in entity.Liquidacoes)
                {
                    // Determines whether this entry is inserted or updated in APCheckPayment.
                    var kind = GetChangeKindFor("APCheckPayment", e);

                    var childTable = CommandBuilder.AddTableFragment("APCheckPayment", kind);

                    childTable.DataQuery.AddColumnItem("ID", e, true);

                    // Links the settlement row to its parent cheque.
                    childTable.DataQuery.AddColumnItem("APCheckID", entity.ID);

                    childTable.DataQuery.AddColumnItem("Date", e.Data);

                    childTable.DataQuery.AddColumnItem("Amount", e.Valor);

                    // The Tipo enum is stored as its integer value.
                    childTable.DataQuery.AddColumnItem("TypeCode", (Int32)e.Tipo);

                    childTable.DataQuery.AddColumnItem("BouncedCode", e.AlineaDevolucao);

                    childTable.DataQuery.AddColumnItem("Notes", e.Observacoes);

                    if (e.ContaLiquidacao != null) childTable.DataQuery.AddColumnItem("AccountID", e.ContaLiquidacao.ID.ToNullIfEmpty());

                    if (e.MovimentacaoConta != null) childTable.DataQuery.AddColumnItem("AccountTransactionID", e.MovimentacaoConta.ID.ToNullIfEmpty());

                    // Audit columns use the current Credentials and local time, stamped on every
                    // save of the entry.
                    childTable.DataQuery.AddColumnItem("ModifiedByID", Credentials);

                    childTable.DataQuery.AddColumnItem("ModifiedOn", DateTime.Now);

                    // Creation audit columns are set only on insert, so updates keep the original
                    // values. DateTime.Now is read separately here, so CreatedOn can differ
                    // slightly from ModifiedOn.
                    if (kind == ChangeKind.Insert)
                    {
                        childTable.DataQuery.AddColumnItem("CreatedByID", Credentials);

                        childTable.DataQuery.AddColumnItem("CreatedOn", DateTime.Now);
                    }

                    // The ID condition targets this settlement row.
                    childTable.DataQuery.AddWhereItem(new PairColumnValue("ID", e.ID), Conditional.Equal);
                }
            }
        }

        /// <summary>
        /// Holds the settlement helper created by the constructors; it is settable, so it can be
        /// replaced after construction.
        /// </summary>
        public LiquidacaoChequePagar LiquidacaoChequePagar { get; set; }
    }
}
