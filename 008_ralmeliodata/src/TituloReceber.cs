/*
 * Reads and writes receivable installments. A base query over the CTituloReceber view is limited
 * to the caller's credentials, a mapper rebuilds its flat dotted columns into nested entity
 * objects, and a filter builder wraps the base query in a where clause. The GetAll, Count and
 * GroupAll overloads all start from QueryAll, so a condition added there reaches listing, paging,
 * counting and grouping alike. Saving goes through BuildSaveCommand, which adds this installment's
 * row to the shared CommandBuilder and then asks the owned LiquidacaoTituloReceber object to add
 * each settlement to that same builder.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using ralmelio;
using ralmelio.entities;
using static ralmelio.data.Classe;
using System.Text.RegularExpressions;

namespace ralmelio.data
{
    /// <summary>
    /// Both constructors pass Default.TituloReceber to the base and then create the settlement
    /// child object, so every instance owns exactly one settlement data object from construction
    /// on.
    /// </summary>
    public class TituloReceber : BaseObject<entities.TituloReceber>
    {
        /// <summary>
        /// Child data object for settlements. It is built from this object's CommandBuilder and
        /// SyncTaskProvider, so the fragments it adds during BuildSaveCommand go into the same
        /// builder as the installment's own fragments. Assigning one built on a different builder
        /// would send the settlements to a separate command.
        /// </summary>
        public LiquidacaoTituloReceber LiquidacaoTituloReceber { get; set; }

        /// <summary>
        /// Hands the given builder and provider to the base first; the child is then built from the
        /// base's CommandBuilder and SyncTaskProvider properties rather than from the raw
        /// arguments.
        /// </summary>
        public TituloReceber(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base(commandBuilder, syncTaskProvider, Default.TituloReceber) 
        {
            LiquidacaoTituloReceber = new LiquidacaoTituloReceber(this.CommandBuilder, this.SyncTaskProvider);
        }
        
        /// <summary>
        /// The base constructor runs before this body, so the CommandBuilder and SyncTaskProvider
        /// passed to the child are whatever the base set up without arguments.
        /// </summary>
        public TituloReceber() : base(Default.TituloReceber) 
        {
            LiquidacaoTituloReceber = new LiquidacaoTituloReceber(this.CommandBuilder, this.SyncTaskProvider);
        }

        /// <summary>
        /// Selects every column of the flattened view and keeps only rows whose ID is also returned
        /// by dbo.GetItem for the current Credentials string, which is formatted into the text. The
        /// (nolock) hint reads without taking shared locks, so rows from uncommitted writes can
        /// appear. The view's columns are named with dotted paths such as
        /// Fatura.Cliente.Empresa.CNPJ, and both ConvertData and QueryAll address them by those
        /// names.
        /// </summary>
        protected override string GetQuery()
        {
            string query = string.Format(@"
                select a.*
                    from [CTituloReceber] a (nolock)
                        join dbo.GetItem('{0}') ai on a.ID = ai.ID
                    ", Credentials);
            return query;
        }

        /// <summary>
        /// Turns each row dictionary into one entity, one to one and in the same order. The dotted
        /// column keys are split back into nested objects: for example,
        /// "Boleto.Carteira.Banco.Nome" becomes the Nome of the Banco inside the Carteira inside
        /// the Boleto. Every nested object is created for every row, even when its columns are
        /// null.
        /// </summary>
        protected override List<entities.TituloReceber> ConvertData(List<Dictionary<string, object>> data)
        {
            // ValorAtualizado is not a column. It is computed here from the three open amounts,
            // each read with a fallback argument of 0. For example, ValorEmAberto 100.00,
            // ValorMultaEmAberto 2.00 and ValorJurosEmAberto 0.50 give 102.50. Codigo, Nome and
            // Descricao use ?.ToString(), while the other text columns call ToString() directly on
            // the GetValue result.
            var ret = data.Select(item => new entities.TituloReceber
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
                Fatura = new entities.FaturaReceber {
                    ID = item.GetValue("Fatura.ID").ToGuid(),
                    Codigo = item.GetValue("Fatura.Codigo").ToString(),
                    Nome = item.GetValue("Fatura.Nome").ToString(),
                    Cliente = new Cliente 
                    {
                        Empresa = new entities.Empresa { 
                            ID = item.GetValue("Fatura.Cliente.Empresa.ID").ToGuid(),
                            Codigo = item.GetValue("Fatura.Cliente.Empresa.Codigo").ToString(),
                            Nome = item.GetValue("Fatura.Cliente.Empresa.Nome").ToString(),
                            CNPJ = item.GetValue("Fatura.Cliente.Empresa.CNPJ").ToString(),
                        },
                        Contato = new entities.Contato
                        {
                            ID = item.GetValue("Fatura.Cliente.Contato.ID").ToGuid(),
                            Codigo = item.GetValue("Fatura.Cliente.Contato.Codigo").ToString(),
                            Nome = item.GetValue("Fatura.Cliente.Contato.Nome").ToString(),
                            CPF = item.GetValue("Fatura.Cliente.Contato.CPF").ToString(),
                        },
                    },
                    Filial = new Filial
                    {
                        CodigoLoja = item.GetValue("Fatura.Filial.CodigoLoja").ToString(),
                        Empresa = new entities.Empresa
                        {
                            ID = item.GetValue("Fatura.Filial.Empresa.ID").ToGuid(),
                            Codigo = item.GetValue("Fatura.Filial.Empresa.Codigo").ToString(),
                            Nome = item.GetValue("Fatura.Filial.Empresa.Nome").ToString(),
                            CNPJ = item.GetValue("Fatura.Filial.Empresa.CNPJ").ToString(),
                        },
                    },
                    Emissao = item.GetValue("Fatura.Emissao").ToDateTime(),
                    Indice = new entities.IndiceMonetario
                    {
                        ID = item.GetValue("Fatura.Indice.ID").ToGuid(),
                        Codigo = item.GetValue("Fatura.Indice.Codigo").ToString(),
                        Nome = item.GetValue("Fatura.Indice.Nome").ToString(),
                    },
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
                Competencia = new entities.Competencia {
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
                Categoria = new entities.CategoriaFinanceira
                {
                    ID = item.GetValue("Categoria.ID").ToGuid(),
                    Codigo = item.GetValue("Categoria.Codigo").ToString(),
                    Nome = item.GetValue("Categoria.Nome").ToString(),
                },
                Subcategoria = new entities.CategoriaFinanceira
                {
                    ID = item.GetValue("Subcategoria.ID").ToGuid(),
                    Codigo = item.GetValue("Subcategoria.Codigo").ToString(),
                    Nome = item.GetValue("Subcategoria.Nome").ToString(),
                    IndicadorDRE = item.GetValue("Subcategoria.IndicadorDRE").ToEnumNullable<IndicadorDRE>(),
                },
                ContaAnalitica = new entities.ContaContabil {
                    ID = item.GetValue("ContaAnalitica.ID").ToGuid(),
                    Codigo = item.GetValue("ContaAnalitica.Codigo").ToString(),
                    Nome = item.GetValue("ContaAnalitica.Nome").ToString(),
                },
                RateioCentroCusto = new entities.RateioCentroCusto {
                    ID = item.GetValue("RateioCentroCusto.ID").ToGuid(),
                    Codigo = item.GetValue("RateioCentroCusto.Codigo").ToString(),
                    Nome = item.GetValue("RateioCentroCusto.Nome").ToString(),
                },
                NumeroNotaFiscal = item.GetValue("NumeroNotaFiscal").ToString(),
                UrlNotaFiscal = item.GetValue("UrlNotaFiscal").ToString(),
                IndicaConciliado = item.GetValue("IndicaConciliado").ToBoolean(),
                IndicaProvisao = item.GetValue("IndicaProvisao").ToBoolean(),
                Boleto = new BoletoBancario
                {
                    CodigoBancario = item.GetValue("Boleto.CodigoBancario").ToString(),
                    CodigoBarras = item.GetValue("Boleto.CodigoBarras").ToString(),
                    Carteira = new entities.CarteiraCobranca {
                        ID = item.GetValue("Boleto.Carteira.ID").ToGuid(),
                        Codigo = item.GetValue("Boleto.Carteira.Codigo").ToString(),
                        Banco = new entities.Banco
                        {
                            ID = item.GetValue("Boleto.Carteira.Banco.ID").ToGuid(),
                            Codigo = item.GetValue("Boleto.Carteira.Banco.Codigo").ToString(),
                            Nome = item.GetValue("Boleto.Carteira.Banco.Nome").ToString(),
                        },
                        ContaCorrente = new entities.ContaContabil
                        {
                            ID = item.GetValue("Boleto.Carteira.ContaCorrente.ID").ToGuid(),
                            Codigo = item.GetValue("Boleto.Carteira.ContaCorrente.Codigo").ToString(),
                            Nome = item.GetValue("Boleto.Carteira.ContaCorrente.Nome").ToString(),
                            ContaCorrente = item.GetValue("Boleto.Carteira.ContaCorrente.ContaCorrente").ToString(),
                        },
                        Cedente = new CarteiraCobrancaCedente
                        {
                            Codigo = item.GetValue("Boleto.Carteira.Cedente.Codigo").ToString(),
                            Nome = item.GetValue("Boleto.Carteira.Cedente.Nome").ToString(),
                            Endereco = item.GetValue("Boleto.Carteira.Cedente.Endereco").ToString(),
                            Especie = item.GetValue("Boleto.Carteira.Cedente.Especie").ToString(),
                            Aceite = item.GetValue("Boleto.Carteira.Cedente.Aceite").ToBoolean(),
                            Prazo = item.GetValue("Boleto.Carteira.Cedente.Prazo").ToInt32(0),
                            InstrucaoBancaria = item.GetValue("Boleto.Carteira.Cedente.InstrucaoBancaria").ToString(),
                            Ativo = item.GetValue("Boleto.Carteira.Cedente.Ativo").ToBoolean(),
                        },
                        Tarifa = new CarteiraCobrancaTarifa
                        {
                            Entrada = item.GetValue("Boleto.Carteira.Tarifa.Entrada").ToDecimal(0),
                            Baixa = item.GetValue("Boleto.Carteira.Tarifa.Baixa").ToDecimal(0),
                            Liquidacao = item.GetValue("Boleto.Carteira.Tarifa.Liquidacao").ToDecimal(0),
                        },
                    },
                },
                MovimentacaoConta = new entities.MovimentacaoConta {
                    ID = item.GetValue("MovimentacaoConta.ID").ToGuid(),
                    Codigo = item.GetValue("MovimentacaoConta.Codigo").ToString(),
                    Data = item.GetValue("MovimentacaoConta.Data").ToDateTime(),
                    IndicaConciliado = item.GetValue("MovimentacaoConta.IndicaConciliado").ToBoolean(),
                },
            }).ToList();
            // The list is materialised by ToList, so callers receive a finished list and the
            // lambda does not run again when the result is enumerated.
            return ret;
        }
   
        /// <summary>
        /// Builds the final SQL text from the base query plus up to four kinds of conditions. These
        /// are a free-text key search (chaves), exact or pattern matches from filtro, inclusive
        /// lower bounds from filtroDe and inclusive upper bounds from filtroAte. Any of the three
        /// entity arguments may be null, and then that group is skipped. All values are formatted
        /// into the SQL text rather than passed as parameters.
        /// </summary>
        public string QueryAll(string chaves, entities.TituloReceber filtro, entities.TituloReceber filtroDe, entities.TituloReceber filtroAte)
        {
            // Starts from the inherited Query text. If no condition is produced, that text is
            // returned unchanged, without the outer wrap.
            string ret = Query;
            // Every condition below is appended with a leading " and ", so this string either
            // stays empty or begins with exactly those five characters, which the final wrap cuts
            // off. The key search looks at the listed text columns and also at an exists clause
            // over COrigemFaturaReceber. That clause refers to the outer alias "sw", which must
            // match the alias used when the query is wrapped at the end.
            string where = string.Empty;
            where += BuildChavesWhereBase(new[] {
                "coalesce(Codigo, '')",
                "coalesce(Nome, '')",
                "coalesce([Fatura.Cliente.Empresa.Nome], '')",
                "coalesce([Fatura.Cliente.Empresa.CNPJ], '')",
                "coalesce([Fatura.Cliente.Contato.Nome], '')",
                "coalesce([Fatura.Cliente.Contato.CPF], '')",
                "coalesce([Fatura.Filial.Empresa.Nome], '')",
                "coalesce([Fatura.Filial.Empresa.CNPJ], '')",
                "coalesce([Categoria.Nome], '')",
                "coalesce([Subcategoria.Nome], '')",
                "coalesce([Boleto.CodigoBancario], '')",
                "coalesce([Boleto.CodigoBarras], '')",
            }, chaves, $@"exists(select null from [COrigemFaturaReceber] t0 (nolock) where sw.[Fatura.ID] = t0.[Fatura.ID] and t0.[Origem.Codigo] + t0.[Origem.Nome] like '{chaves.ToSqlSearchKey()}')", true, "sw");
            // BuildPartialWhereBase adds conditions for the entity's own fields, and the blocks
            // below add conditions for nested references. Each nested block runs only when that
            // reference is non-null. Inside a block, a Guid.Empty ID or blank text adds nothing,
            // so a filter object left at its defaults narrows nothing.
            if (filtro != null)
            {
                where += BuildPartialWhereBase(filtro);
                if (filtro.Fatura != null)
                {
                    if (filtro.Fatura.ID != Guid.Empty) where += $" and [Fatura.ID] = '{filtro.Fatura.ID}'";
                    // Codigo values are matched with like on the ToSqlWildcard result as is. Nome
                    // values get a trailing % appended, so a name filter of "Ana" also matches
                    // "Ana Paula" and any other name that starts with it.
                    if (!string.IsNullOrWhiteSpace(filtro.Fatura.Codigo)) where += $" and [Fatura.Codigo] like '{filtro.Fatura.Codigo.ToSqlWildcard()}'";
                    if (!string.IsNullOrWhiteSpace(filtro.Fatura.Nome)) where += $" and [Fatura.Nome] like '{filtro.Fatura.Nome.ToSqlWildcard()}%'";
                    // The null-conditional means a filter whose Cliente is null skips this block,
                    // as does a Cliente whose Empresa is null.
                    if (filtro.Fatura.Cliente?.Empresa != null)
                    {
                        if (filtro.Fatura.Cliente.Empresa.ID != Guid.Empty) where += $" and [Fatura.Cliente.Empresa.ID] = '{filtro.Fatura.Cliente.Empresa.ID}'";
                        if (!string.IsNullOrWhiteSpace(filtro.Fatura.Cliente.Empresa.Codigo)) where += $" and [Fatura.Cliente.Empresa.Codigo] like '{filtro.Fatura.Cliente.Empresa.Codigo.ToSqlWildcard()}'";
                        if (!string.IsNullOrWhiteSpace(filtro.Fatura.Cliente.Empresa.Nome)) where += $" and [Fatura.Cliente.Empresa.Nome] like '{filtro.Fatura.Cliente.Empresa.Nome.ToSqlWildcard()}%'";
                        if (!string.IsNullOrWhiteSpace(filtro.Fatura.Cliente.Empresa.CNPJ))
                        {
                            // The CNPJ is reduced to its digits, parsed as an unsigned number and
                            // printed with the mask. Both "12345678000190" and
                            // "12.345.678/0001-90" become "12.345.678/0001-90", and the 0
                            // placeholders restore leading zeros that parsing dropped. The masked
                            // value is written back into the caller's filter object. The condition
                            // then accepts either the masked form or the digits-only form stored
                            // in the column. Text with no digits leaves an empty string, on which
                            // Convert.ToUInt64 throws.
                            filtro.Fatura.Cliente.Empresa.CNPJ = Convert.ToUInt64(Regex.Replace(filtro.Fatura.Cliente.Empresa.CNPJ, @"[^\d]", "")).ToString(@"00\.000\.000\/0000\-00");
                            where += $" and [Fatura.Cliente.Empresa.CNPJ] in ('{filtro.Fatura.Cliente.Empresa.CNPJ}', '{Regex.Replace(filtro.Fatura.Cliente.Empresa.CNPJ, @"[^\d]", "")}')";
                        }
                    }
                    // Same pattern as the client company block above, applied to the client
                    // contact, with CPF in place of CNPJ.
                    if (filtro.Fatura.Cliente?.Contato != null)
                    {
                        if (filtro.Fatura.Cliente.Contato.ID != Guid.Empty) where += $" and [Fatura.Cliente.Contato.ID] = '{filtro.Fatura.Cliente.Contato.ID}'";
                        if (!string.IsNullOrWhiteSpace(filtro.Fatura.Cliente.Contato.Codigo)) where += $" and [Fatura.Cliente.Contato.Codigo] like '{filtro.Fatura.Cliente.Contato.Codigo.ToSqlWildcard()}'";
                        if (!string.IsNullOrWhiteSpace(filtro.Fatura.Cliente.Contato.Nome)) where += $" and [Fatura.Cliente.Contato.Nome] like '{filtro.Fatura.Cliente.Contato.Nome.ToSqlWildcard()}%'";
                        if (!string.IsNullOrWhiteSpace(filtro.Fatura.Cliente.Contato.CPF))
                        {
                            // Same digit-stripping and masking as the CNPJ, but with the CPF mask.
                            // "12345678901" becomes "123.456.789-01", and "1234567890" is padded
                            // to "012.345.678-90". The masked text is written back into the filter
                            // object, and the condition then accepts either form.
                            filtro.Fatura.Cliente.Contato.CPF = Convert.ToUInt64(Regex.Replace(filtro.Fatura.Cliente.Contato.CPF, @"[^\d]", "")).ToString(@"000\.000\.000\-00");
                            where += $" and [Fatura.Cliente.Contato.CPF] in ('{filtro.Fatura.Cliente.Contato.CPF}', '{Regex.Replace(filtro.Fatura.Cliente.Contato.CPF, @"[^\d]", "")}')";
                        }
                    }
                    // The whole branch block, CodigoLoja included, is entered only when
                    // Filial.Empresa is non-null. A filter that sets only CodigoLoja and leaves
                    // Empresa null therefore adds nothing.
                    if (filtro.Fatura.Filial?.Empresa != null)
                    {
                        if (!string.IsNullOrWhiteSpace(filtro.Fatura.Filial.CodigoLoja)) where += $" and [Fatura.Filial.CodigoLoja] like '{filtro.Fatura.Filial.CodigoLoja.ToSqlWildcard()}'";
                        if (filtro.Fatura.Filial.Empresa.ID != Guid.Empty) where += $" and [Fatura.Filial.Empresa.ID] = '{filtro.Fatura.Filial.Empresa.ID}'";
                        if (!string.IsNullOrWhiteSpace(filtro.Fatura.Filial.Empresa.Codigo)) where += $" and [Fatura.Filial.Empresa.Codigo] like '{filtro.Fatura.Filial.Empresa.Codigo.ToSqlWildcard()}'";
                        if (!string.IsNullOrWhiteSpace(filtro.Fatura.Filial.Empresa.Nome)) where += $" and [Fatura.Filial.Empresa.Nome] like '{filtro.Fatura.Filial.Empresa.Nome.ToSqlWildcard()}%'";
                        if (!string.IsNullOrWhiteSpace(filtro.Fatura.Filial.Empresa.CNPJ))
                        {
                            // Branch company CNPJ, normalised and matched in both forms exactly as
                            // the client company CNPJ is.
                            filtro.Fatura.Filial.Empresa.CNPJ = Convert.ToUInt64(Regex.Replace(filtro.Fatura.Filial.Empresa.CNPJ, @"[^\d]", "")).ToString(@"00\.000\.000\/0000\-00");
                            where += $" and [Fatura.Filial.Empresa.CNPJ] in ('{filtro.Fatura.Filial.Empresa.CNPJ}', '{Regex.Replace(filtro.Fatura.Filial.Empresa.CNPJ, @"[^\d]", "")}')";
                        }
                    }
                    // The monetary index filter follows the same rule: the ID is compared exactly,
                    // Codigo is matched as is and Nome is matched as a prefix.
                    if (filtro.Fatura.Indice != null)
                    {
                        if (filtro.Fatura.Indice.ID != Guid.Empty) where += $" and [Fatura.Indice.ID] = '{filtro.Fatura.Indice.ID}'";
                        if (!string.IsNullOrWhiteSpace(filtro.Fatura.Indice.Codigo)) where += $" and [Fatura.Indice.Codigo] like '{filtro.Fatura.Indice.Codigo.ToSqlWildcard()}'";
                        if (!string.IsNullOrWhiteSpace(filtro.Fatura.Indice.Nome)) where += $" and [Fatura.Indice.Nome] like '{filtro.Fatura.Indice.Nome.ToSqlWildcard()}%'";
                    }
                }
                // Categoria and Subcategoria are filtered on separate column sets, so a filter can
                // target either level or both at once.
                if (filtro.Categoria != null)
                {
                    if (filtro.Categoria.ID != Guid.Empty) where += $" and [Categoria.ID] = '{filtro.Categoria.ID}'";
                    if (!string.IsNullOrWhiteSpace(filtro.Categoria.Codigo)) where += $" and [Categoria.Codigo] like '{filtro.Categoria.Codigo.ToSqlWildcard()}'";
                    if (!string.IsNullOrWhiteSpace(filtro.Categoria.Nome)) where += $" and [Categoria.Nome] like '{filtro.Categoria.Nome.ToSqlWildcard()}%'";
                }
                // Subcategoria filter; IndicadorDRE is not filtered here.
                if (filtro.Subcategoria != null)
                {
                    if (filtro.Subcategoria.ID != Guid.Empty) where += $" and [Subcategoria.ID] = '{filtro.Subcategoria.ID}'";
                    if (!string.IsNullOrWhiteSpace(filtro.Subcategoria.Codigo)) where += $" and [Subcategoria.Codigo] like '{filtro.Subcategoria.Codigo.ToSqlWildcard()}'";
                    if (!string.IsNullOrWhiteSpace(filtro.Subcategoria.Nome)) where += $" and [Subcategoria.Nome] like '{filtro.Subcategoria.Nome.ToSqlWildcard()}%'";
                }
                // Analytic account filter on its ID, Codigo and Nome columns.
                if (filtro.ContaAnalitica != null)
                {
                    if (filtro.ContaAnalitica.ID != Guid.Empty) where += $" and [ContaAnalitica.ID] = '{filtro.ContaAnalitica.ID}'";
                    if (!string.IsNullOrWhiteSpace(filtro.ContaAnalitica.Codigo)) where += $" and [ContaAnalitica.Codigo] like '{filtro.ContaAnalitica.Codigo.ToSqlWildcard()}'";
                    if (!string.IsNullOrWhiteSpace(filtro.ContaAnalitica.Nome)) where += $" and [ContaAnalitica.Nome] like '{filtro.ContaAnalitica.Nome.ToSqlWildcard()}%'";
                }
                // Cost-centre split filter on its ID, Codigo and Nome columns.
                if (filtro.RateioCentroCusto != null)
                {
                    if (filtro.RateioCentroCusto.ID != Guid.Empty) where += $" and [RateioCentroCusto.ID] = '{filtro.RateioCentroCusto.ID}'";
                    if (!string.IsNullOrWhiteSpace(filtro.RateioCentroCusto.Codigo)) where += $" and [RateioCentroCusto.Codigo] like '{filtro.RateioCentroCusto.Codigo.ToSqlWildcard()}'";
                    if (!string.IsNullOrWhiteSpace(filtro.RateioCentroCusto.Nome)) where += $" and [RateioCentroCusto.Nome] like '{filtro.RateioCentroCusto.Nome.ToSqlWildcard()}%'";
                }
                // Accrual period filter. Inicio and Termino are not filtered, only ID, Codigo and
                // Nome.
                if (filtro.Competencia != null)
                {
                    if (filtro.Competencia.ID != Guid.Empty) where += $" and [Competencia.ID] = '{filtro.Competencia.ID}'";
                    if (!string.IsNullOrWhiteSpace(filtro.Competencia.Codigo)) where += $" and [Competencia.Codigo] like '{filtro.Competencia.Codigo.ToSqlWildcard()}'";
                    if (!string.IsNullOrWhiteSpace(filtro.Competencia.Nome)) where += $" and [Competencia.Nome] like '{filtro.Competencia.Nome.ToSqlWildcard()}%'";
                }
                // Slip filters nest three levels deep (Boleto, then Carteira, then Banco,
                // ContaCorrente or Cedente). Each level is checked only when its parent is
                // non-null.
                if (filtro.Boleto != null)
                {
                    if (!string.IsNullOrWhiteSpace(filtro.Boleto.CodigoBancario)) where += $" and [Boleto.CodigoBancario] like '{filtro.Boleto.CodigoBancario.ToSqlWildcard()}'";
                    if (!string.IsNullOrWhiteSpace(filtro.Boleto.CodigoBarras)) where += $" and [Boleto.CodigoBarras] like '{filtro.Boleto.CodigoBarras.ToSqlWildcard()}'";
                    // Portfolio filters. The portfolio ID is not filtered here, only its Codigo
                    // and the references beneath it.
                    if (filtro.Boleto.Carteira != null)
                    {
                        if (!string.IsNullOrWhiteSpace(filtro.Boleto.Carteira.Codigo)) where += $" and [Boleto.Carteira.Codigo] like '{filtro.Boleto.Carteira.Codigo.ToSqlWildcard()}'";
                        // Bank filter inside the portfolio.
                        if (filtro.Boleto.Carteira.Banco != null) 
                        {
                            if (filtro.Boleto.Carteira.Banco.ID != Guid.Empty) where += $" and [Boleto.Carteira.Banco.ID] = '{filtro.Boleto.Carteira.Banco.ID}'";
                            if (!string.IsNullOrWhiteSpace(filtro.Boleto.Carteira.Banco.Codigo)) where += $" and [Boleto.Carteira.Banco.Codigo] like '{filtro.Boleto.Carteira.Banco.Codigo.ToSqlWildcard()}'";
                            if (!string.IsNullOrWhiteSpace(filtro.Boleto.Carteira.Banco.Nome)) where += $" and [Boleto.Carteira.Banco.Nome] like '{filtro.Boleto.Carteira.Banco.Nome.ToSqlWildcard()}%'";
                        }                                                
                        // Settlement account filter inside the portfolio. Its ContaCorrente text
                        // field is read by ConvertData but is not filtered here.
                        if (filtro.Boleto.Carteira.ContaCorrente != null) 
                        {
                            if (filtro.Boleto.Carteira.ContaCorrente.ID != Guid.Empty) where += $" and [Boleto.Carteira.ContaCorrente.ID] = '{filtro.Boleto.Carteira.ContaCorrente.ID}'";
                            if (!string.IsNullOrWhiteSpace(filtro.Boleto.Carteira.ContaCorrente.Codigo)) where += $" and [Boleto.Carteira.ContaCorrente.Codigo] like '{filtro.Boleto.Carteira.ContaCorrente.Codigo.ToSqlWildcard()}'";
                            if (!string.IsNullOrWhiteSpace(filtro.Boleto.Carteira.ContaCorrente.Nome)) where += $" and [Boleto.Carteira.ContaCorrente.Nome] like '{filtro.Boleto.Carteira.ContaCorrente.Nome.ToSqlWildcard()}%'";  
                        }
                        // Assignor filters. Nome, Endereco and InstrucaoBancaria are prefix
                        // matches, while Codigo and Especie are matched as given.
                        if (filtro.Boleto.Carteira.Cedente != null)
                        {
                            if (!string.IsNullOrWhiteSpace(filtro.Boleto.Carteira.Cedente.Codigo)) where += $" and [Boleto.Carteira.Cedente.Codigo] like '{filtro.Boleto.Carteira.Cedente.Codigo.ToSqlWildcard()}'";
                            if (!string.IsNullOrWhiteSpace(filtro.Boleto.Carteira.Cedente.Nome)) where += $" and [Boleto.Carteira.Cedente.Nome] like '{filtro.Boleto.Carteira.Cedente.Nome.ToSqlWildcard()}%'";
                            if (!string.IsNullOrWhiteSpace(filtro.Boleto.Carteira.Cedente.Endereco)) where += $" and [Boleto.Carteira.Cedente.Endereco] like '{filtro.Boleto.Carteira.Cedente.Endereco.ToSqlWildcard()}%'";
                            if (!string.IsNullOrWhiteSpace(filtro.Boleto.Carteira.Cedente.Especie)) where += $" and [Boleto.Carteira.Cedente.Especie] like '{filtro.Boleto.Carteira.Cedente.Especie.ToSqlWildcard()}'";
                            // A nullable bool interpolates as "True" or "False", and SQL Server
                            // converts those strings when comparing them with a bit column. This
                            // check uses the nullable itself, whereas Prazo and Ativo use .Value;
                            // both produce the same text once HasValue holds.
                            if (filtro.Boleto.Carteira.Cedente.Aceite.HasValue) where += $" and [Boleto.Carteira.Cedente.Aceite] = '{filtro.Boleto.Carteira.Cedente.Aceite}'";
                            if (filtro.Boleto.Carteira.Cedente.Prazo.HasValue) where += $" and [Boleto.Carteira.Cedente.Prazo] = '{filtro.Boleto.Carteira.Cedente.Prazo.Value}'";
                            if (filtro.Boleto.Carteira.Cedente.Ativo.HasValue) where += $" and [Boleto.Carteira.Cedente.Ativo] = '{filtro.Boleto.Carteira.Cedente.Ativo.Value}'";
                            if (!string.IsNullOrWhiteSpace(filtro.Boleto.Carteira.Cedente.InstrucaoBancaria)) where += $" and [Boleto.Carteira.Cedente.InstrucaoBancaria] like '{filtro.Boleto.Carteira.Cedente.InstrucaoBancaria.ToSqlWildcard()}%'";
                        }
                    }
                }
                // Invoice number and URL are matched without an appended %, so only wildcards
                // produced by ToSqlWildcard widen the match.
                if (!string.IsNullOrWhiteSpace(filtro.NumeroNotaFiscal)) where += $" and [NumeroNotaFiscal] like '{filtro.NumeroNotaFiscal.ToSqlWildcard()}'";
                if (!string.IsNullOrWhiteSpace(filtro.UrlNotaFiscal)) where += $" and [UrlNotaFiscal] like '{filtro.UrlNotaFiscal.ToSqlWildcard()}'";
                // A null flag adds nothing. Only an explicit true or false restricts the rows.
                if (filtro.IndicaConciliado.HasValue) where += $" and [IndicaConciliado] = '{filtro.IndicaConciliado.Value}'";
                if (filtro.IndicaProvisao.HasValue) where += $" and [IndicaProvisao] = '{filtro.IndicaProvisao.Value}'";
            }
            // Lower bounds are inclusive (>=). Each bound applies only when set, so filtroDe and
            // filtroAte can be used alone or together to form a closed range.
            if (filtroDe != null)
            {
                if (filtroDe.Fatura != null)
                {
                    // Emission date lower bound, formatted through ToSqlString like the other
                    // dates and amounts.
                    if (filtroDe.Fatura.Emissao != null)
                    {
                        where += $" and [Fatura.Emissao] >= '{filtroDe.Fatura.Emissao.ToSqlString()}'";
                    }
                    // NumeroParcelas is interpolated directly, without ToSqlString, unlike the
                    // other bounds.
                    if (filtroDe.Fatura.NumeroParcelas != null)
                    {
                        where += $" and [Fatura.NumeroParcelas] >= '{filtroDe.Fatura.NumeroParcelas}'";
                    }
                    if (filtroDe.Fatura.JurosMoraDia != null)
                    {
                        where += $" and [Fatura.JurosMoraDia] >= '{filtroDe.Fatura.JurosMoraDia.ToSqlString()}'";
                    }
                    if (filtroDe.Fatura.MultaPorAtraso != null)
                    {
                        where += $" and [Fatura.MultaPorAtraso] >= '{filtroDe.Fatura.MultaPorAtraso.ToSqlString()}'";
                    }
                }
                // Due date lower bound. VencimentoOriginal below is bounded separately, so a
                // rescheduled installment can be filtered on either date.
                if (filtroDe.Vencimento != null)
                {
                    where += $" and [Vencimento] >= '{filtroDe.Vencimento.ToSqlString()}'";
                }
                if (filtroDe.VencimentoOriginal != null)
                {
                    where += $" and [VencimentoOriginal] >= '{filtroDe.VencimentoOriginal.ToSqlString()}'";
                }
                // Amount bounds use HasValue, while the date and invoice bounds above compare
                // against null. For nullable values both checks behave the same.
                if (filtroDe.ValorOriginal.HasValue)
                {
                    where += $" and [ValorOriginal] >= '{filtroDe.ValorOriginal.ToSqlString()}'";
                }
                if (filtroDe.ValorEmAberto.HasValue)
                {
                    where += $" and [ValorEmAberto] >= '{filtroDe.ValorEmAberto.ToSqlString()}'";
                }
                if (filtroDe.ValorLiquidado.HasValue)
                {
                    where += $" and [ValorLiquidado] >= '{filtroDe.ValorLiquidado.ToSqlString()}'";
                }
                if (filtroDe.ValorAbatido.HasValue)
                {
                    where += $" and [ValorAbatido] >= '{filtroDe.ValorAbatido.ToSqlString()}'";
                }
            }
            // Upper bounds are inclusive (<=) and mirror the filtroDe block field for field. A
            // date upper bound uses whatever time part ToSqlString produces, so a bare date does
            // not by itself cover the whole day.
            if (filtroAte != null)
            {
                if (filtroAte.Fatura != null)
                {
                    // Emission date upper bound.
                    if (filtroAte.Fatura.Emissao != null)
                    {
                        where += $" and [Fatura.Emissao] <= '{filtroAte.Fatura.Emissao.ToSqlString()}'";
                    }
                    // NumeroParcelas is again interpolated without ToSqlString.
                    if (filtroAte.Fatura.NumeroParcelas != null)
                    {
                        where += $" and [Fatura.NumeroParcelas] <= '{filtroAte.Fatura.NumeroParcelas}'";
                    }
                    if (filtroAte.Fatura.JurosMoraDia != null)
                    {
                        where += $" and [Fatura.JurosMoraDia] <= '{filtroAte.Fatura.JurosMoraDia.ToSqlString()}'";
                    }
                    if (filtroAte.Fatura.MultaPorAtraso != null)
                    {
                        where += $" and [Fatura.MultaPorAtraso] <= '{filtroAte.Fatura.MultaPorAtraso.ToSqlString()}'";
                    }
                }
                // Due date upper bound.
                if (filtroAte.Vencimento != null)
                {
                    where += $" and [Vencimento] <= '{filtroAte.Vencimento.ToSqlString()}'";
                }
                if (filtroAte.VencimentoOriginal != null)
                {
                    where += $" and [VencimentoOriginal] <= '{filtroAte.VencimentoOriginal.ToSqlString()}'";
                }
                // Amount upper bounds, checked with HasValue like the lower bounds.
                if (filtroAte.ValorOriginal.HasValue)
                {
                    where += $" and [ValorOriginal] <= '{filtroAte.ValorOriginal.ToSqlString()}'";
                }
                if (filtroAte.ValorEmAberto.HasValue)
                {
                    where += $" and [ValorEmAberto] <= '{filtroAte.ValorEmAberto.ToSqlString()}'";
                }
                if (filtroAte.ValorLiquidado.HasValue)
                {
                    where += $" and [ValorLiquidado] <= '{filtroAte.ValorLiquidado.ToSqlString()}'";
                }
                if (filtroAte.ValorAbatido.HasValue)
                {
                    where += $" and [ValorAbatido] <= '{filtroAte.ValorAbatido.ToSqlString()}'";
                }
            }
            // Wraps the base query as a derived table named sw, which is the alias the key-search
            // exists clause refers to. Substring(5) removes the leading " and " of the first
            // condition. For example, " and [Vencimento] >= '...'" becomes "[Vencimento] >=
            // '...'". This relies on every appended fragment, including those returned by the base
            // helpers, starting with that five-character prefix.
            if (!string.IsNullOrWhiteSpace(where)) ret = $"select * from ({ret}) sw where {where.Substring(5)}";
            return ret;
        }

        /// <summary>
        /// Unbounded listing: no range filters, no sorting and no paging.
        /// </summary>
        public virtual List<entities.TituloReceber> GetAll(string chaves, entities.TituloReceber filtro)
        {
            return GetAll(chaves, filtro, null, null);
        }

        /// <summary>
        /// Paged listing without range filters. sortExpression, skip and take go to ExecuteReader
        /// unchanged.
        /// </summary>
        public virtual List<entities.TituloReceber> GetAll(string chaves, entities.TituloReceber filtro, string sortExpression, int skip, int take)
        {
            return GetAll(chaves, filtro, null, null, sortExpression, skip, take);
        }

        /// <summary>
        /// Row count under the same filters as the two-argument GetAll, with no range bounds.
        /// </summary>
        public virtual int Count(string chaves, entities.TituloReceber filtro)
        {
            return Count(chaves, filtro, null, null);
        }

        /// <summary>
        /// Builds the filtered query without range bounds and hands it to the inherited GroupAll.
        /// The expression, grouping and order arrays are applied on top of that text, and the last
        /// argument is passed as null.
        /// </summary>
        public virtual List<Dictionary<string, object>> GroupAll(string chaves, entities.TituloReceber filtro, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            var query = QueryAll(chaves, filtro, null, null);
            var ret = GroupAll(query, expressoes, agrupamentos, ordem, null);
            return ret;
        }

        /// <summary>
        /// Full pipeline: build the SQL, read every matching row as dictionaries, then map them to
        /// entities. With all filters null, it returns every row the credentials allow.
        /// </summary>
        public virtual List<entities.TituloReceber> GetAll(string chaves, entities.TituloReceber filtro, entities.TituloReceber filtroDe, entities.TituloReceber filtroAte)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte);
            var data = Command.ExecuteReader(query);
            var ret = ConvertData(data);
            return ret;
        }

        /// <summary>
        /// Same as the unpaged overload, except that sorting and paging are left to ExecuteReader,
        /// so only the requested page is mapped.
        /// </summary>
        public virtual List<entities.TituloReceber> GetAll(string chaves, entities.TituloReceber filtro, entities.TituloReceber filtroDe, entities.TituloReceber filtroAte, string sortExpression, int skip, int take)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte);
            var data = Command.ExecuteReader(query, sortExpression, skip, take);
            var ret = ConvertData(data);
            return ret;
        }

        /// <summary>
        /// Counts the rows of the fully filtered query by wrapping it as derived table sc. The
        /// scalar result is converted with a fallback argument of 0.
        /// </summary>
        public virtual int Count(string chaves, entities.TituloReceber filtro, entities.TituloReceber filtroDe, entities.TituloReceber filtroAte)
        {
            var query = $"select count(0) from ({QueryAll(chaves, filtro, filtroDe, filtroAte)}) sc";
            var ret = Command.ExecuteScalar(query).ToInt32(0);
            return ret;
        }

        /// <summary>
        /// Grouping over the fully filtered query, including range bounds. It matches the shorter
        /// overload when filtroDe and filtroAte are null.
        /// </summary>
        public virtual List<Dictionary<string, object>> GroupAll(string chaves, entities.TituloReceber filtro, entities.TituloReceber filtroDe, entities.TituloReceber filtroAte, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte);
            var ret = GroupAll(query, expressoes, agrupamentos, ordem, null);
            return ret;
        }

        /// <summary>
        /// Adds this installment's write to the shared CommandBuilder. Only IDs of referenced
        /// objects are stored; their other fields are ignored. A reference left null omits its
        /// column entirely, while a reference with Guid.Empty writes null through ToNullIfEmpty.
        /// Property names map to differently named table columns, such as Vencimento to DueDate and
        /// ValorOriginal to Amount.
        /// </summary>
        public override void BuildSaveCommand(entities.TituloReceber entity)
        {
            // The base call runs first, and ChangeKind is read only after it returns, both for the
            // table fragment and for the insert-only step below.
            base.BuildSaveCommand(entity);
            var table = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            // ID is added with an extra true argument and is also the key of the where clause
            // added further down.
            table.DataQuery.AddColumnItem("ID", entity.ID, true);
            // The invoice ID is written as given, without ToNullIfEmpty, unlike the other
            // references.
            if (entity.Fatura != null) table.DataQuery.AddColumnItem("ARInvoiceID", entity.Fatura.ID);
            table.DataQuery.AddColumnItem("OriginalDueDate", entity.VencimentoOriginal);
            table.DataQuery.AddColumnItem("DueDate", entity.Vencimento);
            if (entity.Competencia != null) table.DataQuery.AddColumnItem("AccrualMonthID", entity.Competencia.ID.ToNullIfEmpty());
            table.DataQuery.AddColumnItem("Amount", entity.ValorOriginal);
            table.DataQuery.AddColumnItem("Outstanding", entity.ValorEmAberto);
            table.DataQuery.AddColumnItem("PaidAmount", entity.ValorLiquidado);
            table.DataQuery.AddColumnItem("RebateAmount", entity.ValorAbatido);
            // Only Subcategoria is written, to FinancialCategoryID. The Categoria read by
            // ConvertData is not saved from here.
            if (entity.Subcategoria != null) table.DataQuery.AddColumnItem("FinancialCategoryID", entity.Subcategoria.ID.ToNullIfEmpty());
            if (entity.ContaAnalitica != null) table.DataQuery.AddColumnItem("AccountID", entity.ContaAnalitica.ID.ToNullIfEmpty());
            if (entity.MovimentacaoConta != null) table.DataQuery.AddColumnItem("AccountTransactionID", entity.MovimentacaoConta.ID.ToNullIfEmpty());
            if (entity.RateioCentroCusto != null) table.DataQuery.AddColumnItem("CostCenterSplittingID", entity.RateioCentroCusto.ID.ToNullIfEmpty());
            // The slip number and bar code are written only when Boleto is set, and the portfolio
            // only when Carteira is also set.
            if (entity.Boleto != null)
            {
                table.DataQuery.AddColumnItem("BankSlipNumber", entity.Boleto.CodigoBancario);
                table.DataQuery.AddColumnItem("BankBarCode", entity.Boleto.CodigoBarras);
                if(entity.Boleto.Carteira != null) table.DataQuery.AddColumnItem("BankPortfolioID", entity.Boleto.Carteira.ID.ToNullIfEmpty());
            }
            table.DataQuery.AddColumnItem("InvoiceNumber", entity.NumeroNotaFiscal);
            table.DataQuery.AddColumnItem("InvoiceUrl", entity.UrlNotaFiscal);
            // Null flags are stored as false, so a saved row always has a definite value in these
            // two columns.
            table.DataQuery.AddColumnItem("IsReconciled", entity.IndicaConciliado ?? false);
            table.DataQuery.AddColumnItem("IsForecast", entity.IndicaProvisao ?? false);
            // The row is addressed by ID. The same fragment serves inserts and updates, depending
            // on ChangeKind.
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
            // On insert only, a second fragment is added after the table fragment. It replaces
            // every '#' in the matching Object row's Code with the invoice code read through the
            // CTituloReceber view for this ID, so it depends on the installment row being visible
            // there when the fragment runs.
            if (ChangeKind == ChangeKind.Insert)
            {
                CommandBuilder.AddConstantFragment($@"
                    update [ao] set 
                        Code = replace([ao].[Code], '#', [a].[Fatura.Codigo])
                        from [CTituloReceber][a] (nolock)
                            join [Object][ao] on [a].[ID] = [ao].[ID]
                        where [a].[ID] = '{entity.ID}'
                    ");
            }
            // A null Liquidacoes list is treated as empty. Each settlement is added by the child
            // object to the same builder, after all of the installment's own fragments.
            foreach(var liq in entity.Liquidacoes ?? new List<entities.LiquidacaoTituloReceber>()) this.LiquidacaoTituloReceber.BuildSaveCommand(liq);
        }
    }
}
