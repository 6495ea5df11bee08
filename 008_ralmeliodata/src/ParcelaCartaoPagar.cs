/*
 * Loads, filters, counts, groups and saves payable card installments on top of BaseObject. Every
 * read goes through QueryAll. QueryAll takes the inherited base select and wraps it in an outer
 * select whose WHERE clause is built from a quick-search key, a filter object matched by equality
 * or LIKE, and two objects giving inclusive lower and upper bounds. The GetAll, Count and GroupAll
 * overloads run that SQL through Command or the base GroupAll, and GetAll converts each returned
 * row dictionary into an entity with ConvertData. Saving goes through BuildSaveCommand, which adds
 * one table fragment for the installment and one per settlement in Liquidacoes to the shared
 * CommandBuilder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio;
using ralmelio.entities;

namespace ralmelio.data
{

    /// <summary>
    /// Data-access class for entities.ParcelaCartaoPagar. Query, Command, CommandBuilder,
    /// Credentials, TableName and ChangeKind are not declared here and come from BaseObject. This
    /// class adds the installment's column mapping, its filters and its save columns.
    /// </summary>
    public class ParcelaCartaoPagar : BaseObject<entities.ParcelaCartaoPagar>
    {
        /// <summary>
        /// Inicializa uma instância de ParcelaCartaoPagar com informações de acesso
        /// </summary>
        public ParcelaCartaoPagar(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, Classe.Default.ParcelaCartaoPagar)
        {
            // Builds the settlement helper over this instance's CommandBuilder and
            // SyncTaskProvider. Both objects then hold the same builder reference, so commands the
            // helper builds sit in the same builder as this one's.
            LiquidacaoCartaoPagar = new LiquidacaoCartaoPagar(CommandBuilder, SyncTaskProvider);
        }

        /// <summary>
        /// Inicializa uma instância de ParcelaCartaoPagar
        /// </summary>
        public ParcelaCartaoPagar()
            : base(Classe.Default.ParcelaCartaoPagar)
        {
            // Same helper setup as the other constructor. Here CommandBuilder and SyncTaskProvider
            // hold whatever the base constructor that takes only the class descriptor leaves in
            // them, and the helper receives those same references.
            LiquidacaoCartaoPagar = new LiquidacaoCartaoPagar(CommandBuilder, SyncTaskProvider);
        }

        /// <summary>
        /// Retorna a consulta específica de ParcelaCartaoPagar ou null, se não existir
        /// </summary>
        protected override string GetQuery()
        {
            // The inner join with dbo.GetItem, called with the current Credentials formatted into
            // the text, limits rows to the IDs that function returns for those credentials. The
            // nolock hint reads without taking shared locks, so uncommitted rows can appear.
            // ConvertData and QueryAll refer to this select's columns by names such as
            // [Cartao.ID], so they must stay in step with what it returns.
            return string.Format(@"
                select a.*
                    from [CParcelaCartaoPagar] a (nolock)
                        join dbo.GetItem('{0}') ai on a.ID = ai.ID
                    ", Credentials);
        }

        /// <summary>
        /// Recupera os dados de origem e converte para uma lista de ParcelaCartaoPagar
        /// </summary>
        protected override List<entities.ParcelaCartaoPagar> ConvertData(List<Dictionary<string, object>> data)
        {
            // Maps each row dictionary, keyed by dotted column paths such as
            // Cartao.Fornecedor.Empresa.ID, into a nested entity graph. Every nested object is
            // created even when its ID column is empty. Keys read with the Dictionary indexer
            // throw KeyNotFoundException if the column is missing from the row. The Cartao.Filial,
            // Cartao.Origem and Subcategoria.IndicadorDRE values go through GetValue instead.
            // ContaAnalitica.Codigo and Nome use ?. so a null reference stays null instead of
            // having ToString called on it. Liquidacoes is not filled here.
            var result = data.Select((item) => new entities.ParcelaCartaoPagar
            {
                ID = item["ID"].ToGuid(),
                Codigo = item["Codigo"].ToString(),
                Nome = item["Nome"].ToString(),
                Descricao = item["Descricao"].ToString(),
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
                Cartao = new entities.CartaoPagar
                {
                    ID = item["Cartao.ID"].ToGuid(),
                    Codigo = item["Cartao.Codigo"].ToString(),
                    Ativo = item["Cartao.Ativo"].ToBoolean(),
                    Fornecedor = new entities.Fornecedor
                    {
                        Empresa = new entities.Empresa
                        {
                            ID = item["Cartao.Fornecedor.Empresa.ID"].ToGuid(),
                            Codigo = item["Cartao.Fornecedor.Empresa.Codigo"].ToString(),
                            Nome = item["Cartao.Fornecedor.Empresa.Nome"].ToString(),
                            CNPJ = item["Cartao.Fornecedor.Empresa.CNPJ"].ToString()
                        },
                        Contato = new entities.Contato
                        {
                            ID = item["Cartao.Fornecedor.Contato.ID"].ToGuid(),
                            Codigo = item["Cartao.Fornecedor.Contato.Codigo"].ToString(),
                            Nome = item["Cartao.Fornecedor.Contato.Nome"].ToString(),
                            CPF = item["Cartao.Fornecedor.Contato.CPF"].ToString()
                        }
                    },
                    Filial = new entities.Filial
                    {
                        CodigoLoja = item.GetValue("Cartao.Filial.CodigoLoja").ToString(),
                        Empresa = new entities.Empresa
                        {
                            ID = item.GetValue("Cartao.Filial.Empresa.ID").ToGuid(),
                            Codigo = item.GetValue("Cartao.Filial.Empresa.Codigo").ToString(),
                            Nome = item.GetValue("Cartao.Filial.Empresa.Nome").ToString(),
                            CNPJ = item.GetValue("Cartao.Filial.Empresa.CNPJ").ToString()
                        }
                    },
                    Emissao = item["Cartao.Emissao"].ToDateTime(),
                    ValorOriginal = item["Cartao.ValorOriginal"].ToDecimal(0),
                    ValorEmAberto = item["Cartao.ValorEmAberto"].ToDecimal(0),
                    ValorLiquidado = item["Cartao.ValorLiquidado"].ToDecimal(0),
                    ValorAbatido = item["Cartao.ValorAbatido"].ToDecimal(0),
                    NumeroParcelas = item["Cartao.NumeroParcelas"].ToInt32(0),
                    NumeroCartaoParcial = item["Cartao.NumeroCartaoParcial"].ToString(),
                    CodigoAutorizacao = item["Cartao.CodigoAutorizacao"].ToString(),
                    CodigoTrancacao = item["Cartao.CodigoTrancacao"].ToString(),
                    Bandeira = new entities.BandeiraCartao
                    {
                        ID = item["Cartao.Bandeira.ID"].ToGuid(),
                        Codigo = item["Cartao.Bandeira.Codigo"].ToString(),
                        Nome = item["Cartao.Bandeira.Nome"].ToString()
                    },
                    Origem = new entities.ObjetoGenerico
                    {
                        ID = item.GetValue("Cartao.Origem.ID").ToGuid(),
                        Codigo = item.GetValue("Cartao.Origem.Codigo").ToString(),
                        Nome = item.GetValue("Cartao.Origem.Nome").ToString()
                    }
                },
                Categoria = new entities.CategoriaFinanceira
                {
                    ID = item["Categoria.ID"].ToGuid(),
                    Codigo = item["Categoria.Codigo"].ToString(),
                    Nome = item["Categoria.Nome"].ToString()
                },
                Subcategoria = new entities.CategoriaFinanceira
                {
                    ID = item["Subcategoria.ID"].ToGuid(),
                    Codigo = item["Subcategoria.Codigo"].ToString(),
                    Nome = item["Subcategoria.Nome"].ToString(),
                    IndicadorDRE = item.GetValue("Subcategoria.IndicadorDRE").ToEnumNullable<entities.IndicadorDRE>()
                },
                RateioCentroCusto = new entities.RateioCentroCusto
                {
                    ID = item["RateioCentroCusto.ID"].ToGuid(),
                    Codigo = item["RateioCentroCusto.Codigo"].ToString(),
                    Nome = item["RateioCentroCusto.Nome"].ToString()
                },
                Vencimento = item["Vencimento"].ToDateTime(),
                VencimentoOriginal = item["VencimentoOriginal"].ToDateTime(),
                ValorOriginal = item["ValorOriginal"].ToDecimal(0),
                ValorEmAberto = item["ValorEmAberto"].ToDecimal(0),
                ValorLiquidado = item["ValorLiquidado"].ToDecimal(0),
                ValorAbatido = item["ValorAbatido"].ToDecimal(0),
                MovimentacaoConta = new entities.MovimentacaoConta
                {
                    ID = item["MovimentacaoConta.ID"].ToGuid(),
                    Codigo = item["MovimentacaoConta.Codigo"].ToString(),
                    Data = item["MovimentacaoConta.Data"].ToDateTime(),
                    IndicaConciliado = item["MovimentacaoConta.IndicaConciliado"].ToBoolean()
                },
                ContaAnalitica = new entities.ContaContabil
                {
                    ID = item["ContaAnalitica.ID"].ToGuid(),
                    Codigo = item["ContaAnalitica.Codigo"]?.ToString(),
                    Nome = item["ContaAnalitica.Nome"]?.ToString()
                },
                IndicaConciliado = item["IndicaConciliado"].ToBoolean()
            }).ToList();

            return result;
        }
        
        /// <summary>
        /// Retorna a consulta geral da classe com os filtros informados
        /// </summary>
        public string QueryAll(string chaves, entities.ParcelaCartaoPagar filtro, entities.ParcelaCartaoPagar filtroDe, entities.ParcelaCartaoPagar filtroAte)
        {
            // Starts from the inherited base select. Each clause below is appended to where with a
            // leading " and ", which the wrapping step at the end strips.
            var query = Query;

            // Parâmetro genérico (chave quick search)
            var where = string.Empty;
            // The quick-search key is matched with LIKE against one concatenation of Codigo, Nome
            // and the supplier company and contact columns, using the pattern ToSqlSearchKey
            // builds from chaves. The coalesce calls turn a missing supplier part into an empty
            // string so it does not make the whole concatenation null.
            if (chaves.ToHasValue())
                where += @" and (Codigo + Nome + coalesce([Cartao.Fornecedor.Empresa.Nome], '') + coalesce([Cartao.Fornecedor.Empresa.CNPJ], '') + coalesce([Cartao.Fornecedor.Contato.Nome], '') + coalesce([Cartao.Fornecedor.Contato.CNPJ], '')  like '" + chaves.ToSqlSearchKey() + "')";

            // Propriedades simples (utiliza o filtro)
            if (filtro != null)
            {
                where += this.BuildPartialWhereBase(filtro);

                // Each nested block runs only when that navigation object is set on the filter,
                // and each property inside adds a clause only when it has a value, so an empty
                // filter object adds nothing. IDs compare with =, codes with LIKE on the
                // ToSqlWildcard form, and names with that form plus a trailing % for a prefix
                // match.
                if (filtro.Cartao != null)
                {
                    if (filtro.Cartao.ID.ToHasValue()) where += string.Format(" and [Cartao.ID] = '{0}'", filtro.Cartao.ID);
                    if (filtro.Cartao.Codigo.ToHasValue()) where += " and [Cartao.Codigo] like '" + filtro.Cartao.Codigo.ToSqlWildcard() + "'";
                    // string.Format on a bool writes True or False, and that text goes into the
                    // quoted literal compared with [Cartao.Ativo].
                    if (filtro.Cartao.Ativo != null) where += string.Format(" and [Cartao.Ativo] = '{0}'", filtro.Cartao.Ativo.Value);
                    if (filtro.Cartao.CodigoAutorizacao.ToHasValue()) where += " and [Cartao.CodigoAutorizacao] like '" + filtro.Cartao.CodigoAutorizacao.ToSqlWildcard() + "'";
                    if (filtro.Cartao.CodigoTrancacao.ToHasValue()) where += " and [Cartao.CodigoTrancacao] like '" + filtro.Cartao.CodigoTrancacao.ToSqlWildcard() + "'";
                    if (filtro.Cartao.NumeroCartaoParcial.ToHasValue()) where += " and [Cartao.NumeroCartaoParcial] like '" + filtro.Cartao.NumeroCartaoParcial.ToSqlWildcard() + "'";
                    
                    // The ?. on Fornecedor lets a filter that has Cartao set but no supplier skip
                    // both supplier blocks.
                    if (filtro.Cartao.Fornecedor?.Empresa != null)
                    {
                        if (filtro.Cartao.Fornecedor.Empresa.ID.ToHasValue()) where += string.Format(" and [Cartao.Fornecedor.Empresa.ID] = '{0}'", filtro.Cartao.Fornecedor.Empresa.ID);
                        if (filtro.Cartao.Fornecedor.Empresa.Codigo.ToHasValue()) where += " and [Cartao.Fornecedor.Empresa.Codigo] like '" + filtro.Cartao.Fornecedor.Empresa.Codigo.ToSqlWildcard() + "'";
                        if (filtro.Cartao.Fornecedor.Empresa.Nome.ToHasValue()) where += " and [Cartao.Fornecedor.Empresa.Nome] like '" + filtro.Cartao.Fornecedor.Empresa.Nome.ToSqlWildcard() + "%'";
                        if (filtro.Cartao.Fornecedor.Empresa.CNPJ.ToHasValue())
                        {
                            // Normalizes the CNPJ by stripping non-digits, parsing the digits as
                            // an unsigned 64-bit number and reformatting them with the mask. For
                            // example, "01234567000190" parses to 1234567000190 and formats as
                            // "01.234.567/0001-90", because the zeros in the mask pad the leading
                            // zero back. The IN list then matches either the masked text or its
                            // digits-only form "01234567000190". Input with no digits leaves an
                            // empty string, which Convert.ToUInt64 rejects with FormatException.
                            // The masked value is also written back into the caller's filter
                            // object.
                            filtro.Cartao.Fornecedor.Empresa.CNPJ = Convert.ToUInt64(System.Text.RegularExpressions.Regex.Replace(filtro.Cartao.Fornecedor.Empresa.CNPJ, @"[^\d]", "")).ToString(@"00\.000\.000\/0000\-00");
                            where += " and [Cartao.Fornecedor.Empresa.CNPJ] in ('" + filtro.Cartao.Fornecedor.Empresa.CNPJ + "', '" + System.Text.RegularExpressions.Regex.Replace(filtro.Cartao.Fornecedor.Empresa.CNPJ, @"[^\d]", "") + "')";
                        }
                    }

                    if (filtro.Cartao.Fornecedor?.Contato != null)
                    {
                        if (filtro.Cartao.Fornecedor.Contato.ID.ToHasValue()) where += string.Format(" and [Cartao.Fornecedor.Contato.ID] = '{0}'", filtro.Cartao.Fornecedor.Contato.ID);
                        if (filtro.Cartao.Fornecedor.Contato.Codigo.ToHasValue()) where += " and [Cartao.Fornecedor.Contato.Codigo] like '" + filtro.Cartao.Fornecedor.Contato.Codigo.ToSqlWildcard() + "'";
                        if (filtro.Cartao.Fornecedor.Contato.Nome.ToHasValue()) where += " and [Cartao.Fornecedor.Contato.Nome] like '" + filtro.Cartao.Fornecedor.Contato.Nome.ToSqlWildcard() + "%'";
                        if (filtro.Cartao.Fornecedor.Contato.CPF.ToHasValue())
                        {
                            // Same normalization with the CPF mask. "123.456.789-09" gives the
                            // digits 12345678909, and the mask reproduces "123.456.789-09". The
                            // clause matches either the masked or the digits-only form, the filter
                            // object is overwritten with the masked value, and input with no
                            // digits throws FormatException.
                            filtro.Cartao.Fornecedor.Contato.CPF = Convert.ToUInt64(System.Text.RegularExpressions.Regex.Replace(filtro.Cartao.Fornecedor.Contato.CPF, @"[^\d]", "")).ToString(@"000\.000\.000\-00");
                            where += " and [Cartao.Fornecedor.Contato.CPF] in ('" + filtro.Cartao.Fornecedor.Contato.CPF + "', '" + System.Text.RegularExpressions.Regex.Replace(filtro.Cartao.Fornecedor.Contato.CPF, @"[^\d]", "") + "')";
                        }
                    }

                    // This block tests values with string.IsNullOrWhiteSpace and a Guid.Empty
                    // comparison rather than ToHasValue. It is entered only when Filial.Empresa is
                    // set, so a CodigoLoja on a Filial with no Empresa adds no clause.
                    if (filtro.Cartao.Filial?.Empresa != null)
                    {
                        if (!string.IsNullOrWhiteSpace(filtro.Cartao.Filial.CodigoLoja)) where += " and [Cartao.Filial.CodigoLoja] like '" + filtro.Cartao.Filial.CodigoLoja.ToSqlWildcard() + "'";
                        if (filtro.Cartao.Filial.Empresa.ID != Guid.Empty) where += string.Format(" and [Cartao.Filial.Empresa.ID] = '{0}'", filtro.Cartao.Filial.Empresa.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.Cartao.Filial.Empresa.Codigo)) where += " and [Cartao.Filial.Empresa.Codigo] like '" + filtro.Cartao.Filial.Empresa.Codigo.ToSqlWildcard() + "'";
                        if (!string.IsNullOrWhiteSpace(filtro.Cartao.Filial.Empresa.Nome)) where += " and [Cartao.Filial.Empresa.Nome] like '" + filtro.Cartao.Filial.Empresa.Nome.ToSqlWildcard() + "%'";
                        if (!string.IsNullOrWhiteSpace(filtro.Cartao.Filial.Empresa.CNPJ))
                        {
                            // Same CNPJ normalization as for the supplier company, written back
                            // into Filial.Empresa.CNPJ, with the same FormatException when no
                            // digits remain.
                            filtro.Cartao.Filial.Empresa.CNPJ = Convert.ToUInt64(System.Text.RegularExpressions.Regex.Replace(filtro.Cartao.Filial.Empresa.CNPJ, @"[^\d]", "")).ToString(@"00\.000\.000\/0000\-00");
                            where += " and [Cartao.Filial.Empresa.CNPJ] in ('" + filtro.Cartao.Filial.Empresa.CNPJ + "', '" + System.Text.RegularExpressions.Regex.Replace(filtro.Cartao.Filial.Empresa.CNPJ, @"[^\d]", "") + "')";
                        }
                    }

                    // Bandeira, and Origem below, follow the same three rules: ID by equality,
                    // Codigo by LIKE, and Nome by prefix LIKE.
                    if (filtro.Cartao.Bandeira != null)
                    {
                        if (filtro.Cartao.Bandeira.ID.ToHasValue()) where += string.Format(" and [Cartao.Bandeira.ID] = '{0}'", filtro.Cartao.Bandeira.ID);
                        if (filtro.Cartao.Bandeira.Codigo.ToHasValue()) where += " and [Cartao.Bandeira.Codigo] like '" + filtro.Cartao.Bandeira.Codigo.ToSqlWildcard() + "'";
                        if (filtro.Cartao.Bandeira.Nome.ToHasValue()) where += " and [Cartao.Bandeira.Nome] like '" + filtro.Cartao.Bandeira.Nome.ToSqlWildcard() + "%'";
                    }

                    if (filtro.Cartao.Origem != null)
                    {
                        if (filtro.Cartao.Origem.ID.ToHasValue()) where += string.Format(" and [Cartao.Origem.ID] = '{0}'", filtro.Cartao.Origem.ID);
                        if (filtro.Cartao.Origem.Codigo.ToHasValue()) where += " and [Cartao.Origem.Codigo] like '" + filtro.Cartao.Origem.Codigo.ToSqlWildcard() + "'";
                        if (filtro.Cartao.Origem.Nome.ToHasValue()) where += " and [Cartao.Origem.Nome] like '" + filtro.Cartao.Origem.Nome.ToSqlWildcard() + "%'";
                    }
                }

                // Categoria, Subcategoria, RateioCentroCusto and ContaAnalitica repeat the ID,
                // Codigo and prefix-Nome pattern, each guarded by its own null check.
                if (filtro.Categoria != null)
                {
                    if (filtro.Categoria.ID.ToHasValue()) where += string.Format(" and [Categoria.ID] = '{0}'", filtro.Categoria.ID);
                    if (filtro.Categoria.Codigo.ToHasValue()) where += " and [Categoria.Codigo] like '" + filtro.Categoria.Codigo.ToSqlWildcard() + "'";
                    if (filtro.Categoria.Nome.ToHasValue()) where += " and [Categoria.Nome] like '" + filtro.Categoria.Nome.ToSqlWildcard() + "%'";
                }

                if (filtro.Subcategoria != null)
                {
                    if (filtro.Subcategoria.ID.ToHasValue()) where += string.Format(" and [Subcategoria.ID] = '{0}'", filtro.Subcategoria.ID);
                    if (filtro.Subcategoria.Codigo.ToHasValue()) where += " and [Subcategoria.Codigo] like '" + filtro.Subcategoria.Codigo.ToSqlWildcard() + "'";
                    if (filtro.Subcategoria.Nome.ToHasValue()) where += " and [Subcategoria.Nome] like '" + filtro.Subcategoria.Nome.ToSqlWildcard() + "%'";
                }

                if (filtro.RateioCentroCusto != null)
                {
                    if (filtro.RateioCentroCusto.ID.ToHasValue()) where += string.Format(" and [RateioCentroCusto.ID] = '{0}'", filtro.RateioCentroCusto.ID);
                    if (filtro.RateioCentroCusto.Codigo.ToHasValue()) where += " and [RateioCentroCusto.Codigo] like '" + filtro.RateioCentroCusto.Codigo.ToSqlWildcard() + "'";
                    if (filtro.RateioCentroCusto.Nome.ToHasValue()) where += " and [RateioCentroCusto.Nome] like '" + filtro.RateioCentroCusto.Nome.ToSqlWildcard() + "%'";
                }

                if (filtro.ContaAnalitica != null)
                {
                    if (filtro.ContaAnalitica.ID.ToHasValue()) where += string.Format(" and [ContaAnalitica.ID] = '{0}'", filtro.ContaAnalitica.ID);
                    if (filtro.ContaAnalitica.Codigo.ToHasValue()) where += " and [ContaAnalitica.Codigo] like '" + filtro.ContaAnalitica.Codigo.ToSqlWildcard() + "'";
                    if (filtro.ContaAnalitica.Nome.ToHasValue()) where += " and [ContaAnalitica.Nome] like '" + filtro.ContaAnalitica.Nome.ToSqlWildcard() + "%'";
                }
                // A null IndicaConciliado adds no condition. Otherwise True or False is compared
                // in the same way as Cartao.Ativo.
                if (filtro.IndicaConciliado != null) where += string.Format(" and [IndicaConciliado] = '{0}'", filtro.IndicaConciliado.Value);
            }

            // Propriedades sujeitas a intervalo de procura (De)
            if (filtroDe != null)
            {
                // Lower bounds are inclusive (>=). Dates and amounts become quoted literals
                // through ToSqlString and are compared against the columns of the inner select.
                if (filtroDe.Cartao != null)
                {
                    if (filtroDe.Cartao.Emissao != null) where += " and [Cartao.Emissao] >= '" + filtroDe.Cartao.Emissao.ToSqlString() + "'";
                    // NumeroParcelas is formatted directly and quoted, so a lower bound of 3
                    // yields [Cartao.NumeroParcelas] >= '3'.
                    if (filtroDe.Cartao.NumeroParcelas != null) where += string.Format(" and [Cartao.NumeroParcelas] >= '{0}'", filtroDe.Cartao.NumeroParcelas);
                    if (filtroDe.Cartao.ValorOriginal != null) where += " and [Cartao.ValorOriginal] >= '" + filtroDe.Cartao.ValorOriginal.ToSqlString() + "'";
                    if (filtroDe.Cartao.ValorEmAberto != null) where += " and [Cartao.ValorEmAberto] >= '" + filtroDe.Cartao.ValorEmAberto.ToSqlString() + "'";
                    if (filtroDe.Cartao.ValorLiquidado != null) where += " and [Cartao.ValorLiquidado] >= '" + filtroDe.Cartao.ValorLiquidado.ToSqlString() + "'";
                    if (filtroDe.Cartao.ValorAbatido != null) where += " and [Cartao.ValorAbatido] >= '" + filtroDe.Cartao.ValorAbatido.ToSqlString() + "'";
                    // Authorization and transaction codes are bounded as text, so the comparison
                    // follows string order, in which "100" sorts before "99". Single quotes are
                    // doubled so that a quote inside the code stays part of the literal.
                    if (filtroDe.Cartao.CodigoAutorizacao.ToHasValue()) where += " and [Cartao.CodigoAutorizacao] >= '" + filtroDe.Cartao.CodigoAutorizacao.Replace("'", "''") + "'";
                    if (filtroDe.Cartao.CodigoTrancacao.ToHasValue()) where += " and [Cartao.CodigoTrancacao] >= '" + filtroDe.Cartao.CodigoTrancacao.Replace("'", "''") + "'";
                }
                // Installment-level bounds follow the same rule. ValorOriginal set to 100 in
                // filtroDe and 500 in filtroAte keeps rows with 100 <= ValorOriginal <= 500, both
                // ends included.
                if (filtroDe.Vencimento != null) where += " and [Vencimento] >= '" + filtroDe.Vencimento.ToSqlString() + "'";
                if (filtroDe.VencimentoOriginal != null) where += " and [VencimentoOriginal] >= '" + filtroDe.VencimentoOriginal.ToSqlString() + "'";
                if (filtroDe.ValorOriginal != null) where += " and [ValorOriginal] >= '" + filtroDe.ValorOriginal.ToSqlString() + "'";
                if (filtroDe.ValorEmAberto != null) where += " and [ValorEmAberto] >= '" + filtroDe.ValorEmAberto.ToSqlString() + "'";
                if (filtroDe.ValorLiquidado != null) where += " and [ValorLiquidado] >= '" + filtroDe.ValorLiquidado.ToSqlString() + "'";
                if (filtroDe.ValorAbatido != null) where += " and [ValorAbatido] >= '" + filtroDe.ValorAbatido.ToSqlString() + "'";
            }

            // Propriedades sujeitas a intervalo de procura (Até)
            if (filtroAte != null)
            {
                // Upper bounds mirror the lower bounds with <=. If a bound in filtroAte is below
                // the matching one in filtroDe, the two clauses together exclude every row.
                if (filtroAte.Cartao != null)
                {
                    if (filtroAte.Cartao.Emissao != null) where += " and [Cartao.Emissao] <= '" + filtroAte.Cartao.Emissao.ToSqlString() + "'";
                    if (filtroAte.Cartao.NumeroParcelas != null) where += string.Format(" and [Cartao.NumeroParcelas] <= '{0}'", filtroAte.Cartao.NumeroParcelas);
                    if (filtroAte.Cartao.ValorOriginal != null) where += " and [Cartao.ValorOriginal] <= '" + filtroAte.Cartao.ValorOriginal.ToSqlString() + "'";
                    if (filtroAte.Cartao.ValorEmAberto != null) where += " and [Cartao.ValorEmAberto] <= '" + filtroAte.Cartao.ValorEmAberto.ToSqlString() + "'";
                    if (filtroAte.Cartao.ValorLiquidado != null) where += " and [Cartao.ValorLiquidado] <= '" + filtroAte.Cartao.ValorLiquidado.ToSqlString() + "'";
                    if (filtroAte.Cartao.ValorAbatido != null) where += " and [Cartao.ValorAbatido] <= '" + filtroAte.Cartao.ValorAbatido.ToSqlString() + "'";
                    if (filtroAte.Cartao.CodigoAutorizacao.ToHasValue()) where += " and [Cartao.CodigoAutorizacao] <= '" + filtroAte.Cartao.CodigoAutorizacao.Replace("'", "''") + "'";
                    if (filtroAte.Cartao.CodigoTrancacao.ToHasValue()) where += " and [Cartao.CodigoTrancacao] <= '" + filtroAte.Cartao.CodigoTrancacao.Replace("'", "''") + "'";
                }
                if (filtroAte.Vencimento != null) where += " and [Vencimento] <= '" + filtroAte.Vencimento.ToSqlString() + "'";
                if (filtroAte.VencimentoOriginal != null) where += " and [VencimentoOriginal] <= '" + filtroAte.VencimentoOriginal.ToSqlString() + "'";
                if (filtroAte.ValorOriginal != null) where += " and [ValorOriginal] <= '" + filtroAte.ValorOriginal.ToSqlString() + "'";
                if (filtroAte.ValorEmAberto != null) where += " and [ValorEmAberto] <= '" + filtroAte.ValorEmAberto.ToSqlString() + "'";
                if (filtroAte.ValorLiquidado != null) where += " and [ValorLiquidado] <= '" + filtroAte.ValorLiquidado.ToSqlString() + "'";
                if (filtroAte.ValorAbatido != null) where += " and [ValorAbatido] <= '" + filtroAte.ValorAbatido.ToSqlString() + "'";
            }

            // Only when at least one clause was added is the base query wrapped as the derived
            // table sw, which lets the clauses use the bracketed column names of the inner select.
            // Substring(5) drops the first " and ", five characters, so " and [Cartao.ID] = ..."
            // becomes "[Cartao.ID] = ...". Clauses from BuildPartialWhereBase must likewise start
            // with " and " for this cut to be correct.
            if (where.ToHasValue())
                query = "select * from (" + query + ") sw where " + where.Substring(5);

            // With no clauses the base query is returned unchanged, without the outer select.
            return query;
        }

        /// <summary>
        /// Convenience overload with no range filtering: both bound objects are passed as null.
        /// </summary>
        public virtual List<entities.ParcelaCartaoPagar> GetAll(string chaves, entities.ParcelaCartaoPagar filtro)
        {
            return GetAll(chaves, filtro, null, null);
        }

        /// <summary>
        /// Paged variant without range bounds. Sorting and the skip/take window are applied by the
        /// paged GetAll further down.
        /// </summary>
        public virtual List<entities.ParcelaCartaoPagar> GetAll(string chaves, entities.ParcelaCartaoPagar filtro, string sortExpression, int skip, int take)
        {
            return GetAll(chaves, filtro, null, null, sortExpression, skip, take);
        }

        /// <summary>
        /// Count over the same filters with both bound objects null, so it matches the row set of
        /// GetAll(chaves, filtro).
        /// </summary>
        public virtual int Count(string chaves, entities.ParcelaCartaoPagar filtro)
        {
            return Count(chaves, filtro, null, null);
        }

        /// <summary>
        /// Groups the filtered set without range bounds. The base GroupAll builds the grouping SQL
        /// from expressoes, agrupamentos and ordem around this query.
        /// </summary>
        public virtual List<Dictionary<string, object>> GroupAll(string chaves, entities.ParcelaCartaoPagar filtro, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            string query = QueryAll(chaves, filtro, null, null);

            var resultado = base.GroupAll(query, expressoes, agrupamentos, ordem);

            return resultado;
        }

        /// <summary>
        /// Recupera uma lista genérica de ParcelaCartaoPagar
        /// </summary>
        public virtual List<entities.ParcelaCartaoPagar> GetAll(string chaves, entities.ParcelaCartaoPagar filtro, entities.ParcelaCartaoPagar filtroDe, entities.ParcelaCartaoPagar filtroAte)
        {
            string query = QueryAll(chaves, filtro, filtroDe, filtroAte);

            // Runs the whole filtered query without paging, so every matching row is loaded and
            // then converted by ConvertData.
            var data = Command.ExecuteReader(query);

            var result = ConvertData(data);

            return result;
        }

        /// <summary>
        /// Recupera uma lista genérica de ParcelaCartaoPagar com paginação
        /// </summary>
        public virtual List<entities.ParcelaCartaoPagar> GetAll(string chaves, entities.ParcelaCartaoPagar filtro, entities.ParcelaCartaoPagar filtroDe, entities.ParcelaCartaoPagar filtroAte, string sortExpression, int skip, int take)
        {
            string query = QueryAll(chaves, filtro, filtroDe, filtroAte);

            // The sort expression, skip and take go to Command.ExecuteReader together with the
            // filtered query. QueryAll adds no ORDER BY of its own.
            var data = Command.ExecuteReader(query, sortExpression, skip, take);

            var result = ConvertData(data);

            return result;
        }

        /// <summary>
        /// Conta os ParcelaCartaoPagar
        /// </summary>
        public virtual int Count(string chaves, entities.ParcelaCartaoPagar filtro, entities.ParcelaCartaoPagar filtroDe, entities.ParcelaCartaoPagar filtroAte)
        {
            // Counts by wrapping the filtered query as the derived table sc, so the count uses
            // exactly the clauses GetAll builds for the same arguments.
            string query = @"select count(0) from (" + QueryAll(chaves, filtro, filtroDe, filtroAte) + ") sc";

            int result = Command.ExecuteScalar(query).ToInt32(0);

            return result;
        }

        /// <summary>
        /// Same as the shorter GroupAll, but with the range bounds applied before grouping.
        /// </summary>
        public virtual List<Dictionary<string, object>> GroupAll(string chaves, entities.ParcelaCartaoPagar filtro, entities.ParcelaCartaoPagar filtroDe, entities.ParcelaCartaoPagar filtroAte, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            string query = QueryAll(chaves, filtro, filtroDe, filtroAte);

            var resultado = base.GroupAll(query, expressoes, agrupamentos, ordem);

            return resultado;
        }

        /// <summary>
        /// Implementação da lógica de client-sync
        /// </summary>
        public override void BuildSaveCommand(entities.ParcelaCartaoPagar entity)
        {
            // The base save logic runs first, and the installment fragment below is added after
            // it. TableName and ChangeKind, read next, come from the base.
            base.BuildSaveCommand(entity);

            // One fragment for the installment row. Entity properties map to the table's
            // English-named columns, and the WHERE item on ID targets that same row.
            var fragment = CommandBuilder.AddTableFragment(this.TableName, this.ChangeKind);
            fragment.DataQuery.AddColumnItem("ID", entity.ID, true);
            // Optional references are written only when the navigation object is present. When
            // present, an empty ID goes through ToNullIfEmpty; when absent, the column is not
            // listed at all.
            if (entity.Cartao != null) fragment.DataQuery.AddColumnItem("APCardID", entity.Cartao.ID.ToNullIfEmpty());
            fragment.DataQuery.AddColumnItem("DueDate", entity.Vencimento);
            fragment.DataQuery.AddColumnItem("OriginalDueDate", entity.VencimentoOriginal);
            fragment.DataQuery.AddColumnItem("Amount", entity.ValorOriginal);
            fragment.DataQuery.AddColumnItem("Outstanding", entity.ValorEmAberto);
            fragment.DataQuery.AddColumnItem("PaidAmount", entity.ValorLiquidado);
            fragment.DataQuery.AddColumnItem("RebateAmount", entity.ValorAbatido);
            // Only Subcategoria is stored, as FinancialCategoryID. Categoria, although read by
            // ConvertData and filtered on in QueryAll, gets no column here.
            if (entity.Subcategoria != null) fragment.DataQuery.AddColumnItem("FinancialCategoryID", entity.Subcategoria.ID.ToNullIfEmpty());
            if (entity.RateioCentroCusto != null) fragment.DataQuery.AddColumnItem("CostCenterSplittingID", entity.RateioCentroCusto.ID.ToNullIfEmpty());
            if (entity.ContaAnalitica != null) fragment.DataQuery.AddColumnItem("AccountID", entity.ContaAnalitica.ID.ToNullIfEmpty());
            if (entity.MovimentacaoConta != null) fragment.DataQuery.AddColumnItem("AccountTransactionID", entity.MovimentacaoConta.ID.ToNullIfEmpty());
            fragment.DataQuery.AddColumnItem("IsReconciled", entity.IndicaConciliado);
            fragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

            // Settlements are saved only when the list is non-null, and an empty list adds no
            // fragments. Since ConvertData never fills Liquidacoes, an entity loaded through
            // GetAll saves no settlement rows unless the list is set.
            if (entity.Liquidacoes != null)
            {
                foreach (var liquidacaoCartaoPagar in entity.Liquidacoes)
                {
                    // The change kind is decided for each settlement separately, so one save can
                    // mix creates and other kinds in APCardPayment independently of the parent's
                    // ChangeKind.
                    var changeKind = this.GetChangeKindFor("APCardPayment", liquidacaoCartaoPagar);
                    var fragmentLiquidacaoCartaoPagar = CommandBuilder.AddTableFragment("APCardPayment", changeKind);
                    fragmentLiquidacaoCartaoPagar.DataQuery.AddColumnItem("ID", liquidacaoCartaoPagar.ID, true);
                    // Links the settlement to this installment through entity.ID, the same value
                    // used in the parent fragment's WHERE item.
                    fragmentLiquidacaoCartaoPagar.DataQuery.AddColumnItem("APCardDueID", entity.ID);
                    fragmentLiquidacaoCartaoPagar.DataQuery.AddColumnItem("PaidDue", liquidacaoCartaoPagar.Data);
                    fragmentLiquidacaoCartaoPagar.DataQuery.AddColumnItem("Amount", liquidacaoCartaoPagar.Valor);
                    // Tipo is stored as its underlying integer value, so reordering or renumbering
                    // that enum changes what is written to TypeCode.
                    fragmentLiquidacaoCartaoPagar.DataQuery.AddColumnItem("TypeCode", (int)liquidacaoCartaoPagar.Tipo);
                    fragmentLiquidacaoCartaoPagar.DataQuery.AddColumnItem("Notes", liquidacaoCartaoPagar.Observacoes);
                    if (liquidacaoCartaoPagar.ContaLiquidacao != null) fragmentLiquidacaoCartaoPagar.DataQuery.AddColumnItem("AccountID", liquidacaoCartaoPagar.ContaLiquidacao.ID.ToNullIfEmpty());
                    if (liquidacaoCartaoPagar.MovimentacaoConta != null) fragmentLiquidacaoCartaoPagar.DataQuery.AddColumnItem("AccountTransactionID", liquidacaoCartaoPagar.MovimentacaoConta.ID.ToNullIfEmpty());
                    // Audit columns: ModifiedByID and ModifiedOn are written for every change
                    // kind, and CreatedByID and CreatedOn only on Create. Each timestamp is local
                    // time from its own DateTime.Now call, so on a create the two can differ
                    // slightly.
                    fragmentLiquidacaoCartaoPagar.DataQuery.AddColumnItem("ModifiedByID", this.Credentials);
                    fragmentLiquidacaoCartaoPagar.DataQuery.AddColumnItem("ModifiedOn", DateTime.Now);
                    if (changeKind == ChangeKind.Create)
                    {
                        fragmentLiquidacaoCartaoPagar.DataQuery.AddColumnItem("CreatedByID", this.Credentials);
                        fragmentLiquidacaoCartaoPagar.DataQuery.AddColumnItem("CreatedOn", DateTime.Now);
                    }
                    // The WHERE item uses the settlement's own ID, so each fragment addresses
                    // exactly one APCardPayment row.
                    fragmentLiquidacaoCartaoPagar.DataQuery.AddWhereItem(new PairColumnValue("ID", liquidacaoCartaoPagar.ID), Conditional.Equal);
                }

            }
        }

        /// <summary>
        /// Liquidação do cartão à pagar desta parcela
        /// </summary>
        public LiquidacaoCartaoPagar LiquidacaoCartaoPagar { get; set; }

    }

}
