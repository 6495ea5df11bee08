/*
 * Reads and writes cheques receivable. A base select, limited by the caller's credentials, is
 * wrapped by QueryAll in an outer select whose where clause is built from a free-text key, a
 * filter object of equality and like conditions, and two objects holding inclusive lower and upper
 * bounds. Every GetAll, Count and GroupAll overload builds its SQL through QueryAll, then reads
 * the rows, counts them, or passes the query to the base grouping. GetAll turns each row
 * dictionary into an entity with ConvertData, reading flattened column names such as
 * Cliente.Empresa.ID into nested objects. Saving goes the other way: BuildSaveCommand adds a table
 * fragment with English column names to the shared CommandBuilder. It then asks the child
 * LiquidacaoChequeReceber object, built over that same CommandBuilder, to add its own fragment for
 * each settlement on the entity.
 */
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Text.RegularExpressions;

namespace ralmelio.data
{
    /// <summary>
    /// Supplies the cheque's base query, row mapping, filters and save columns on top of the
    /// generic base type, which receives Classe.Default.ChequeReceber.
    /// </summary>
    public class ChequeReceber : BaseObject<entities.ChequeReceber>
    {
        /// <summary>
        /// The child settlement object is created over the same CommandBuilder and SyncTaskProvider
        /// passed in here, so the fragments it adds during a save end up in the same builder as the
        /// cheque's own fragment.
        /// </summary>
        public ChequeReceber(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, Classe.Default.ChequeReceber)
        {
            LiquidacaoChequeReceber = new LiquidacaoChequeReceber(CommandBuilder, SyncTaskProvider);
        }

        /// <summary>
        /// Uses whatever CommandBuilder and SyncTaskProvider the base constructor sets up. The
        /// child is created after the base constructor has run, so it gets those same instances.
        /// </summary>
        public ChequeReceber()
            : base(Classe.Default.ChequeReceber)
        {
            LiquidacaoChequeReceber = new LiquidacaoChequeReceber(CommandBuilder, SyncTaskProvider);
        }

        /// <summary>
        /// The outer query reads this text as a derived table, so the bracketed, dotted names used
        /// by ConvertData and QueryAll must exist as columns of CChequeReceber. The join to
        /// dbo.GetItem keeps only rows whose ID that function returns for the interpolated
        /// Credentials. The nolock hint reads without taking shared locks, so uncommitted rows can
        /// appear in results.
        /// </summary>
        protected override string GetQuery()
        {
            return $@"
                select a.*
                    from [CChequeReceber] a (nolock)
                        join dbo.GetItem('{Credentials}') ai on a.ID = ai.ID
                    ";
        }

        /// <summary>
        /// Maps each row dictionary to one entity and keeps the row order. Every nested object is
        /// always created, even when its ID columns are null, so callers get non-null Cliente,
        /// Filial, Banco and similar members holding default values instead of null references.
        /// Only Codigo, Nome and Descricao use the null-conditional call, so a null column gives a
        /// null string for those three.
        /// </summary>
        protected override List<entities.ChequeReceber> ConvertData(List<Dictionary<string, object>> data)
        {
            // Dotted keys such as Cliente.Empresa.CNPJ are plain column names in the row
            // dictionary. The nesting comes only from how the initializers below place each value.
            var retorno = data.Select(item => new entities.ChequeReceber
                                                {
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
                                                                                    CNPJ = item.GetValue("Filial.Empresa.CNPJ").ToString(),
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
                                                                                IndicaConciliado = item.GetValue("MovimentacaoConta.IndicaConciliado").ToBoolean(),
	                                                                        },
	                                                Origem = new entities.ObjetoGenerico
		                                                            {
			                                                            ID = item.GetValue("Origem.ID").ToGuid(),
			                                                            Codigo = item.GetValue("Origem.Codigo").ToString(),
			                                                            Nome = item.GetValue("Origem.Nome").ToString()
		                                                            },
                                                })
                .ToList();
            return retorno;
        }

