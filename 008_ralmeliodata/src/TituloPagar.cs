/*
 * Reads, filters, counts, groups and saves TituloPagar records against a SQL database through the
 * BaseObject base class. GetQuery supplies a base select that is restricted by the credentials.
 * QueryAll wraps that select in an outer select whose where clause is assembled from a free-text
 * key and three filter entities. GetAll, Count and GroupAll run that SQL, and GetAll turns each
 * flat row into a nested entity with ConvertData. Saving goes the other way: BuildSaveCommand adds
 * fragments to the CommandBuilder and then lets the LiquidacaoTituloPagar handler, which shares
 * that builder, add one for each settlement.
 */
using static ralmelio.data.Classe;
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    /// <summary>
    /// Specializes BaseObject for the TituloPagar entity. The base supplies Query, Command,
    /// CommandBuilder, Credentials, TableName and ChangeKind, which the members here use. This
    /// class adds the filter builder and the child settlement handler.
    /// </summary>
    public class TituloPagar : BaseObject<ralmelio.entities.TituloPagar>
    {
        /// <summary>
        /// Both constructors create the LiquidacaoTituloPagar handler from this object's
        /// CommandBuilder and SyncTaskProvider after the base constructor has run. Fragments the
        /// child adds during BuildSaveCommand therefore land in the same builder as the title's own
        /// fragment.
        /// </summary>
        public TituloPagar(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base(commandBuilder, syncTaskProvider, Default.TituloPagar) { this.LiquidacaoTituloPagar = new LiquidacaoTituloPagar(this.CommandBuilder, this.SyncTaskProvider); }
        /// <summary>
        /// In this form the base receives only Default.TituloPagar, so the child handler is built
        /// from whatever CommandBuilder and SyncTaskProvider the base holds after that call.
        /// </summary>
        public TituloPagar() : base(Default.TituloPagar) { this.LiquidacaoTituloPagar = new LiquidacaoTituloPagar(this.CommandBuilder, this.SyncTaskProvider); }
        /// <summary>
        /// Base select for every query in this class: all columns of [CTituloPagar], limited by an
        /// inner join to the IDs returned by dbo.GetItem for the current Credentials text. The
        /// (nolock) hint makes SQL Server read without taking shared locks. QueryAll wraps this
        /// text as a subquery, so its dotted column names, such as [Fatura.ID], are what the outer
        /// filters refer to.
        /// </summary>
        protected override string GetQuery()
        {
            return @"
                select a.*
                    from [CTituloPagar] a (nolock)
                        join dbo.GetItem('{0}') ai on a.ID = ai.ID
                    ".FormatWith(this.Credentials);
        }
        /// <summary>
        /// Maps each row, a dictionary keyed by the dotted column names of the base query, into an
        /// entity graph. For example, the key Fatura.Fornecedor.Empresa.CNPJ becomes the CNPJ of
        /// the Empresa of the Fornecedor of the Fatura. Every nested object is created for each row
        /// whatever the row holds, so callers get non-null navigation objects and must test IDs,
        /// not null, to see whether a link is present.
        /// </summary>
        protected override List<ralmelio.entities.TituloPagar> ConvertData(List<Dictionary<String, Object>> data)
        {
            // Numeric columns go through ToDecimal(0), ToInt32(0) or ToFloat(0). ValorAtualizado
            // is not read but summed from three of them: ValorEmAberto plus ValorMultaEmAberto
            // plus ValorJurosEmAberto, for example 100.00 + 2.00 + 0.50 = 102.50. Subcategoria
            // also carries IndicadorDRE through ToEnumNullable, which Categoria does not.
            var convertedResults = data.Select(item => new ralmelio.entities.TituloPagar
            {
                ID = item.GetValue("ID").ToGuid(),
                Codigo = item.GetValue("Codigo")?.ToString(),
                Nome = item.GetValue("Nome")?.ToString(),
                Descricao = item.GetValue("Descricao")?.ToString(),
                Ativo = item.GetValue("Ativo").ToBoolean(),
                CriadoEm = item.GetValue("CriadoEm").ToDateTime(),
                CriadoPor = new ralmelio.entities.Usuario { ID = item.GetValue("CriadoPor.ID").ToGuid() },
                ModificadoEm = item.GetValue("ModificadoEm").ToDateTime(),
                ModificadoPor = new ralmelio.entities.Usuario { ID = item.GetValue("ModificadoPor.ID").ToGuid() },
                ChaveExterna = item.GetValue("ChaveExterna").ToString(),
                IndicaRestrito = item.GetValue("IndicaRestrito").ToBoolean(),
                Fatura = new ralmelio.entities.FaturaPagar
                {
                    ID = item.GetValue("Fatura.ID").ToGuid(),
                    Codigo = item.GetValue("Fatura.Codigo").ToString(),
                    Nome = item.GetValue("Fatura.Nome").ToString(),
                    Fornecedor = new ralmelio.entities.Fornecedor
                    {
                        Empresa = new ralmelio.entities.Empresa { ID = item.GetValue("Fatura.Fornecedor.Empresa.ID").ToGuid(), Codigo = item.GetValue("Fatura.Fornecedor.Empresa.Codigo").ToString(), Nome = item.GetValue("Fatura.Fornecedor.Empresa.Nome").ToString(), CNPJ = item.GetValue("Fatura.Fornecedor.Empresa.CNPJ").ToString() },
                        Contato = new ralmelio.entities.Contato { ID = item.GetValue("Fatura.Fornecedor.Contato.ID").ToGuid(), Codigo = item.GetValue("Fatura.Fornecedor.Contato.Codigo").ToString(), Nome = item.GetValue("Fatura.Fornecedor.Contato.Nome").ToString(), CPF = item.GetValue("Fatura.Fornecedor.Contato.CPF").ToString() },
                    },
                    Filial = new ralmelio.entities.Filial
                    {
                        CodigoLoja = item.GetValue("Fatura.Filial.CodigoLoja").ToString(),
                        Empresa = new ralmelio.entities.Empresa { ID = item.GetValue("Fatura.Filial.Empresa.ID").ToGuid(), Codigo = item.GetValue("Fatura.Filial.Empresa.Codigo").ToString(), Nome = item.GetValue("Fatura.Filial.Empresa.Nome").ToString(), CNPJ = item.GetValue("Fatura.Filial.Empresa.CNPJ").ToString() }
                    },
                    Emissao = item.GetValue("Fatura.Emissao").ToDateTime(),
                    Indice = new ralmelio.entities.IndiceMonetario { ID = item.GetValue("Fatura.Indice.ID").ToGuid(), Codigo = item.GetValue("Fatura.Indice.Codigo").ToString(), Nome = item.GetValue("Fatura.Indice.Nome").ToString() },
                    NumeroParcelas = item.GetValue("Fatura.NumeroParcelas").ToInt32(0),
                    JurosMoraDia = item.GetValue("Fatura.JurosMoraDia").ToFloat(0),
                    MultaPorAtraso = item.GetValue("Fatura.MultaPorAtraso").ToFloat(0),
                    ValorOriginal = item.GetValue("Fatura.ValorOriginal").ToDecimal(0),
                    ValorEmAberto = item.GetValue("Fatura.ValorEmAberto").ToDecimal(0),
                    ValorLiquidado = item.GetValue("Fatura.ValorLiquidado").ToDecimal(0),
                    ValorAbatido = item.GetValue("Fatura.ValorAbatido").ToDecimal(0),
                },
                Vencimento = item.GetValue("Vencimento").ToDateTime(),
                VencimentoOriginal = item.GetValue("VencimentoOriginal").ToDateTime(),
                Competencia = new ralmelio.entities.Competencia
                {
                    ID = item.GetValue("Competencia.ID").ToGuid(),
                    Codigo = item.GetValue("Competencia.Codigo").ToString(),
                    Nome = item.GetValue("Competencia.Nome").ToString(),
                    Inicio = item.GetValue("Competencia.Inicio").ToDateTime(),
                    Termino = item.GetValue("Competencia.Termino").ToDateTime(),
                },
                ValorOriginal = item.GetValue("ValorOriginal").ToDecimal(0),
                ValorEmAberto = item.GetValue("ValorEmAberto").ToDecimal(0),
                ValorLiquidado = item.GetValue("ValorLiquidado").ToDecimal(0),
                ValorAbatido = item.GetValue("ValorAbatido").ToDecimal(0),
                ValorMultaEmAberto = item.GetValue("ValorMultaEmAberto").ToDecimal(0),
                ValorJurosEmAberto = item.GetValue("ValorJurosEmAberto").ToDecimal(0),
                ValorAtualizado = item.GetValue("ValorEmAberto").ToDecimal(0) + item.GetValue("ValorMultaEmAberto").ToDecimal(0) + item.GetValue("ValorJurosEmAberto").ToDecimal(0),
                DiasEmAtraso = item.GetValue("DiasEmAtraso").ToInt32(0),
                Categoria = new ralmelio.entities.CategoriaFinanceira { ID = item.GetValue("Categoria.ID").ToGuid(), Codigo = item.GetValue("Categoria.Codigo").ToString(), Nome = item.GetValue("Categoria.Nome").ToString() },
                Subcategoria = new ralmelio.entities.CategoriaFinanceira { ID = item.GetValue("Subcategoria.ID").ToGuid(), Codigo = item.GetValue("Subcategoria.Codigo").ToString(), Nome = item.GetValue("Subcategoria.Nome").ToString(), IndicadorDRE = item.GetValue("Subcategoria.IndicadorDRE").ToEnumNullable<ralmelio.entities.IndicadorDRE>() },
                ContaAnalitica = new ralmelio.entities.ContaContabil { ID = item.GetValue("ContaAnalitica.ID").ToGuid(), Codigo = item.GetValue("ContaAnalitica.Codigo").ToString(), Nome = item.GetValue("ContaAnalitica.Nome").ToString() },
                RateioCentroCusto = new ralmelio.entities.RateioCentroCusto { ID = item.GetValue("RateioCentroCusto.ID").ToGuid(), Codigo = item.GetValue("RateioCentroCusto.Codigo").ToString(), Nome = item.GetValue("RateioCentroCusto.Nome").ToString() },
                NumeroNotaFiscal = item.GetValue("NumeroNotaFiscal").ToString(),
                UrlNotaFiscal = item.GetValue("UrlNotaFiscal").ToString(),
                IndicaConciliado = item.GetValue("IndicaConciliado").ToBoolean(),
                IndicaProvisao = item.GetValue("IndicaProvisao").ToBoolean(),
                Boleto = new ralmelio.entities.BoletoBancario
                {
                    CodigoBancario = item.GetValue("Boleto.CodigoBancario").ToString(),
                    CodigoBarras = item.GetValue("Boleto.CodigoBarras").ToString(),
                    Carteira = new ralmelio.entities.CarteiraCobranca
                    {
                        ID = item.GetValue("Boleto.Carteira.ID").ToGuid(),
                        Codigo = item.GetValue("Boleto.Carteira.Codigo").ToString(),
                        Banco = new ralmelio.entities.Banco { ID = item.GetValue("Boleto.Carteira.Banco.ID").ToGuid(), Codigo = item.GetValue("Boleto.Carteira.Banco.Codigo").ToString(), Nome = item.GetValue("Boleto.Carteira.Banco.Nome").ToString() },
                        ContaCorrente = new ralmelio.entities.ContaContabil { ID = item.GetValue("Boleto.Carteira.ContaCorrente.ID").ToGuid(), Codigo = item.GetValue("Boleto.Carteira.ContaCorrente.Codigo").ToString(), Nome = item.GetValue("Boleto.Carteira.ContaCorrente.Nome").ToString(), ContaCorrente = item.GetValue("Boleto.Carteira.ContaCorrente.ContaCorrente").ToString() },
                        Cedente = new ralmelio.entities.CarteiraCobrancaCedente
                        {
                            Codigo = item.GetValue("Boleto.Carteira.Cedente.Codigo").ToString(),
                            Nome = item.GetValue("Boleto.Carteira.Cedente.Nome").ToString(),
                            Endereco = item.GetValue("Boleto.Carteira.Cedente.Endereco").ToString(),
                            Especie = item.GetValue("Boleto.Carteira.Cedente.Especie").ToString(),
                            Aceite  = item.GetValue("Boleto.Carteira.Cedente.Aceite").ToBoolean(),
                            Prazo = item.GetValue("Boleto.Carteira.Cedente.Prazo").ToInt32(0),
                            InstrucaoBancaria = item.GetValue("Boleto.Carteira.Cedente.InstrucaoBancaria").ToString(),
                            Ativo = item.GetValue("Boleto.Carteira.Cedente.Ativo").ToBoolean(),
                        },
                        Tarifa = new ralmelio.entities.CarteiraCobrancaTarifa
                        {
                            Entrada = item.GetValue("Boleto.Carteira.Tarifa.Entrada").ToDecimal(0),
                            Baixa = item.GetValue("Boleto.Carteira.Tarifa.Baixa").ToDecimal(0),
                            Liquidacao = item.GetValue("Boleto.Carteira.Tarifa.Liquidacao").ToDecimal(0)
                        },
                    }
                },
                MovimentacaoConta = new ralmelio.entities.MovimentacaoConta
                {
                    ID = item.GetValue("MovimentacaoConta.ID").ToGuid(),
                    Codigo = item.GetValue("MovimentacaoConta.Codigo").ToString(),
                    Data = item.GetValue("MovimentacaoConta.Data").ToDateTime(),
                    IndicaConciliado = item.GetValue("MovimentacaoConta.IndicaConciliado").ToBoolean()
                }
            }).ToList();
            // ToList runs the projection at once, so all rows are converted before the method
            // returns.
            return convertedResults;
        }
        /// <summary>
        /// Builds the SQL for a filtered search without running it. Each supplied criterion appends
        /// a fragment beginning with " and ", and at the end the base query is wrapped as subquery
        /// sw with the accumulated text as its where clause. chaves is a free-text key, filtro
        /// gives equality and pattern tests, filtroDe gives lower bounds (&gt;=) and filtroAte
        /// gives upper bounds (&lt;=). Any of the four may be null or blank and is then ignored.
        /// </summary>
        public string QueryAll(string chaves, ralmelio.entities.TituloPagar filtro, ralmelio.entities.TituloPagar filtroDe, ralmelio.entities.TituloPagar filtroAte)
        {
            // Starts from the base query, which is replaced only at the end and only if at least
            // one fragment was added.
            var result = this.Query;
            // Every fragment appended below starts with " and ", which keeps the concatenation
            // uniform; the first one is stripped once at the end.
            var filter = String.Empty;

            // In the free-text search, chaves matches either the concatenated code, name and
            // supplier company and contact fields of the title, or the code plus name of any
            // origin row linked to the same invoice.
            if (!String.IsNullOrWhiteSpace(chaves))
            {
                // Correlated EXISTS against [COrigemFaturaPagar] on Fatura.ID. It references the
                // outer alias sw, so this text is valid only inside the wrapper built at the end,
                // which is always present here because adding this fragment makes filter
                // non-empty.
                var inlineFilter = "exists(select null from [COrigemFaturaPagar] t0 where sw.[Fatura.ID] = t0.[Fatura.ID] and (t0.[Origem.Codigo] + t0.[Origem.Nome] like '" + chaves.ToSqlSearchKey() + "'))";
                // The supplier columns are wrapped in coalesce because, in SQL Server,
                // concatenating a NULL yields NULL and would fail the like test for titles without
                // a company or contact. Codigo and Nome are not wrapped, so a NULL in either one
                // removes the row from this branch.
                filter += " and ((Codigo + Nome + coalesce([Fatura.Fornecedor.Empresa.Nome], '') + coalesce([Fatura.Fornecedor.Empresa.CNPJ], '') + coalesce([Fatura.Fornecedor.Contato.Nome], '') + coalesce([Fatura.Fornecedor.Contato.CPF], '')  like '" + chaves.ToSqlSearchKey() + "') or (" + inlineFilter + "))";
            }

            // Equality and pattern filters. For each nested object, a Guid.Empty ID and blank
            // strings count as not set, so an object created only as a container contributes
            // nothing.
            if (filtro != null)
            {
                // Common fields handled by the base class are added first, and the title-specific
                // fields follow.
                filter += BuildPartialWhereBase(filtro);

                // Fatura sub-filters are read only when filtro.Fatura is non-null. Each nested
                // group below checks its own parent the same way.
                if (filtro.Fatura != null)
                {
                    // ID filters compare for equality with the Guid's text in quotes.
                    if (filtro.Fatura.ID != Guid.Empty) filter += $" and [Fatura.ID] = '{filtro.Fatura.ID}'";
                    // Codigo filters use the ToSqlWildcard output as the whole pattern. Nome
                    // filters, on the next line, append %, so if ToSqlWildcard leaves "Ab"
                    // unchanged, the pattern Ab% also matches "Abc".
                    if (!String.IsNullOrWhiteSpace(filtro.Fatura.Codigo)) filter += " and [Fatura.Codigo] like '" + filtro.Fatura.Codigo.ToSqlWildcard() + "'";
                    if (!String.IsNullOrWhiteSpace(filtro.Fatura.Nome)) filter += " and [Fatura.Nome] like '" + filtro.Fatura.Nome.ToSqlWildcard() + "%'";

                    // The ?. operator lets a filter whose Fatura has no Fornecedor skip both
                    // supplier groups instead of throwing.
                    if (filtro.Fatura.Fornecedor?.Empresa != null)
                    {
                        if (filtro.Fatura.Fornecedor.Empresa.ID != Guid.Empty) filter += $" and [Fatura.Fornecedor.Empresa.ID] = '{filtro.Fatura.Fornecedor.Empresa.ID}'";
                        if (!String.IsNullOrWhiteSpace(filtro.Fatura.Fornecedor.Empresa.Codigo)) filter += " and [Fatura.Fornecedor.Empresa.Codigo] like '" + filtro.Fatura.Fornecedor.Empresa.Codigo.ToSqlWildcard() + "'";
                        if (!String.IsNullOrWhiteSpace(filtro.Fatura.Fornecedor.Empresa.Nome)) filter += " and [Fatura.Fornecedor.Empresa.Nome] like '" + filtro.Fatura.Fornecedor.Empresa.Nome.ToSqlWildcard() + "%'";
                        // For the CNPJ filter, the input is reduced to digits, parsed as an
                        // unsigned 64-bit number and reformatted with the mask. A row then matches
                        // if its stored value equals either the masked form or the bare-digit
                        // form.
                        if (!String.IsNullOrWhiteSpace(filtro.Fatura.Fornecedor.Empresa.CNPJ))
                        {
                            // Writes the masked form back into the caller's filtro object, so the
                            // caller sees its CNPJ reformatted after the call. For example,
                            // "12345678000190" becomes 12.345.678/0001-90. A leading zero lost in
                            // the UInt64 parse is restored by the mask, so "01234567000190" gives
                            // 01.234.567/0001-90. Input with no digits leaves an empty string, and
                            // Convert.ToUInt64 then throws FormatException.
                            filtro.Fatura.Fornecedor.Empresa.CNPJ = Convert.ToUInt64(System.Text.RegularExpressions.Regex.Replace(filtro.Fatura.Fornecedor.Empresa.CNPJ, @"[^\d]", "")).ToString(@"00\.000\.000\/0000\-00");
                            // The second value strips the mask again from the text just formatted,
                            // giving the digits as the mask laid them out with leading zeros kept,
                            // so both storage styles are found.
                            filter += " and [Fatura.Fornecedor.Empresa.CNPJ] in ('" + filtro.Fatura.Fornecedor.Empresa.CNPJ + "', '" + System.Text.RegularExpressions.Regex.Replace(filtro.Fatura.Fornecedor.Empresa.CNPJ, @"[^\d]", "") + "')";
                        }
                    }

                    // The Contato group mirrors the Empresa group above, with CPF in place of
                    // CNPJ.
                    if (filtro.Fatura.Fornecedor?.Contato != null)
                    {
                        if (filtro.Fatura.Fornecedor.Contato.ID != Guid.Empty) filter += $" and [Fatura.Fornecedor.Contato.ID] = '{filtro.Fatura.Fornecedor.Contato.ID}'";
                        if (!String.IsNullOrWhiteSpace(filtro.Fatura.Fornecedor.Contato.Codigo)) filter += " and [Fatura.Fornecedor.Contato.Codigo] like '" + filtro.Fatura.Fornecedor.Contato.Codigo.ToSqlWildcard() + "'";
                        if (!String.IsNullOrWhiteSpace(filtro.Fatura.Fornecedor.Contato.Nome)) filter += " and [Fatura.Fornecedor.Contato.Nome] like '" + filtro.Fatura.Fornecedor.Contato.Nome.ToSqlWildcard() + "%'";
                        if (!String.IsNullOrWhiteSpace(filtro.Fatura.Fornecedor.Contato.CPF))
                        {
                            // Same normalize-and-write-back step as for the CNPJ, but with the
                            // 11-digit CPF mask. For example, "12345678901" becomes
                            // 123.456.789-01, and the caller's filtro is changed.
                            filtro.Fatura.Fornecedor.Contato.CPF = Convert.ToUInt64(System.Text.RegularExpressions.Regex.Replace(filtro.Fatura.Fornecedor.Contato.CPF, @"[^\d]", "")).ToString(@"000\.000\.000\-00");
                            filter += " and [Fatura.Fornecedor.Contato.CPF] in ('" + filtro.Fatura.Fornecedor.Contato.CPF + "', '" + System.Text.RegularExpressions.Regex.Replace(filtro.Fatura.Fornecedor.Contato.CPF, @"[^\d]", "") + "')";
                        }
                    }

                    // The whole Filial group, including CodigoLoja, is read only when
                    // Filial.Empresa is non-null. A filter that sets just CodigoLoja with no
                    // Empresa object adds nothing.
                    if (filtro.Fatura.Filial?.Empresa != null) {
                        if (!String.IsNullOrWhiteSpace(filtro.Fatura.Filial.CodigoLoja)) filter += " and [Fatura.Filial.CodigoLoja] like '" + filtro.Fatura.Filial.CodigoLoja.ToSqlWildcard() + "'";
                        if (filtro.Fatura.Filial.Empresa.ID != Guid.Empty) filter += $" and [Fatura.Filial.Empresa.ID] = '{filtro.Fatura.Filial.Empresa.ID}'";
                        if (!String.IsNullOrWhiteSpace(filtro.Fatura.Filial.Empresa.Codigo)) filter += " and [Fatura.Filial.Empresa.Codigo] like '" + filtro.Fatura.Filial.Empresa.Codigo.ToSqlWildcard() + "'";
                        if (!String.IsNullOrWhiteSpace(filtro.Fatura.Filial.Empresa.Nome)) filter += " and [Fatura.Filial.Empresa.Nome] like '" + filtro.Fatura.Filial.Empresa.Nome.ToSqlWildcard() + "%'";
                        if (!String.IsNullOrWhiteSpace(filtro.Fatura.Filial.Empresa.CNPJ))
                        {
                            // Same CNPJ normalization as for the supplier company, applied to the
                            // branch company and written back to filtro.
                            filtro.Fatura.Filial.Empresa.CNPJ = Convert.ToUInt64(System.Text.RegularExpressions.Regex.Replace(filtro.Fatura.Filial.Empresa.CNPJ, @"[^\d]", "")).ToString(@"00\.000\.000\/0000\-00");
                            filter += " and [Fatura.Filial.Empresa.CNPJ] in ('" + filtro.Fatura.Filial.Empresa.CNPJ + "', '" + System.Text.RegularExpressions.Regex.Replace(filtro.Fatura.Filial.Empresa.CNPJ, @"[^\d]", "") + "')";
                        }
                    }

                    // Indice, Categoria, Subcategoria, ContaAnalitica, RateioCentroCusto and
                    // Competencia each follow the same ID, Codigo and Nome pattern. Each group is
                    // guarded by its own null check and constrains only its own columns.
                    if (filtro.Fatura.Indice != null)
                    {
                        if (filtro.Fatura.Indice.ID != Guid.Empty) filter += $" and [Fatura.Indice.ID] = '{filtro.Fatura.Indice.ID}'";
                        if (!String.IsNullOrWhiteSpace(filtro.Fatura.Indice.Codigo)) filter += " and [Fatura.Indice.Codigo] like '" + filtro.Fatura.Indice.Codigo.ToSqlWildcard() + "'";
                        if (!String.IsNullOrWhiteSpace(filtro.Fatura.Indice.Nome)) filter += " and [Fatura.Indice.Nome] like '" + filtro.Fatura.Indice.Nome.ToSqlWildcard() + "%'";
                    }
                }

                if (filtro.Categoria != null)
                {
                    if (filtro.Categoria.ID != Guid.Empty) filter += $" and [Categoria.ID] = '{filtro.Categoria.ID}'";
                    if (!String.IsNullOrWhiteSpace(filtro.Categoria.Codigo)) filter += " and [Categoria.Codigo] like '" + filtro.Categoria.Codigo.ToSqlWildcard() + "'";
                    if (!String.IsNullOrWhiteSpace(filtro.Categoria.Nome)) filter += " and [Categoria.Nome] like '" + filtro.Categoria.Nome.ToSqlWildcard() + "%'";
                }

                if (filtro.Subcategoria != null)
                {
                    if (filtro.Subcategoria.ID != Guid.Empty) filter += $" and [Subcategoria.ID] = '{filtro.Subcategoria.ID}'";
                    if (!String.IsNullOrWhiteSpace(filtro.Subcategoria.Codigo)) filter += " and [Subcategoria.Codigo] like '" + filtro.Subcategoria.Codigo.ToSqlWildcard() + "'";
                    if (!String.IsNullOrWhiteSpace(filtro.Subcategoria.Nome)) filter += " and [Subcategoria.Nome] like '" + filtro.Subcategoria.Nome.ToSqlWildcard() + "%'";
                }

                if (filtro.ContaAnalitica != null)
                {
                    if (filtro.ContaAnalitica.ID != Guid.Empty) filter += $" and [ContaAnalitica.ID] = '{filtro.ContaAnalitica.ID}'";
                    if (!String.IsNullOrWhiteSpace(filtro.ContaAnalitica.Codigo)) filter += " and [ContaAnalitica.Codigo] like '" + filtro.ContaAnalitica.Codigo.ToSqlWildcard() + "'";
                    if (!String.IsNullOrWhiteSpace(filtro.ContaAnalitica.Nome)) filter += " and [ContaAnalitica.Nome] like '" + filtro.ContaAnalitica.Nome.ToSqlWildcard() + "%'";
                }

                if (filtro.RateioCentroCusto != null)
                {
                    if (filtro.RateioCentroCusto.ID != Guid.Empty) filter += $" and [RateioCentroCusto.ID] = '{filtro.RateioCentroCusto.ID}'";
                    if (!String.IsNullOrWhiteSpace(filtro.RateioCentroCusto.Codigo)) filter += " and [RateioCentroCusto.Codigo] like '" + filtro.RateioCentroCusto.Codigo.ToSqlWildcard() + "'";
                    if (!String.IsNullOrWhiteSpace(filtro.RateioCentroCusto.Nome)) filter += " and [RateioCentroCusto.Nome] like '" + filtro.RateioCentroCusto.Nome.ToSqlWildcard() + "%'";
                }

                if (filtro.Competencia != null)
                {
                    if (filtro.Competencia.ID != Guid.Empty) filter += $" and [Competencia.ID] = '{filtro.Competencia.ID}'";
                    if (!String.IsNullOrWhiteSpace(filtro.Competencia.Codigo)) filter += " and [Competencia.Codigo] like '" + filtro.Competencia.Codigo.ToSqlWildcard() + "'";
                    if (!String.IsNullOrWhiteSpace(filtro.Competencia.Nome)) filter += " and [Competencia.Nome] like '" + filtro.Competencia.Nome.ToSqlWildcard() + "%'";
                }

                // In the Boleto group, codes are full patterns with no trailing %. Each Carteira
                // sub-object is guarded by its own null check, and the Cedente group includes
                // nullable values that are tested with != null instead of blank checks.
                if (filtro.Boleto != null)
                {
                    if (!String.IsNullOrWhiteSpace(filtro.Boleto.CodigoBancario)) filter += " and [Boleto.CodigoBancario] like '" + filtro.Boleto.CodigoBancario.ToSqlWildcard() + "'";
                    if (!String.IsNullOrWhiteSpace(filtro.Boleto.CodigoBarras)) filter += " and [Boleto.CodigoBarras] like '" + filtro.Boleto.CodigoBarras.ToSqlWildcard() + "'";

                    if (filtro.Boleto.Carteira != null)
                    {
                        if (!String.IsNullOrWhiteSpace(filtro.Boleto.Carteira.Codigo)) filter += " and [Boleto.Carteira.Codigo] like '" + filtro.Boleto.Carteira.Codigo.ToSqlWildcard() + "'";
                        if (filtro.Boleto.Carteira.Banco != null)
                        {
                            // A bank filter applies only when both Carteira and Banco are non-null
                            // on the filter.
                            if (filtro.Boleto.Carteira.Banco.ID != Guid.Empty) filter += $" and [Boleto.Carteira.Banco.ID] = '{filtro.Boleto.Carteira.Banco.ID}'";
                            if (!String.IsNullOrWhiteSpace(filtro.Boleto.Carteira.Banco.Codigo)) filter += " and [Boleto.Carteira.Banco.Codigo] like '" + filtro.Boleto.Carteira.Banco.Codigo.ToSqlWildcard() + "'";
                            if (!String.IsNullOrWhiteSpace(filtro.Boleto.Carteira.Banco.Nome)) filter += " and [Boleto.Carteira.Banco.Nome] like '" + filtro.Boleto.Carteira.Banco.Nome.ToSqlWildcard() + "%'";
                        }

                        if (filtro.Boleto.Carteira.ContaCorrente != null)
                        {
                            if (filtro.Boleto.Carteira.ContaCorrente.ID != Guid.Empty) filter += $" and [Boleto.Carteira.ContaCorrente.ID] = '{filtro.Boleto.Carteira.ContaCorrente.ID}'";
                            if (!String.IsNullOrWhiteSpace(filtro.Boleto.Carteira.ContaCorrente.Codigo)) filter += " and [Boleto.Carteira.ContaCorrente.Codigo] like '" + filtro.Boleto.Carteira.ContaCorrente.Codigo.ToSqlWildcard() + "'";
                            if (!String.IsNullOrWhiteSpace(filtro.Boleto.Carteira.ContaCorrente.Nome)) filter += " and [Boleto.Carteira.ContaCorrente.Nome] like '" + filtro.Boleto.Carteira.ContaCorrente.Nome.ToSqlWildcard() + "%'";
                        }

                        if (filtro.Boleto.Carteira.Cedente != null)
                        {
                            if (!String.IsNullOrWhiteSpace(filtro.Boleto.Carteira.Cedente.Codigo)) filter += " and [Boleto.Carteira.Cedente.Codigo] like '" + filtro.Boleto.Carteira.Cedente.Codigo.ToSqlWildcard() + "'";
                            if (!String.IsNullOrWhiteSpace(filtro.Boleto.Carteira.Cedente.Nome)) filter += " and [Boleto.Carteira.Cedente.Nome] like '" + filtro.Boleto.Carteira.Cedente.Nome.ToSqlWildcard() + "%'";
                            if (!String.IsNullOrWhiteSpace(filtro.Boleto.Carteira.Cedente.Endereco)) filter += " and [Boleto.Carteira.Cedente.Endereco] like '" + filtro.Boleto.Carteira.Cedente.Endereco.ToSqlWildcard() + "%'";
                            if (!String.IsNullOrWhiteSpace(filtro.Boleto.Carteira.Cedente.Especie)) filter += " and [Boleto.Carteira.Cedente.Especie] like '" + filtro.Boleto.Carteira.Cedente.Especie.ToSqlWildcard() + "'";
                            // Nullable values are interpolated inside quotes using their .NET
                            // text, so true becomes 'True' and a Prazo of 30 becomes '30'. The
                            // conversion to the column's type is left to the database.
                            if (filtro.Boleto.Carteira.Cedente.Aceite != null) filter += $" and [Boleto.Carteira.Cedente.Aceite] = '{filtro.Boleto.Carteira.Cedente.Aceite}'";
                            if (filtro.Boleto.Carteira.Cedente.Prazo != null) filter += $" and [Boleto.Carteira.Cedente.Prazo] = '{filtro.Boleto.Carteira.Cedente.Prazo.Value}'";
                            if (filtro.Boleto.Carteira.Cedente.Ativo != null) filter += $" and [Boleto.Carteira.Cedente.Ativo] = '{filtro.Boleto.Carteira.Cedente.Ativo.Value}'";
                            if (!String.IsNullOrWhiteSpace(filtro.Boleto.Carteira.Cedente.InstrucaoBancaria)) filter += " and [Boleto.Carteira.Cedente.InstrucaoBancaria] like '" + filtro.Boleto.Carteira.Cedente.InstrucaoBancaria.ToSqlWildcard() + "%'";
                        }
                    }
                }

                // Invoice number and URL use the ToSqlWildcard output with no trailing %, like the
                // Codigo filters.
                if (!String.IsNullOrWhiteSpace(filtro.NumeroNotaFiscal)) filter += " and [NumeroNotaFiscal] like '" + filtro.NumeroNotaFiscal.ToSqlWildcard() + "'";
                if (!String.IsNullOrWhiteSpace(filtro.UrlNotaFiscal)) filter += " and [UrlNotaFiscal] like '" + filtro.UrlNotaFiscal.ToSqlWildcard() + "'";
                // Unset (null) flags add nothing, so a filter can ask for true, false or either.
                if (filtro.IndicaConciliado != null) filter += $" and [IndicaConciliado] = '{filtro.IndicaConciliado.Value}'";
                if (filtro.IndicaProvisao != null) filter += $" and [IndicaProvisao] = '{filtro.IndicaProvisao.Value}'";
            }

            // Lower bounds: each non-null value in filtroDe adds an inclusive >= test on the
            // matching column. Only the fields listed here can take a range, and other properties
            // of filtroDe are ignored.
            if (filtroDe != null)
            {
                if (filtroDe.Fatura != null)
                {
                    // The Fatura ranges are read only when filtroDe.Fatura is non-null, so a range
                    // on Emissao needs a Fatura object carrying just that date.
                    if (filtroDe.Fatura.Emissao != null)
                    {
                        filter += " and [Fatura.Emissao] >= '" + filtroDe.Fatura.Emissao.ToSqlString() + "'";
                    }

                    if (filtroDe.Fatura.NumeroParcelas != null)
                    {
                        // NumeroParcelas is interpolated directly instead of through ToSqlString,
                        // so 3 gives '3'.
                        filter += $" and [Fatura.NumeroParcelas] >= '{filtroDe.Fatura.NumeroParcelas}'";
                    }

                    if (filtroDe.Fatura.JurosMoraDia != null)
                    {
                        filter += " and [Fatura.JurosMoraDia] >= '" + filtroDe.Fatura.JurosMoraDia.ToSqlString() + "'";
                    }

                    if (filtroDe.Fatura.MultaPorAtraso != null)
                    {
                        filter += " and [Fatura.MultaPorAtraso] >= '" + filtroDe.Fatura.MultaPorAtraso.ToSqlString() + "'";
                    }
                }

                if (filtroDe.Vencimento != null)
                {
                    // Combined with filtroAte.Vencimento this forms a closed interval, since both
                    // bounds are inclusive.
                    filter += " and [Vencimento] >= '" + filtroDe.Vencimento.ToSqlString() + "'";
                }

                if (filtroDe.VencimentoOriginal != null)
                {
                    filter += " and [VencimentoOriginal] >= '" + filtroDe.VencimentoOriginal.ToSqlString() + "'";
                }

                if (filtroDe.ValorOriginal != null)
                {
                    filter += " and [ValorOriginal] >= '" + filtroDe.ValorOriginal.ToSqlString() + "'";
                }

                if (filtroDe.ValorEmAberto != null)
                {
                    filter += " and [ValorEmAberto] >= '" + filtroDe.ValorEmAberto.ToSqlString() + "'";
                }

                if (filtroDe.ValorLiquidado != null)
                {
                    filter += " and [ValorLiquidado] >= '" + filtroDe.ValorLiquidado.ToSqlString() + "'";
                }

                if (filtroDe.ValorAbatido != null)
                {
                    filter += " and [ValorAbatido] >= '" + filtroDe.ValorAbatido.ToSqlString() + "'";
                }
            }

            // Upper bounds mirror the block above field for field, using <=. A pair of filtroDe
            // and filtroAte values brackets a column, and setting only one leaves the other side
            // open.
            if (filtroAte != null)
            {
                if (filtroAte.Fatura != null)
                {
                    if (filtroAte.Fatura.Emissao != null)
                    {
                        filter += " and [Fatura.Emissao] <= '" + filtroAte.Fatura.Emissao.ToSqlString() + "'";
                    }

                    if (filtroAte.Fatura.NumeroParcelas != null)
                    {
                        filter += $" and [Fatura.NumeroParcelas] <= '{filtroAte.Fatura.NumeroParcelas}'";
                    }

                    if (filtroAte.Fatura.JurosMoraDia != null)
                    {
                        filter += " and [Fatura.JurosMoraDia] <= '" + filtroAte.Fatura.JurosMoraDia.ToSqlString() + "'";
                    }

                    if (filtroAte.Fatura.MultaPorAtraso != null)
                    {
                        filter += " and [Fatura.MultaPorAtraso] <= '" + filtroAte.Fatura.MultaPorAtraso.ToSqlString() + "'";
                    }
                }

                if (filtroAte.Vencimento != null)
                {
                    filter += " and [Vencimento] <= '" + filtroAte.Vencimento.ToSqlString() + "'";
                }

                if (filtroAte.VencimentoOriginal != null)
                {
                    filter += " and [VencimentoOriginal] <= '" + filtroAte.VencimentoOriginal.ToSqlString() + "'";
                }

                if (filtroAte.ValorOriginal != null)
                {
                    filter += " and [ValorOriginal] <= '" + filtroAte.ValorOriginal.ToSqlString() + "'";
                }

                if (filtroAte.ValorEmAberto != null)
                {
                    filter += " and [ValorEmAberto] <= '" + filtroAte.ValorEmAberto.ToSqlString() + "'";
                }

                if (filtroAte.ValorLiquidado != null)
                {
                    filter += " and [ValorLiquidado] <= '" + filtroAte.ValorLiquidado.ToSqlString() + "'";
                }

                if (filtroAte.ValorAbatido != null)
                {
                    filter += " and [ValorAbatido] <= '" + filtroAte.ValorAbatido.ToSqlString() + "'";
                }
            }

            // Wraps the base query as sw and drops the leading " and " (five characters) of the
            // first fragment. For example, " and [Fatura.ID] = 'x' and [IndicaProvisao] = 'True'"
            // yields where [Fatura.ID] = 'x' and [IndicaProvisao] = 'True'. This relies on filter,
            // including the output of BuildPartialWhereBase, starting with " and ".
            if (!String.IsNullOrWhiteSpace(filter)) result = "select * from (" + result + ") sw where " + filter.Substring(5);
            // With no criteria the unwrapped base query is returned, so the sw alias exists only
            // when a where clause does.
            return result;
        }
        /// <summary>
        /// The shorter overloads pass null for filtroDe and filtroAte, so only chaves and filtro
        /// apply.
        /// </summary>
        public virtual List<ralmelio.entities.TituloPagar> GetAll(string chaves, ralmelio.entities.TituloPagar filtro) { return this.GetAll(chaves, filtro, null, null); }
        /// <summary>
        /// In the paged form, sortExpression, skip and take go to Command.ExecuteReader along with
        /// the built query.
        /// </summary>
        public virtual List<ralmelio.entities.TituloPagar> GetAll(string chaves, ralmelio.entities.TituloPagar filtro, string sortExpression, int skip, int take) { return this.GetAll(chaves, filtro, null, null, sortExpression, skip, take); }
        /// <summary>
        /// Counts with the same criteria as the two-filter GetAll, so this Count and that GetAll
        /// agree on the matching set.
        /// </summary>
        public virtual int Count(string chaves, ralmelio.entities.TituloPagar filtro) { return this.Count(chaves, filtro, null, null); }
        /// <summary>
        /// Grouped results without ranges. expressoes, agrupamentos and ordem go unchanged to the
        /// base GroupAll, which applies them to the built query and returns raw dictionaries, not
        /// entities.
        /// </summary>
        public virtual List<Dictionary<string, object>> GroupAll(string chaves, ralmelio.entities.TituloPagar filtro, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            var query = this.QueryAll(chaves, filtro, null, null);
            var data = base.GroupAll(query, expressoes, agrupamentos, ordem);
            return data;
        }
        /// <summary>
        /// Full unpaged search: builds the SQL, reads every matching row and converts it. Nothing
        /// in this method limits the number of rows.
        /// </summary>
        public virtual List<ralmelio.entities.TituloPagar> GetAll(string chaves, ralmelio.entities.TituloPagar filtro, ralmelio.entities.TituloPagar filtroDe, ralmelio.entities.TituloPagar filtroAte)
        {
            var query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);
            // ExecuteReader yields a list of dictionaries, the shape ConvertData takes.
            var data = Command.ExecuteReader(query);
            var convertedResults = ConvertData(data);
            return convertedResults;
        }
        /// <summary>
        /// Paged search: the same QueryAll text is passed with sortExpression, skip and take to
        /// ExecuteReader. A pager's total comes from Count called with the same four filter
        /// arguments.
        /// </summary>
        public virtual List<ralmelio.entities.TituloPagar> GetAll(string chaves, ralmelio.entities.TituloPagar filtro, ralmelio.entities.TituloPagar filtroDe, ralmelio.entities.TituloPagar filtroAte, string sortExpression, int skip, int take)
        {
            var query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);
            var data = Command.ExecuteReader(query, sortExpression, skip, take);
            var convertedResults = ConvertData(data);
            return convertedResults;
        }
        public virtual int Count(string chaves, ralmelio.entities.TituloPagar filtro, ralmelio.entities.TituloPagar filtroDe, ralmelio.entities.TituloPagar filtroAte)
        {
            // Wraps the filtered query as subquery sc, so count(0) counts exactly the rows GetAll
            // would return for the same arguments.
            var query = "select count(0) from (" + this.QueryAll(chaves, filtro, filtroDe, filtroAte) + ") sc";
            var result = Command.ExecuteScalar(query).ToInt32(0);
            return result;
        }
        /// <summary>
        /// Same as the shorter GroupAll, but with the range filters applied.
        /// </summary>
        public virtual List<Dictionary<string, object>> GroupAll(string chaves, ralmelio.entities.TituloPagar filtro, ralmelio.entities.TituloPagar filtroDe, ralmelio.entities.TituloPagar filtroAte, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            var query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);
            var data = base.GroupAll(query, expressoes, agrupamentos, ordem);
            return data;
        }
        /// <summary>
        /// Adds this title's write to the CommandBuilder without running anything. this.ChangeKind
        /// is read after the base call and decides both the table fragment's kind and whether the
        /// insert-only code update is added. Child settlements are added last.
        /// </summary>
        public override void BuildSaveCommand(ralmelio.entities.TituloPagar entity)
        {
            base.BuildSaveCommand(entity);

            // Adds one fragment for TableName with the current ChangeKind. Each AddColumnItem maps
            // an entity property to a column whose name differs from the property, for example
            // Vencimento to DueDate.
            var tableFragment = CommandBuilder.AddTableFragment(this.TableName, this.ChangeKind);
            // ID is added with the extra true argument, unlike the other columns, and is also the
            // where key below.
            tableFragment.DataQuery.AddColumnItem("ID", entity.ID, true);
            // Reference columns are added only when the navigation object is non-null, so a null
            // object leaves the column out of the statement entirely. Fatura.ID is written as it
            // is, while the other references pass through ToNullIfEmpty.
            if (entity.Fatura != null) tableFragment.DataQuery.AddColumnItem("APInvoiceID", entity.Fatura.ID);
            tableFragment.DataQuery.AddColumnItem("OriginalDueDate", entity.VencimentoOriginal);
            tableFragment.DataQuery.AddColumnItem("DueDate", entity.Vencimento);
            if (entity.Competencia != null) tableFragment.DataQuery.AddColumnItem("AccrualMonthID", entity.Competencia.ID.ToNullIfEmpty());
            // The four amounts are written from the entity. ValorAtualizado, DiasEmAtraso and the
            // fine and interest amounts read in ConvertData are not saved.
            tableFragment.DataQuery.AddColumnItem("Amount", entity.ValorOriginal);
            tableFragment.DataQuery.AddColumnItem("Outstanding", entity.ValorEmAberto);
            tableFragment.DataQuery.AddColumnItem("PaidAmount", entity.ValorLiquidado);
            tableFragment.DataQuery.AddColumnItem("RebateAmount", entity.ValorAbatido);
            // Only Subcategoria is saved, as FinancialCategoryID. Categoria is read by ConvertData
            // but has no column here.
            if (entity.Subcategoria != null) tableFragment.DataQuery.AddColumnItem("FinancialCategoryID", entity.Subcategoria.ID.ToNullIfEmpty());
            if (entity.ContaAnalitica != null) tableFragment.DataQuery.AddColumnItem("AccountID", entity.ContaAnalitica.ID.ToNullIfEmpty());
            if (entity.MovimentacaoConta != null) tableFragment.DataQuery.AddColumnItem("AccountTransactionID", entity.MovimentacaoConta.ID.ToNullIfEmpty());
            if (entity.RateioCentroCusto != null) tableFragment.DataQuery.AddColumnItem("CostCenterSplittingID", entity.RateioCentroCusto.ID.ToNullIfEmpty());
            // Both boleto codes are written whenever Boleto is non-null. The portfolio is saved by
            // ID only, and its bank, account, cedente and fee values are not written from here.
            if (entity.Boleto != null)
            {
                tableFragment.DataQuery.AddColumnItem("BankSlipNumber", entity.Boleto.CodigoBancario);
                tableFragment.DataQuery.AddColumnItem("BankBarCode", entity.Boleto.CodigoBarras);
                if (entity.Boleto.Carteira != null) tableFragment.DataQuery.AddColumnItem("BankPortfolioID", entity.Boleto.Carteira.ID.ToNullIfEmpty());
            }
            tableFragment.DataQuery.AddColumnItem("InvoiceNumber", entity.NumeroNotaFiscal);
            tableFragment.DataQuery.AddColumnItem("InvoiceUrl", entity.UrlNotaFiscal);
            // Unset flags are saved as false through GetValueOrDefault, so these two columns
            // always receive a bool.
            tableFragment.DataQuery.AddColumnItem("IsReconciled", entity.IndicaConciliado.GetValueOrDefault());
            tableFragment.DataQuery.AddColumnItem("IsForecast", entity.IndicaProvisao.GetValueOrDefault());
            // Keys the statement on the entity's ID.
            tableFragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

            // On insert only, every '#' in the Code of the matching [Object] row is replaced with
            // the invoice code read through [CTituloPagar]. For example, a Code of "#-2" with
            // invoice code "F10" becomes "F10-2". The update finds the title by ID through
            // [CTituloPagar], so it is added after the table fragment.
            if (this.ChangeKind == ChangeKind.Insert)
            {
                CommandBuilder.AddConstantFragment(@"
                    update [ao] set 
                        Code = replace([ao].[Code], '#', [a].[Fatura.Codigo])
                        from [CTituloPagar][a] (nolock)
                            join [Object][ao] on [a].[ID] = [ao].[ID]
                        where [a].[ID] = '{0}'
                    ".FormatWith(entity.ID)
                );
            }

            // Each settlement in Liquidacoes is handed to the child handler, which shares this
            // CommandBuilder. A null list is replaced by an empty one, so nothing is added.
            foreach (var liquidacao in entity.Liquidacoes ?? new List<ralmelio.entities.LiquidacaoTituloPagar>()) this.LiquidacaoTituloPagar.BuildSaveCommand(liquidacao);
        }
        /// <summary>
        /// Child handler for settlements, set by both constructors. Assigning another instance
        /// changes which builder the settlement fragments go to.
        /// </summary>
        public LiquidacaoTituloPagar LiquidacaoTituloPagar { get; set; }
    }
}