        /// <summary>
        /// Returns SQL text without running it. Because every reader in this class starts from it,
        /// a condition added here changes GetAll, Count and GroupAll together. With an empty key
        /// and all three filter objects null, no condition is added and Query comes back unchanged.
        /// </summary>
        public string QueryAll(string chaves, entities.ChequeReceber filtro, entities.ChequeReceber filtroDe, entities.ChequeReceber filtroAte)
        {
            // Wrapping is left to the end, when it is known whether any condition was added. With
            // none, the base query is returned as is, with no empty where.
            var retorno = Query;
            var where = string.Empty;

            // The key is matched against one concatenation of code, name, cheque number, and the
            // customer company's and contact's names and documents. Coalesce turns the nullable
            // parts into empty strings, so a missing contact does not make the whole concatenation
            // null and drop the row.
            if (chaves.ToHasValue())
                where += " and (Codigo + Nome + coalesce(Numero, '') + coalesce([Cliente.Empresa.Nome], '') + coalesce([Cliente.Empresa.CNPJ], '') + coalesce([Cliente.Contato.Nome], '') + coalesce([Cliente.Contato.CPF], '') "
                        + " like '" + chaves.ToSqlSearchKey() + "')";

            // Every fragment added below starts with " and ", and the final Substring(5) depends
            // on that. BuildPartialWhereBase's text is appended the same way, so it must also be
            // empty or start with " and ".
            if (filtro != default(entities.ChequeReceber))
            {
                where += BuildPartialWhereBase(filtro);
                // Favorecido gets a trailing "%", which makes it a prefix match. Agencia,
                // ContaCorrente, Numero and CMC7 get no trailing "%" here.
                if (filtro.Favorecido.ToHasValue())
                    where += " and [Favorecido] like '" + filtro.Favorecido.ToSqlWildcard() + "%'";
                if (filtro.Agencia.ToHasValue())
                    where += " and [Agencia] like '" + filtro.Agencia.ToSqlWildcard() + "'";
                if (filtro.ContaCorrente.ToHasValue())
                    where += " and [ContaCorrente] like '" + filtro.ContaCorrente.ToSqlWildcard() + "'";
                if (filtro.Numero.ToHasValue())
                    where += " and [Numero] like '" + filtro.Numero.ToSqlWildcard() + "'";
                if (filtro.CMC7.ToHasValue())
                    where += " and [CMC7] like '" + filtro.CMC7.ToSqlWildcard() + "'";
                // The bool is interpolated as 'True' or 'False'. SQL Server converts those strings
                // to 1 or 0 when comparing them with a bit column.
                if (filtro.IndicaCruzado.HasValue)
                    where += $" and [IndicaCruzado] = '{filtro.IndicaCruzado.Value}'";
                // The null-conditional chain yields null when filtro.Cliente is null, so this
                // block is skipped instead of throwing.
                if (filtro?.Cliente?.Empresa != default(entities.Empresa))
                {
                    // IDs are compared with "=", codes with like and no trailing "%", and names
                    // with like and a trailing "%". Each related object below repeats this
                    // pattern.
                    if (filtro.Cliente.Empresa.ID.ToHasValue())
                        where += $" and [Cliente.Empresa.ID] = '{filtro.Cliente.Empresa.ID}'";
                    if (filtro.Cliente.Empresa.Codigo.ToHasValue())
                        where += " and [Cliente.Empresa.Codigo] like '" + filtro.Cliente.Empresa.Codigo.ToSqlWildcard() + "'";
                    if (filtro.Cliente.Empresa.Nome.ToHasValue())
                        where += " and [Cliente.Empresa.Nome] like '" + filtro.Cliente.Empresa.Nome.ToSqlWildcard() + "%'";
                    if (filtro.Cliente.Empresa.CNPJ.ToHasValue())
                    {
                        // Normalizes the CNPJ: non-digits are stripped, the digits are parsed as
                        // UInt64 and reformatted with the mask, so "12345678000190" and
                        // "12.345.678/0001-90" both become "12.345.678/0001-90". Parsing drops
                        // leading zeros, and the zero placeholders put them back: "01234567000189"
                        // becomes "01.234.567/0001-89". The masked value is written back into the
                        // caller's filter object. The column is then matched against both the
                        // masked and the digits-only form. Input with no digits leaves an empty
                        // string, on which Convert.ToUInt64 throws FormatException.
                        filtro.Cliente.Empresa.CNPJ = Convert.ToUInt64(Regex.Replace(filtro.Cliente.Empresa.CNPJ, @"[^\d]", "")).ToString(@"00\.000\.000\/0000\-00");
                        where += " and [Cliente.Empresa.CNPJ] in ('" + filtro.Cliente.Empresa.CNPJ + "', '" + Regex.Replace(filtro.Cliente.Empresa.CNPJ, @"[^\d]", "") + "')";
                    }
                }
                // Contact filters follow the company ones and are skipped when Cliente or Contato
                // is null.
                if (filtro?.Cliente?.Contato != default(entities.Contato))
                {
                    if (filtro.Cliente.Contato.ID.ToHasValue())
                        where += $" and [Cliente.Contato.ID] = '{filtro.Cliente.Contato.ID}'";
                    if (filtro.Cliente.Contato.Codigo.ToHasValue())
                        where += " and [Cliente.Contato.Codigo] like '" + filtro.Cliente.Contato.Codigo.ToSqlWildcard() + "'";
                    if (filtro.Cliente.Contato.Nome.ToHasValue())
                        where += " and [Cliente.Contato.Nome] like '" + filtro.Cliente.Contato.Nome.ToSqlWildcard() + "%'";
                    if (filtro.Cliente.Contato.CPF.ToHasValue())
                    {
                        // Same normalization as the CNPJ, with the 11-digit CPF mask:
                        // "12345678909" becomes "123.456.789-09". Both that form and the
                        // digits-only form are matched, and the masked value replaces the caller's
                        // CPF.
                        filtro.Cliente.Contato.CPF = Convert.ToUInt64(Regex.Replace(filtro.Cliente.Contato.CPF, @"[^\d]", "")).ToString(@"000\.000\.000\-00");
                        where += " and [Cliente.Contato.CPF] in ('" + filtro.Cliente.Contato.CPF + "', '" + Regex.Replace(filtro.Cliente.Contato.CPF, @"[^\d]", "") + "')";
                    }
                }
                // The test is on Filial.Empresa, so when Empresa is null the CodigoLoja filter is
                // not applied either, even if CodigoLoja is set.
                if (filtro.Filial?.Empresa != default(entities.Empresa))
                {
                    if (!string.IsNullOrWhiteSpace(filtro.Filial.CodigoLoja))
                        where += " and [Filial.CodigoLoja] like '" + filtro.Filial.CodigoLoja.ToSqlWildcard() + "'";
                    // An empty Guid adds no condition, so a filter object built with only a
                    // company code or name does not also require an ID match.
                    if (filtro.Filial.Empresa.ID != Guid.Empty)
                        where += $" and [Filial.Empresa.ID] = '{filtro.Filial.Empresa.ID}'";
                    if (!string.IsNullOrWhiteSpace(filtro.Filial.Empresa.Codigo))
                        where += " and [Filial.Empresa.Codigo] like '" + filtro.Filial.Empresa.Codigo.ToSqlWildcard() + "'";
                    if (!string.IsNullOrWhiteSpace(filtro.Filial.Empresa.Nome))
                        where += " and [Filial.Empresa.Nome] like '" + filtro.Filial.Empresa.Nome.ToSqlWildcard() + "%'";
                    if (!string.IsNullOrWhiteSpace(filtro.Filial.Empresa.CNPJ))
                    {
                        // Same CNPJ normalization and two-form match as for the customer's
                        // company, and it also overwrites the caller's Filial.Empresa.CNPJ.
                        filtro.Filial.Empresa.CNPJ = Convert.ToUInt64(Regex.Replace(filtro.Filial.Empresa.CNPJ, @"[^\d]", "")).ToString(@"00\.000\.000\/0000\-00");
                        where += " and [Filial.Empresa.CNPJ] in ('" + filtro.Filial.Empresa.CNPJ + "', '" + Regex.Replace(filtro.Filial.Empresa.CNPJ, @"[^\d]", "") + "')";
                    }
                }
                // Banco, Categoria, Subcategoria, RateioCentroCusto, ContaAnalitica and Origem
                // each add conditions only when their object is non-null, using the same ID, code
                // and name-prefix columns under their own alias.
                if (filtro.Banco != default(entities.Banco))
                {
                    if (filtro.Banco.ID.ToHasValue())
                        where += $" and [Banco.ID] = '{filtro.Banco.ID}'";
                    if (filtro.Banco.Codigo.ToHasValue())
                        where += " and [Banco.Codigo] like '" + filtro.Banco.Codigo.ToSqlWildcard() + "'";
                    if (filtro.Banco.Nome.ToHasValue())
                        where += " and [Banco.Nome] like '" + filtro.Banco.Nome.ToSqlWildcard() + "%'";
                }
                if (filtro.Categoria != default(entities.CategoriaFinanceira))
                {
                    if (filtro.Categoria.ID.ToHasValue())
                        where += $" and [Categoria.ID] = '{filtro.Categoria.ID}'";
                    if (filtro.Categoria.Codigo.ToHasValue())
                        where += " and [Categoria.Codigo] like '" + filtro.Categoria.Codigo.ToSqlWildcard() + "'";
                    if (filtro.Categoria.Nome.ToHasValue())
                        where += " and [Categoria.Nome] like '" + filtro.Categoria.Nome.ToSqlWildcard() + "%'";
                }
                // Subcategoria is filtered by its own aliased columns, separate from Categoria, so
                // setting both requires a row to match both.
                if (filtro.Subcategoria != default(entities.CategoriaFinanceira))
                {
                    if (filtro.Subcategoria.ID.ToHasValue())
                        where += $" and [Subcategoria.ID] = '{filtro.Subcategoria.ID}'";
                    if (filtro.Subcategoria.Codigo.ToHasValue())
                        where += " and [Subcategoria.Codigo] like '" + filtro.Subcategoria.Codigo.ToSqlWildcard() + "'";
                    if (filtro.Subcategoria.Nome.ToHasValue())
                        where += " and [Subcategoria.Nome] like '" + filtro.Subcategoria.Nome.ToSqlWildcard() + "%'";
                }
                if (filtro.RateioCentroCusto != default(entities.RateioCentroCusto))
                {
                    if (filtro.RateioCentroCusto.ID.ToHasValue())
                        where += $" and [RateioCentroCusto.ID] = '{filtro.RateioCentroCusto.ID}'";
                    if (filtro.RateioCentroCusto.Codigo.ToHasValue())
                        where += " and [RateioCentroCusto.Codigo] like '" + filtro.RateioCentroCusto.Codigo.ToSqlWildcard() + "'";
                    if (filtro.RateioCentroCusto.Nome.ToHasValue())
                        where += " and [RateioCentroCusto.Nome] like '" + filtro.RateioCentroCusto.Nome.ToSqlWildcard() + "%'";
                }
                if (filtro.ContaAnalitica != default(entities.ContaContabil))
                {
                    if (filtro.ContaAnalitica.ID.ToHasValue())
                        where += $" and [ContaAnalitica.ID] = '{filtro.ContaAnalitica.ID}'";
                    if (filtro.ContaAnalitica.Codigo.ToHasValue())
                        where += " and [ContaAnalitica.Codigo] like '" + filtro.ContaAnalitica.Codigo.ToSqlWildcard() + "'";
                    if (filtro.ContaAnalitica.Nome.ToHasValue())
                        where += " and [ContaAnalitica.Nome] like '" + filtro.ContaAnalitica.Nome.ToSqlWildcard() + "%'";
                }
                // Origem is the last related object filtered. MovimentacaoConta is read by
                // ConvertData but adds no condition in this method.
                if (filtro.Origem != default(entities.ObjetoGenerico))
                {
                    if (filtro.Origem.ID.ToHasValue())
                        where += $" and [Origem.ID] = '{filtro.Origem.ID}'";
                    if (filtro.Origem.Codigo.ToHasValue())
                        where += " and [Origem.Codigo] like '" + filtro.Origem.Codigo.ToSqlWildcard() + "'";
                    if (filtro.Origem.Nome.ToHasValue())
                        where += " and [Origem.Nome] like '" + filtro.Origem.Nome.ToSqlWildcard() + "%'";
                }
            }
            // filtroDe supplies inclusive lower bounds: each member that has a value adds a ">="
            // condition, and members without one add nothing. Together with filtroAte on the same
            // member this gives a closed range. For example, Vencimento from the 1st to the 31st
            // keeps rows on both end days.
            if (filtroDe != default(entities.ChequeReceber))
            {
                if (filtroDe.Vencimento.HasValue)
                {
                    where += " and [Vencimento] >= '" + filtroDe.Vencimento.ToSqlString() + "'";
                }
                if (filtroDe.VencimentoOriginal.HasValue)
                {
                    where += " and [VencimentoOriginal] >= '" + filtroDe.VencimentoOriginal.ToSqlString() + "'";
                }
                if (filtroDe.ValorOriginal.HasValue)
                {
                    where += " and [ValorOriginal] >= '" + filtroDe.ValorOriginal.ToSqlString() + "'";
                }
                if (filtroDe.ValorEmAberto.HasValue)
                {
                    where += " and [ValorEmAberto] >= '" + filtroDe.ValorEmAberto.ToSqlString() + "'";
                }
                if (filtroDe.ValorLiquidado.HasValue)
                {
                    where += " and [ValorLiquidado] >= '" + filtroDe.ValorLiquidado.ToSqlString() + "'";
                }
                if (filtroDe.ValorAbatido.HasValue)
                {
                    where += " and [ValorAbatido] >= '" + filtroDe.ValorAbatido.ToSqlString() + "'";
                }
                // Codigo and CMC7 bounds compare strings, so the order follows the column's
                // collation and is not numeric: "100" sorts before "99". Single quotes are
                // doubled, so A'B becomes A''B inside the literal.
                if (filtroDe.Codigo.ToHasValue())
                {
                    where += " and [Codigo] >= '" + filtroDe.Codigo.Replace("'", "''") + "'";
                }
                if (filtroDe.CMC7.ToHasValue())
                {
                    where += " and [CMC7] >= '" + filtroDe.CMC7.Replace("'", "''") + "'";
                }
            }
            // filtroAte mirrors filtroDe with inclusive "<=" upper bounds. Either bound object may
            // be null on its own.
            if (filtroAte != default(entities.ChequeReceber))
            {
                if (filtroAte.Vencimento.HasValue)
                {
                    where += " and [Vencimento] <= '" + filtroAte.Vencimento.ToSqlString() + "'";
                }
                if (filtroAte.VencimentoOriginal.HasValue)
                {
                    where += " and [VencimentoOriginal] <= '" + filtroAte.VencimentoOriginal.ToSqlString() + "'";
                }
                if (filtroAte.ValorOriginal.HasValue)
                {
                    where += " and [ValorOriginal] <= '" + filtroAte.ValorOriginal.ToSqlString() + "'";
                }
                if (filtroAte.ValorEmAberto.HasValue)
                {
                    where += " and [ValorEmAberto] <= '" + filtroAte.ValorEmAberto.ToSqlString() + "'";
                }
                if (filtroAte.ValorLiquidado.HasValue)
                {
                    where += " and [ValorLiquidado] <= '" + filtroAte.ValorLiquidado.ToSqlString() + "'";
                }
                if (filtroAte.ValorAbatido.HasValue)
                {
                    where += " and [ValorAbatido] <= '" + filtroAte.ValorAbatido.ToSqlString() + "'";
                }
                // Same string comparison and quote doubling as the lower bound on Codigo.
                if (filtroAte.Codigo.ToHasValue())
                {
                    where += " and [Codigo] <= '" + filtroAte.Codigo.Replace("'", "''") + "'";
                }
                if (filtroAte.CMC7.ToHasValue())
                {
                    where += " and [CMC7] <= '" + filtroAte.CMC7.Replace("'", "''") + "'";
                }
            }

            // Substring(5) removes the leading " and " (space, a, n, d, space), so " and [Numero]
            // like '1'" becomes "[Numero] like '1'". The base query is wrapped as the derived
            // table sw, so the bracketed, dotted aliases can be filtered like ordinary columns.
            if (where.ToHasValue())
                retorno = "select * from (" + retorno + ") sw where " + where.Substring(5);
            return retorno;
        }

        /// <summary>
        /// Both bound objects are passed as null, so only the key and filtro apply.
        /// </summary>
        public virtual List<entities.ChequeReceber> GetAll(string chaves, entities.ChequeReceber filtro)
        {
            return GetAll(chaves, filtro, default(entities.ChequeReceber), default(entities.ChequeReceber));
        }

        /// <summary>
        /// Groups over the key and filtro only. expressoes, agrupamentos and ordem go unchanged to
        /// the base GroupAll along with the filtered query text.
        /// </summary>
        public virtual List<Dictionary<string, object>> GroupAll(string chaves, entities.ChequeReceber filtro, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            var query = QueryAll(chaves, filtro, default(entities.ChequeReceber), default(entities.ChequeReceber));
            var retorno = base.GroupAll(query, expressoes, agrupamentos, ordem);
            return retorno;
        }

        /// <summary>
        /// Paged variant without range bounds. sortExpression, skip and take are passed on to the
        /// paged overload with all four filters.
        /// </summary>
        public virtual List<entities.ChequeReceber> GetAll(string chaves, entities.ChequeReceber filtro, string sortExpression, int skip, int take)
        {
            return GetAll(chaves, filtro, default(entities.ChequeReceber), default(entities.ChequeReceber), sortExpression, skip, take);
        }

        /// <summary>
        /// Runs the filtered query as it is and maps every returned row. No paging or ordering is
        /// applied here.
        /// </summary>
        public virtual List<entities.ChequeReceber> GetAll(string chaves, entities.ChequeReceber filtro, entities.ChequeReceber filtroDe, entities.ChequeReceber filtroAte)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte);
            var data = Command.ExecuteReader(query);
            var retorno = ConvertData(data);
            return retorno;
        }

        /// <summary>
        /// Builds the same query text as the unpaged overload. Sorting and the skip/take window are
        /// handed to Command.ExecuteReader with it instead of being written into the SQL here.
        /// </summary>
        public virtual List<entities.ChequeReceber> GetAll(string chaves, entities.ChequeReceber filtro, entities.ChequeReceber filtroDe, entities.ChequeReceber filtroAte, string sortExpression, int skip, int take)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte);
            var data = Command.ExecuteReader(query, sortExpression, skip, take);
            var retorno = ConvertData(data);
            return retorno;
        }

        /// <summary>
        /// Counts using only the key and filtro, with both bound objects null.
        /// </summary>
        public virtual int Count(string chaves, entities.ChequeReceber filtro)
        {
            return Count(chaves, filtro, default(entities.ChequeReceber), default(entities.ChequeReceber));
        }

        /// <summary>
        /// Wraps the filtered query as the derived table sc and counts its rows. count(0) counts
        /// every row, because the constant is never null. The scalar result is converted with
        /// ToInt32.
        /// </summary>
        public virtual int Count(string chaves, entities.ChequeReceber filtro, entities.ChequeReceber filtroDe, entities.ChequeReceber filtroAte)
        {
            var query = "select count(0) from (" + QueryAll(chaves, filtro, filtroDe, filtroAte) + ") sc";
            var retorno = Command.ExecuteScalar(query).ToInt32();
            return retorno;
        }

        /// <summary>
        /// Same as the shorter GroupAll, but the range bounds are applied before grouping.
        /// </summary>
        public virtual List<Dictionary<string, object>> GroupAll(string chaves, entities.ChequeReceber filtro, entities.ChequeReceber filtroDe, entities.ChequeReceber filtroAte, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte);
            var retorno = base.GroupAll(query, expressoes, agrupamentos, ordem);
            return retorno;
        }

        /// <summary>
        /// Adds nothing to the base Save.
        /// </summary>
        public override entities.ChequeReceber Save(entities.ChequeReceber item)
        {
            return base.Save(item);
        }

        /// <summary>
        /// The base fragment is added first. This method then adds a fragment for TableName with
        /// the current ChangeKind and fills it with the cheque's columns, and finally adds one
        /// fragment per settlement. ID is marked as the primary key and is also the where item,
        /// which ties the fragment to this entity's row.
        /// </summary>
        public override void BuildSaveCommand(entities.ChequeReceber entity)
        {
            base.BuildSaveCommand(entity);
            var command = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            command.DataQuery.AddColumnItem("ID", entity.ID, isPrimaryKey: true);
            // Acrescentar manulamente as colunas do objeto a serem salvas
            var customerId = entity.Cliente?.Empresa?.ID.ToNullIfEmpty() ?? entity.Cliente?.Contato?.ID.ToNullIfEmpty();
            // CustomerID takes the client company's ID when that yields a value, otherwise the
            // contact's ID. With neither, the column is not added to the fragment at all.
            if (customerId.HasValue) command.DataQuery.AddColumnItem("CustomerID", customerId.Value);
            // Related IDs are added only when the related object exists. When it exists with an
            // empty ID, the value written is ToNullIfEmpty's result, not the raw Guid.
            if (entity.Filial?.Empresa != default(entities.Empresa)) command.DataQuery.AddColumnItem("BusinessUnitID", entity.Filial.Empresa.ID.ToNullIfEmpty());
            if (entity.Origem != default(entities.ObjetoGenerico)) command.DataQuery.AddColumnItem("OriginID", entity.Origem.ID.ToNullIfEmpty());
            command.DataQuery.AddColumnItem("Payee", entity.Favorecido);
            // The bank is stored by its code, not by its ID.
            if (entity.Banco != default(entities.Banco)) command.DataQuery.AddColumnItem("BankCode", entity.Banco.Codigo);
            command.DataQuery.AddColumnItem("AgencyCode", entity.Agencia);
            command.DataQuery.AddColumnItem("AccountCode", entity.ContaCorrente);
            command.DataQuery.AddColumnItem("Number", entity.Numero);
            command.DataQuery.AddColumnItem("CMC7", entity.CMC7);
            // An unset IndicaCruzado is saved as false.
            command.DataQuery.AddColumnItem("IsCrossed", entity.IndicaCruzado ?? default(bool));
            command.DataQuery.AddColumnItem("DateOfIssue", entity.Emissao);
            // Each due date falls back on the other. With only Vencimento set, both
            // OriginalDueDate and DueDate get that date. With only VencimentoOriginal set, both
            // get that one.
            command.DataQuery.AddColumnItem("OriginalDueDate", entity.VencimentoOriginal ?? entity.Vencimento);
            command.DataQuery.AddColumnItem("DueDate", entity.Vencimento ?? entity.VencimentoOriginal);
            // Unset amounts are saved as 0. For example, a cheque saved with only ValorOriginal =
            // 150 stores Amount 150 and Outstanding, PaidAmount and RebateAmount as 0.
            command.DataQuery.AddColumnItem("Amount", entity.ValorOriginal ?? default(decimal));
            command.DataQuery.AddColumnItem("Outstanding", entity.ValorEmAberto ?? default(decimal));
            command.DataQuery.AddColumnItem("PaidAmount", entity.ValorLiquidado ?? default(decimal));
            command.DataQuery.AddColumnItem("RebateAmount", entity.ValorAbatido ?? default(decimal));
            // FinancialCategoryID takes the subcategory's ID.
            if (entity.Subcategoria != default(entities.CategoriaFinanceira)) command.DataQuery.AddColumnItem("FinancialCategoryID", entity.Subcategoria.ID.ToNullIfEmpty());
            if (entity.RateioCentroCusto != default(entities.RateioCentroCusto)) command.DataQuery.AddColumnItem("CostCenterSplittingID", entity.RateioCentroCusto.ID.ToNullIfEmpty());
            if (entity.ContaAnalitica != default(entities.ContaContabil)) command.DataQuery.AddColumnItem("AccountID", entity.ContaAnalitica.ID.ToNullIfEmpty());
            // AccountTransactionID links the cheque to an account movement when a
            // MovimentacaoConta object is attached.
            if (entity.MovimentacaoConta != default(entities.MovimentacaoConta)) command.DataQuery.AddColumnItem("AccountTransactionID", entity.MovimentacaoConta.ID.ToNullIfEmpty());

            // Limits the statement to the row whose ID equals the entity's ID.
            command.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
            // A null Liquidacoes list is treated as empty, so no settlement fragments are added.
            // Each child is built after the cheque's own fragment has been added to the shared
            // CommandBuilder.
            foreach (var child in entity.Liquidacoes ?? new List<entities.LiquidacaoChequeReceber>())
            {
                LiquidacaoChequeReceber.BuildSaveCommand(child);
            }
        }

        /// <summary>
        /// Child data object for settlements. Both constructors set it over the same builder, and
        /// assigning another instance changes where BuildSaveCommand sends each settlement.
        /// </summary>
        public LiquidacaoChequeReceber LiquidacaoChequeReceber { get; set; }
    }
}
