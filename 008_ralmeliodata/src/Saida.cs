/*
 * Reads, filters, counts, groups, saves, deletes and cancels sale-out records of type
 * entities.Saida by building SQL text and passing it to the inherited Command and CommandBuilder.
 * Every read starts from GetQuery, which QueryAll wraps with filter clauses; GetAll, Count and
 * GroupAll all run that same composed text, and ConvertData turns the returned rows, keyed by
 * dotted column names, into nested entity graphs. Writes go through BuildSaveCommand and
 * BuildDeleteCommand, which append fragments to the shared CommandBuilder in parent-then-child or
 * child-then-parent order. Item rows are delegated to the ItemSaida helper created in each
 * constructor. The remaining public methods run stored procedures or hand-written batches directly
 * through Command instead of the builder.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;

#endregion

namespace ralmelio.data
{
    /// <summary>
    /// Data-access class for sale-out headers. The base class receives Classe.Default.Saida in both
    /// constructors, and the overrides below supply the read query, the row mapping and the save
    /// and delete fragments that the base class drives.
    /// </summary>
    public class Saida : BaseObject<entities.Saida>
    {
        #region Constructors

        /// <summary>
        /// The same commandBuilder and syncTaskProvider references go to both the base class and
        /// the ItemSaida helper. Item fragments therefore land in the same builder as the header
        /// fragments, which BuildSaveCommand depends on when it appends each item after the header.
        /// </summary>
        public Saida(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider):base(commandBuilder, syncTaskProvider, Classe.Default.Saida)
        {
            ItemSaida = new ItemSaida(commandBuilder, syncTaskProvider);
        }

        /// <summary>
        /// The base constructor runs before this body, so CommandBuilder and SyncTaskProvider
        /// already hold whatever the base class set up. ItemSaida is built from those inherited
        /// properties so that it shares the same builder as this object, as in the other
        /// constructor.
        /// </summary>
        public Saida():base(Classe.Default.Saida)
        {
            ItemSaida = new ItemSaida(CommandBuilder, SyncTaskProvider);
        }

        #endregion

        #region Overrides of BaseObject

        /// <summary>
        /// Produces the inner query that every read path wraps. It selects all CSaida columns,
        /// limited to the IDs that dbo.GetItem returns for the current Credentials. The SQL Server
        /// nolock hint reads without taking shared locks, so rows from uncommitted transactions can
        /// appear. Filter clauses in QueryAll and the keys in ConvertData refer to this query's
        /// column names, including the bracketed dotted aliases, so renaming a column here breaks
        /// both.
        /// </summary>
        protected override string GetQuery()
        {

            // Credentials is formatted in as text between single quotes. The alias a is needed
            // because the join compares a.ID with the ai.ID column of the function result.
            return string.Format(@"
                select a.*
                    from [CSaida] a (nolock)
                        join dbo.GetItem('{0}') ai on a.ID = ai.ID
                ", Credentials);

        }

        protected override List<entities.Saida> ConvertData(List<Dictionary<string, object>> data)
        {
            // Builds one entity per row dictionary, reading each property from a key that spells
            // its path, such as "Emitente.Empresa.CNPJ". Every nested object (Emitente,
            // Destinatario, Consumidor, addresses, NotaFiscal and the rest) is allocated for every
            // row whatever the values read, so callers never get null for these references and
            // must check the inner ID instead. Each ToEnum call is given a per-field enum member,
            // such as Aberta, Entrega or SemNfce, as its second argument.
            // NotaFiscal.NumeroModeloFiscal and NotaFiscal.Serie.Especie.NumeroModeloFiscal both
            // read the same column.
            var result = data.Select(item => new entities.Saida
            {
                ID = item.GetValue("ID").ToGuid(),
                Codigo = item.GetValue("Codigo").ToString(),
                Emitente = new Filial
                {
                    Empresa = new entities.Empresa
                    {
                        ID = item.GetValue("Emitente.Empresa.ID").ToGuid(),
                        Codigo = item.GetValue("Emitente.Empresa.Codigo").ToString(),
                        Nome = item.GetValue("Emitente.Empresa.Nome").ToString(),
                        CNPJ = item.GetValue("Emitente.Empresa.CNPJ").ToString()
                    },
                    CodigoLoja = item.GetValue("Emitente.CodigoLoja").ToString()
                },
                Destinatario = new entities.Empresa()
                {
                    ID = item.GetValue("Destinatario.ID").ToGuid(),
                    Codigo = item.GetValue("Destinatario.Codigo").ToString(),
                    Nome = item.GetValue("Destinatario.Nome").ToString(),
                    CNPJ = item.GetValue("Destinatario.CNPJ").ToString()
                },
                Consumidor = new entities.Contato
                {
                    ID = item.GetValue("Consumidor.ID").ToGuid(),
                    Codigo = item.GetValue("Consumidor.Codigo").ToString(),
                    Nome = item.GetValue("Consumidor.Nome").ToString(),
                    CPF = item.GetValue("Consumidor.CPF").ToString()
                },
                IndicaConsumidor = item.GetValue("IndicaConsumidor").ToBoolean(),
                NaturezaOperacao = new entities.NaturezaOperacao
                {
                    ID = item.GetValue("NaturezaOperacao.ID").ToGuid(),
                    Codigo = item.GetValue("NaturezaOperacao.Codigo").ToString(),
                    Nome = item.GetValue("NaturezaOperacao.Nome").ToString()
                },
                TabelaPreco = new entities.TabelaPreco
                {
                    ID = item.GetValue("TabelaPreco.ID").ToGuid(),
                    Codigo = item.GetValue("TabelaPreco.Codigo").ToString(),
                    Nome = item.GetValue("TabelaPreco.Nome").ToString()
                },
                CondicaoPagamento = new entities.CondicaoPagamento
                {
                    ID = item.GetValue("CondicaoPagamento.ID").ToGuid(),
                    Nome = item.GetValue("CondicaoPagamento.Nome").ToString(),
                    Codigo = item.GetValue("CondicaoPagamento.Codigo").ToString()
                },
                Status = item.GetValue("Status").ToEnum(entities.SaidaStatus.Aberta),
                Emissao = item.GetValue("Emissao").ToDateTime(),
                EnderecoCobranca = new entities.Endereco
                {
                    ID = item.GetValue("EnderecoCobranca.ID").ToGuid(),
                    Tipo = item.GetValue("EnderecoCobranca.Tipo").ToEnum(EnderecoTipo.Entrega),
                    Nome = item.GetValue("EnderecoCobranca.Nome").ToString(),
                    Linha1 = item.GetValue("EnderecoCobranca.Linha1").ToString(),
                    Linha2 = item.GetValue("EnderecoCobranca.Linha2").ToString(),
                    Linha3 = item.GetValue("EnderecoCobranca.Linha3").ToString(),
                    Bairro = item.GetValue("EnderecoCobranca.Bairro").ToString(),
                    Cidade = new Cidade
                    {
                        Nome = item.GetValue("EnderecoCobranca.Cidade.Nome").ToString(),
                        CodigoIBGE = item.GetValue("EnderecoCobranca.Cidade.CodigoIBGE").ToString()
                    },
                    Estado = new entities.Estado
                    {
                        Nome = item.GetValue("EnderecoCobranca.Estado.Nome").ToString(),
                        CodigoIBGE = item.GetValue("EnderecoCobranca.Estado.CodigoIBGE").ToString()
                    },
                    Cep = item.GetValue("EnderecoCobranca.Cep").ToString(),
                    Pais = item.GetValue("EnderecoCobranca.Pais").ToString()
                },
                EnderecoEntrega = new entities.Endereco
                {
                    ID = item.GetValue("EnderecoEntrega.ID").ToGuid(),
                    Tipo = item.GetValue("EnderecoEntrega.Tipo").ToEnum(EnderecoTipo.Entrega),
                    Nome = item.GetValue("EnderecoEntrega.Nome").ToString(),
                    Linha1 = item.GetValue("EnderecoEntrega.Linha1").ToString(),
                    Linha2 = item.GetValue("EnderecoEntrega.Linha2").ToString(),
                    Linha3 = item.GetValue("EnderecoEntrega.Linha3").ToString(),
                    Bairro = item.GetValue("EnderecoEntrega.Bairro").ToString(),
                    Cidade = new Cidade
                    {
                        Nome = item.GetValue("EnderecoEntrega.Cidade.Nome").ToString(),
                        CodigoIBGE = item.GetValue("EnderecoEntrega.Cidade.CodigoIBGE").ToString()
                    },
                    Estado = new entities.Estado
                    {
                        Nome = item.GetValue("EnderecoEntrega.Estado.Nome").ToString(),
                        CodigoIBGE = item.GetValue("EnderecoEntrega.Estado.CodigoIBGE").ToString()
                    },
                    Cep = item.GetValue("EnderecoEntrega.Cep").ToString(),
                    Pais = item.GetValue("EnderecoEntrega.Pais").ToString()
                },
                Notas = item.GetValue("Notas").ToString(),
                Quantidade = item.GetValue("Quantidade").ToDouble(),
                PercentualDesconto = item.GetValue("PercentualDesconto").ToFloat(),
                ValorSubtotal = item.GetValue("ValorSubtotal").ToDecimal(),
                ValorAcrescimo = item.GetValue("ValorAcrescimo").ToDecimal(),
                ValorDesconto = item.GetValue("ValorDesconto").ToDecimal(),
                ValorTotal = item.GetValue("ValorTotal").ToDecimal(),
                Gerente = new Vendedor
                {
                    Empresa = new entities.Empresa
                    {
                        ID = item.GetValue("Gerente.Empresa.ID").ToGuid(),
                        Codigo = item.GetValue("Gerente.Empresa.Codigo").ToString(),
                        Nome = item.GetValue("Gerente.Empresa.Nome").ToString(),
                        CNPJ = item.GetValue("Gerente.Empresa.CNPJ").ToString()
                    }
                },
                PercentualComissao = item.GetValue("PercentualComissao").ToFloat(),
                Representante = new Vendedor
                {
                    Empresa = new entities.Empresa
                    {
                        ID = item.GetValue("Representante.Empresa.ID").ToGuid(),
                        Codigo = item.GetValue("Representante.Empresa.Codigo").ToString(),
                        Nome = item.GetValue("Representante.Empresa.Nome").ToString(),
                        CNPJ = item.GetValue("Representante.Empresa.CNPJ").ToString()
                    }
                },
                PercentualComissaoGerente = item.GetValue("PercentualComissaoGerente").ToFloat(),
                SugestaoNotaFiscal = new SugestaoNotaFiscal
                {
                    Codigo = item.GetValue("SugestaoNotaFiscal.Codigo").ToString(),
                    CodigoSerie = item.GetValue("SugestaoNotaFiscal.CodigoSerie").ToString(),
                    NumeroModeloFiscal = item.GetValue("SugestaoNotaFiscal.NumeroModeloFiscal").ToString(),
                    ChaveAcesso = item.GetValue("SugestaoNotaFiscal.ChaveAcesso").ToString(),
                    TipoFrete = item.GetValue("SugestaoNotaFiscal.TipoFrete").ToEnumNullable<TipoFrete>(),
                    ValorFrete = item.GetValue("SugestaoNotaFiscal.ValorFrete").ToDecimal(),
                    Volume = new VolumeNotaFiscal
                    {
                        Marca = item.GetValue("SugestaoNotaFiscal.Volume.Marca").ToString(),
                        Quantidade = item.GetValue("SugestaoNotaFiscal.Volume.Quantidade").ToDouble(),
                        Tipo = item.GetValue("SugestaoNotaFiscal.Volume.Tipo").ToString()
                    },
                    Peso = new PesoNotaFiscal
                    {
                        Bruto = item.GetValue("SugestaoNotaFiscal.Peso.Bruto").ToDouble(),
                        Liquido = item.GetValue("SugestaoNotaFiscal.Peso.Liquido").ToDouble()
                    },
                    Transportadora = new Transportadora
                    {
                        Empresa = new entities.Empresa
                        {
                            ID = item.GetValue("SugestaoNotaFiscal.Transportadora.Empresa.ID").ToGuid(),
                            Codigo = item.GetValue("SugestaoNotaFiscal.Transportadora.Empresa.Codigo").ToString(),
                            Nome = item.GetValue("SugestaoNotaFiscal.Transportadora.Empresa.Nome").ToString(),
                            CNPJ = item.GetValue("SugestaoNotaFiscal.Transportadora.Empresa.CNPJ").ToString()
                        }
                    },
                    InformacaoAdicional = item.GetValue("SugestaoNotaFiscal.InformacaoAdicional").ToString(),
                    Sefaz = new Sefaz
                    {
                        TipoEmissao = item.GetValue("SugestaoNotaFiscal.Sefaz.TipoEmissao").ToEnumNullable<TipoEmissaoSefaz>()
                    }
                },
                Responsavel = item.GetValue("Responsavel").ToString(),
                Romaneio = new entities.Romaneio
                {
                    ID = item.GetValue("Romaneio.ID").ToGuid(),
                    Codigo = item.GetValue("Romaneio.Codigo").ToString(),
                    Status = item.GetValue("Romaneio.Status").ToEnum(RomaneioStatus.Aberta)
                },
                NotaFiscal = new entities.NotaFiscal
                {
                    ID = item.GetValue("NotaFiscal.ID").ToGuid(),
                    Codigo = item.GetValue("NotaFiscal.Codigo").ToString(),
                    Serie = new entities.SerieNF
                    {
                        Codigo = item.GetValue("NotaFiscal.Serie.Codigo").ToString(),
                        Especie = new entities.EspecieSerie
                        {
                            NumeroModeloFiscal = item.GetValue("NotaFiscal.Serie.Especie.NumeroModeloFiscal").ToString()
                        }
                    },
                    NumeroModeloFiscal = item.GetValue("NotaFiscal.Serie.Especie.NumeroModeloFiscal").ToString(),
                    IndicaPreNota = item.GetValue("NotaFiscal.IndicaPreNota").ToBoolean(),
                    Sefaz = new SefazNotaFiscal
                    {
                        PossuiXmlAutorizacao = item.GetValue("NotaFiscal.Sefaz.PossuiXmlAutorizacao").ToBoolean(),
                        PossuiXmlCancelamento = item.GetValue("NotaFiscal.Sefaz.PossuiXmlCancelamento").ToBoolean(),
                        PossuiXmlInutilizacao = item.GetValue("NotaFiscal.Sefaz.PossuiXmlInutilizacao").ToBoolean(),
                        Status = item.GetValue("NotaFiscal.Sefaz.Status").ToEnum(NotaFiscalSefazStatus.SemNfce),
                        Chave = item.GetValue("NotaFiscal.Sefaz.Chave").ToString(),
                        ProtocoloAutorizacao = item.GetValue("NotaFiscal.Sefaz.ProtocoloAutorizacao").ToString(),
                        PDF = new entities.Arquivo
                        {
                            ID = item.GetValue("NotaFiscal.Sefaz.PDF.ID").ToGuid()
                        }
                    }
                },
                IndicaDevolucao = item.GetValue("IndicaDevolucao").ToBoolean(),
                IndicaTransferencia = item.GetValue("IndicaTransferencia").ToBoolean(),
                IndicaPresencial = item.GetValue("IndicaPresencial").ToBoolean(),
                TipoEntradaSaida = new entities.TipoEntradaSaida
                {
                    ID = item.GetValue("TipoEntradaSaida.ID").ToGuid(),
                    Codigo = item.GetValue("TipoEntradaSaida.Codigo").ToString(),
                    Nome = item.GetValue("TipoEntradaSaida.Nome").ToString()
                },
                Nome = item.GetValue("Nome").ToString(),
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
                ChaveExterna = item.GetValue("ChaveExterna").ToString()
            }).ToList();

            return result;
        }

        /// <summary>
        /// Returns SQL text without running it. It starts from GetQuery and collects a string of
        /// clauses, each beginning with " and ". It then wraps the inner query as a derived table
        /// named sw, so the clauses can refer to the inner query's column aliases. When no clause
        /// is collected, the unwrapped GetQuery text is returned as is. With a null filtro, only
        /// the base clauses and the chaves search can apply.
        /// </summary>
        public string QueryAll(string chaves, entities.Saida filtro, entities.Saida filtroDe, entities.Saida filtroAte)
        {
            var query = GetQuery();
            // The clauses built from filtro, filtroDe and filtroAte come from the base class. When
            // that string is not empty, it must begin with the same five-character " and " prefix,
            // because the cut at the end of this method removes the first five characters without
            // checking them.
            var query_ = BuildPartialWhereBase(filtro, filtroDe, filtroAte);
            // The free-text search concatenates code, name, description and the two
            // invoice-suggestion columns into one string and matches it with a single like. Only
            // Descricao and the two SugestaoNotaFiscal columns are wrapped in coalesce. The
            // pattern comes from ToSqlSearchKey.
            if (chaves.ToHasValue())
                query_ += " and (Codigo + Nome + coalesce(Descricao, '') + coalesce([SugestaoNotaFiscal.Codigo], '') + coalesce([SugestaoNotaFiscal.ChaveAcesso], '') like '" + chaves.ToSqlSearchKey() + "')";

            if (filtro != null)
            {
                // A Guid formats as hex digits and hyphens only, so it can be placed inside quotes
                // directly. Guid.Empty is treated as "no filter" rather than as a value to match.
                if (filtro.ID != Guid.Empty)
                    query_ += string.Format(" and [ID] = '{0}'", filtro.ID);

                // Text filters on codes use like with the value passed through ToSqlString(true),
                // so whatever pattern that helper produces decides whether this is an exact or a
                // partial match.
                if (!string.IsNullOrWhiteSpace(filtro.Codigo))
                    query_ += " and [Codigo] like '" + filtro.Codigo.ToSqlString(true) + "'";

                // Ativo is a nullable flag: null means "any". A set value renders as 'True' or
                // 'False' inside quotes, which SQL Server converts implicitly when [Ativo] is a
                // bit column.
                if (filtro.Ativo != null)
                    query_ += string.Format(" and [Ativo] = '{0}'", filtro.Ativo.Value);

                if (!string.IsNullOrWhiteSpace(filtro.ChaveExterna))
                    query_ += " and [ChaveExterna] like '" + filtro.ChaveExterna.ToSqlString(true) + "'";

                // Nested filters apply only when the sub-object is present. Inside each block,
                // every non-empty property adds its own clause, so several properties of the same
                // reference combine with and.
                if (filtro.NotaFiscal != null)
                {
                    // ToNullIfEmpty decides whether the invoice ID counts as set. The ID-based
                    // blocks further down use ToHasValue instead.
                    if (filtro.NotaFiscal.ID.ToNullIfEmpty() != null)
                        query_ += string.Format(" and [NotaFiscal.ID] = '{0}'", filtro.NotaFiscal.ID);

                    if (filtro.NotaFiscal.Codigo.ToHasValue())
                        query_ += " and [NotaFiscal.Codigo] like '" + filtro.NotaFiscal.Codigo.ToSqlString(true) + "'";

                    // Sefaz is checked for null before its Chave is read, so a NotaFiscal filter
                    // without Sefaz data still applies its ID and code clauses.
                    if (filtro.NotaFiscal.Sefaz != null && filtro.NotaFiscal.Sefaz.Chave.ToHasValue())
                        query_ += " and [NotaFiscal.Sefaz.Chave] like '" + filtro.NotaFiscal.Sefaz.Chave.ToSqlString(true) + "'";
                }

                // The null-conditional operator lets an Emitente without Empresa skip the whole
                // block. The name is compared with = after EscapeSql, which doubles quotes, while
                // code and CNPJ go through ToSqlString(true) with like.
                if (filtro.Emitente?.Empresa != null)
                {
                    if (filtro.Emitente.Empresa.Nome.ToHasValue())
                        query_ += " and [Emitente.Nome] = '" + EscapeSql(filtro.Emitente.Empresa.Nome) + "'";

                    if (filtro.Emitente.Empresa.Codigo.ToHasValue())
                        query_ += " and [Emitente.Codigo] like '" + filtro.Emitente.Empresa.Codigo.ToSqlString(true) + "'";

                    if (filtro.Emitente.Empresa.CNPJ.ToHasValue())
                        query_ += " and [Emitente.CNPJ] like '" + filtro.Emitente.Empresa.CNPJ.ToSqlString(true) + "'";
                }

                // Destinatario filters target the [Destinatario.Empresa.*] column names. The CNPJ
                // is an exact comparison escaped with EscapeSql, and code and name use like.
                if (filtro.Destinatario != null)
                {
                    if (filtro.Destinatario.CNPJ.ToHasValue())
                        query_ += " and [Destinatario.Empresa.CNPJ] = '" + EscapeSql(filtro.Destinatario.CNPJ) + "'";

                    if (filtro.Destinatario.Codigo.ToHasValue())
                        query_ += " and [Destinatario.Empresa.Codigo] like '" + filtro.Destinatario.Codigo.ToSqlString(true) + "'";

                    if (filtro.Destinatario.Nome.ToHasValue())
                        query_ += " and [Destinatario.Empresa.Nome] like '" + filtro.Destinatario.Nome.ToSqlString(true) + "'";
                }

                // In this block and in the CondicaoPagamento and TabelaPreco blocks, ID and Codigo
                // behave like the other reference filters, while Nome is compared with = instead
                // of like.
                if (filtro.NaturezaOperacao != null)
                {
                    if (filtro.NaturezaOperacao.ID.ToHasValue())
                        query_ += string.Format(" and [NaturezaOperacao.ID] = '{0}'", filtro.NaturezaOperacao.ID);

                    if (filtro.NaturezaOperacao.Codigo.ToHasValue())
                        query_ += " and [NaturezaOperacao.Codigo] like '" + filtro.NaturezaOperacao.Codigo.ToSqlString(true) + "'";

                    if (filtro.NaturezaOperacao.Nome.ToHasValue())
                        query_ += " and [NaturezaOperacao.Nome] = '" + filtro.NaturezaOperacao.Nome.ToSqlString(true) + "'";
                }

                if (filtro.CondicaoPagamento != null)
                {
                    if (filtro.CondicaoPagamento.ID.ToHasValue())
                        query_ += string.Format(" and [CondicaoPagamento.ID] = '{0}'", filtro.CondicaoPagamento.ID);

                    if (filtro.CondicaoPagamento.Codigo.ToHasValue())
                        query_ += " and [CondicaoPagamento.Codigo] like '" + filtro.CondicaoPagamento.Codigo.ToSqlString(true) + "'";

                    if (filtro.CondicaoPagamento.Nome.ToHasValue())
                        query_ += " and [CondicaoPagamento.Nome] = '" + filtro.CondicaoPagamento.Nome.ToSqlString(true) + "'";
                }

                if (filtro.TabelaPreco != null)
                {
                    if (filtro.TabelaPreco.ID.ToHasValue())
                        query_ += string.Format(" and [TabelaPreco.ID] = '{0}'", filtro.TabelaPreco.ID);

                    if (filtro.TabelaPreco.Codigo.ToHasValue())
                        query_ += " and [TabelaPreco.Codigo] like '" + filtro.TabelaPreco.Codigo.ToSqlString(true) + "'";

                    if (filtro.TabelaPreco.Nome.ToHasValue())
                        query_ += " and [TabelaPreco.Nome] = '" + filtro.TabelaPreco.Nome.ToSqlString(true) + "'";
                }

                // TipoEntradaSaida matches both Codigo and Nome with like, unlike the three blocks
                // above, which compare Nome exactly.
                if (filtro.TipoEntradaSaida != null)
                {
                    if (filtro.TipoEntradaSaida.ID.ToHasValue())
                        query_ += string.Format(" and [TipoEntradaSaida.ID] = '{0}'", filtro.TipoEntradaSaida.ID);

                    if (filtro.TipoEntradaSaida.Codigo.ToHasValue())
                        query_ += " and [TipoEntradaSaida.Codigo] like '" + filtro.TipoEntradaSaida.Codigo.ToSqlString(true) + "'";

                    if (filtro.TipoEntradaSaida.Nome.ToHasValue())
                        query_ += " and [TipoEntradaSaida.Nome] like '" + filtro.TipoEntradaSaida.Nome.ToSqlString(true) + "'";
                }
            }

            // Substring(5) removes the leading " and " of the first collected clause. For example,
            // " and [ID] = 'x' and [Ativo] = 'True'" becomes "[ID] = 'x' and [Ativo] = 'True'",
            // giving "select * from (...) sw where [ID] = 'x' and [Ativo] = 'True'".
            if (query_.ToHasValue())
                query = "select * from (" + query + ") sw where " + query_.Substring(5);

            return query;

        }

        /// <summary>
        /// Unpaged read: runs the composed query and maps every returned row, so the result size
        /// depends only on the filters.
        /// </summary>
        public List<entities.Saida> GetAll(string chaves, entities.Saida filtro, entities.Saida filtroDe, entities.Saida filtroAte)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte);

            // Each row arrives as a dictionary keyed by column name, which is the shape
            // ConvertData expects.
            var data = Command.ExecuteReader(query);

            List<entities.Saida> result = ConvertData(data);

            return result;
        }

        /// <summary>
        /// Paged and sorted read. The filter text is the same as in the unpaged overload;
        /// sortExpression, skip and take go to the Command.ExecuteReader overload, which applies
        /// them to the composed query.
        /// </summary>
        public List<entities.Saida> GetAll(string chaves, entities.Saida filtro, entities.Saida filtroDe, entities.Saida filtroAte, string sortExpression, int skip, int take)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte);

            var data = Command.ExecuteReader(query, sortExpression, skip, take);

            List<entities.Saida> result = ConvertData(data);

            return result;
        }

        /// <summary>
        /// Counts the rows the same filters would return. Sorting and paging are not involved, so
        /// the count covers the whole filtered set and can be used as the total beside a paged
        /// GetAll.
        /// </summary>
        public int Count(string chaves, entities.Saida filtro, entities.Saida filtroDe, entities.Saida filtroAte)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte);
            // SQL Server requires an alias on a derived table, hence sc. count(0) counts rows
            // regardless of column nulls.
            query = "select count(0) from (" + query + ") sc";
            var result = Command.ExecuteScalar(query).ToInt32();

            return result;
        }

        /// <summary>
        /// Groups the filtered rows through the base GroupAll overload that takes query text. The
        /// expressions, grouping columns and ordering arrays are passed through unchanged, and the
        /// rows come back as raw dictionaries without mapping to entities.
        /// </summary>
        public List<Dictionary<string, object>> GroupAll(string chaves, entities.Saida filtro, entities.Saida filtroDe, entities.Saida filtroAte, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte);
            // this.GroupAll with a string first argument resolves to the inherited overload, not
            // to this method, because the argument lists differ.
            var result = this.GroupAll(query, expressoes, agrupamentos, ordem);
            return result;
        }

        #region Overrides of BaseObject<Saida>

        /// <summary>
        /// Adds no behaviour to the base Save. Any save logic specific to Saida lives in
        /// BuildSaveCommand, which the base class is expected to call.
        /// </summary>
        public override entities.Saida Save(entities.Saida item)
        {
            return base.Save(item);
        }

        /// <summary>
        /// Appends the header's column values to a table fragment, then appends one fragment per
        /// item through the ItemSaida helper. Most references are written only when present and
        /// non-empty, so a reference left at Guid.Empty is left out of the statement rather than
        /// written as empty. Entity property names map to different physical column names here than
        /// the dotted aliases ConvertData reads, so a new field needs both sides updated.
        /// </summary>
        public override void BuildSaveCommand(entities.Saida entity)
        {
            // The base class runs first so that its own fragments come before this table's
            // fragment in the builder.
            base.BuildSaveCommand(entity);

            // TableName and ChangeKind come from the base class. ChangeKind decides what kind of
            // statement this fragment becomes.
            var table = CommandBuilder.AddTableFragment(TableName, ChangeKind);

            // The primary key is always added, whatever the other fields hold.
            table.DataQuery.AddColumnItem("ID", entity.ID, true);

            // Each reference needs every link in its chain to be non-null and its ID to differ
            // from Guid.Empty. For example, an Emitente whose Empresa is null adds no
            // BusinessUnitOriginID.
            if (entity.Emitente != null && entity.Emitente.Empresa != null && entity.Emitente.Empresa.ID != Guid.Empty)
                table.DataQuery.AddColumnItem("BusinessUnitOriginID", entity.Emitente.Empresa.ID);

            if (entity.Destinatario != null && entity.Destinatario.ID != Guid.Empty)
                table.DataQuery.AddColumnItem("BusinessPartnerDestinationID", entity.Destinatario.ID);

            if (entity.Emissao != null)
                table.DataQuery.AddColumnItem("Date", entity.Emissao);

            // The status is stored as the enum's integer value, so the numeric values of
            // SaidaStatus members must stay stable or existing rows will be read back as a
            // different status.
            if (entity.Status != null)
                table.DataQuery.AddColumnItem("StatusMovimentacao", (int)entity.Status);

            if (entity.NaturezaOperacao != null && entity.NaturezaOperacao.ID != Guid.Empty)
                table.DataQuery.AddColumnItem("TaxOperationID", entity.NaturezaOperacao.ID);

            if (entity.TabelaPreco != null && entity.TabelaPreco.ID != Guid.Empty)
                table.DataQuery.AddColumnItem("PriceTableID", entity.TabelaPreco.ID);

            if (entity.CondicaoPagamento != null && entity.CondicaoPagamento.ID != Guid.Empty)
                table.DataQuery.AddColumnItem("PaymentTermID", entity.CondicaoPagamento.ID);

            // Quantities, rates and amounts are written only when they hold a value, so a null
            // leaves out the column instead of writing zero.
            if (entity.Quantidade != null)
                table.DataQuery.AddColumnItem("TotalQtty", entity.Quantidade);

            if (entity.PercentualDesconto != null)
                table.DataQuery.AddColumnItem("DiscountRate", entity.PercentualDesconto);

            if (entity.ValorSubtotal != null)
                table.DataQuery.AddColumnItem("Subtotal", entity.ValorSubtotal);

            if (entity.ValorAcrescimo != null)
                table.DataQuery.AddColumnItem("TotalCharges", entity.ValorAcrescimo);

            if (entity.ValorDesconto != null)
                table.DataQuery.AddColumnItem("TotalDiscount", entity.ValorDesconto);

            if (entity.ValorTotal != null)
                table.DataQuery.AddColumnItem("Total", entity.ValorTotal);

            // The manager and the seller are both stored by the ID of their Empresa, not by an ID
            // of the Vendedor object itself.
            if (entity.Gerente != null && entity.Gerente.Empresa != null && entity.Gerente.Empresa.ID != Guid.Empty)
                table.DataQuery.AddColumnItem("ManagerID", entity.Gerente.Empresa.ID);

            if (entity.PercentualComissaoGerente != null)
                table.DataQuery.AddColumnItem("ManagerRate", entity.PercentualComissaoGerente);

            if (entity.Representante != null && entity.Representante.Empresa != null && entity.Representante.Empresa.ID != Guid.Empty)
                table.DataQuery.AddColumnItem("SellerID", entity.Representante.Empresa.ID);

            if (entity.PercentualComissao != null)
                table.DataQuery.AddColumnItem("CommissionRate", entity.PercentualComissao);

            if (entity.EnderecoCobranca != null && entity.EnderecoCobranca.ID != Guid.Empty)
                table.DataQuery.AddColumnItem("BillToID", entity.EnderecoCobranca.ID);

            if (entity.EnderecoEntrega != null && entity.EnderecoEntrega.ID != Guid.Empty)
                table.DataQuery.AddColumnItem("ShipToID", entity.EnderecoEntrega.ID);

            // The flags follow the same null-means-omit rule. IndicaPresencial is stored in the
            // column named Presence.
            if (entity.IndicaDevolucao != null)
                table.DataQuery.AddColumnItem("IndicaDevolucao", entity.IndicaDevolucao);

            if (entity.IndicaTransferencia != null)
                table.DataQuery.AddColumnItem("IndicaTransferencia", entity.IndicaTransferencia);

            if (entity.IndicaPresencial != null)
                table.DataQuery.AddColumnItem("Presence", entity.IndicaPresencial);

            if (entity.IndicaConsumidor != null)
                table.DataQuery.AddColumnItem("IndicaConsumidor", entity.IndicaConsumidor);

            // The invoice reference and its series are checked separately, so a series ID is
            // written only when both NotaFiscal and its Serie are present.
            if (entity.NotaFiscal != null && entity.NotaFiscal.ID != Guid.Empty)
                table.DataQuery.AddColumnItem("InvoiceID", entity.NotaFiscal.ID);

            if (entity.NotaFiscal != null && entity.NotaFiscal.Serie != null && entity.NotaFiscal.Serie.ID != Guid.Empty)
                table.DataQuery.AddColumnItem("InvoiceSerieID", entity.NotaFiscal.Serie.ID);

            // Once a suggestion object is present, its code, series code, model number, access
            // key, freight amount and additional information are added even when null. Only
            // TipoFrete, Volume, Peso, Transportadora and Sefaz are guarded. What a null does in
            // the statement depends on AddColumnItem.
            if (entity.SugestaoNotaFiscal != null)
            {
                table.DataQuery.AddColumnItem("InvoiceCode", entity.SugestaoNotaFiscal.Codigo);
                table.DataQuery.AddColumnItem("InvoiceSerieCode", entity.SugestaoNotaFiscal.CodigoSerie);
                table.DataQuery.AddColumnItem("InvoiceSerieModelNumber", entity.SugestaoNotaFiscal.NumeroModeloFiscal);
                table.DataQuery.AddColumnItem("InvoiceeDocKey", entity.SugestaoNotaFiscal.ChaveAcesso);
                table.DataQuery.AddColumnItem("FreightAmount", entity.SugestaoNotaFiscal.ValorFrete);
                // TipoFrete is a nullable enum, stored as its integer value only when set.
                if (entity.SugestaoNotaFiscal.TipoFrete != null)
                    table.DataQuery.AddColumnItem("FreightTypeCode", (int)entity.SugestaoNotaFiscal.TipoFrete);
                if (entity.SugestaoNotaFiscal.Volume != null)
                {
                    table.DataQuery.AddColumnItem("VolumeBrand", entity.SugestaoNotaFiscal.Volume.Marca);
                    table.DataQuery.AddColumnItem("VolumeQuantity", entity.SugestaoNotaFiscal.Volume.Quantidade);
                    table.DataQuery.AddColumnItem("VolumeKind", entity.SugestaoNotaFiscal.Volume.Tipo);
                }
                if (entity.SugestaoNotaFiscal.Peso != null)
                {
                    table.DataQuery.AddColumnItem("GrossWeight", entity.SugestaoNotaFiscal.Peso.Bruto);
                    table.DataQuery.AddColumnItem("NetWeight", entity.SugestaoNotaFiscal.Peso.Liquido);
                }
                if (entity.SugestaoNotaFiscal.Transportadora != null && entity.SugestaoNotaFiscal.Transportadora.Empresa != null && entity.SugestaoNotaFiscal.Transportadora.Empresa.ID != Guid.Empty)
                    table.DataQuery.AddColumnItem("ShipperID", entity.SugestaoNotaFiscal.Transportadora.Empresa.ID);
                // This column name keeps its brackets and dots, unlike the plain names around it,
                // so it must match the physical column exactly as written.
                table.DataQuery.AddColumnItem("[SugestaoNotaFiscal.InformacaoAdicional]", entity.SugestaoNotaFiscal.InformacaoAdicional);
                // The null-conditional operator covers a missing Sefaz object and an unset
                // TipoEmissao in one check before the cast to int.
                if (entity.SugestaoNotaFiscal.Sefaz?.TipoEmissao != null)
                    table.DataQuery.AddColumnItem("[SugestaoNotaFiscal.Sefaz.TipoEmissao]", (int)entity.SugestaoNotaFiscal.Sefaz.TipoEmissao);
            }

            // Responsavel and Notes are always written, even when null, unlike the guarded fields
            // above.
            table.DataQuery.AddColumnItem("Responsavel", entity.Responsavel);

            if (entity.Romaneio != null && entity.Romaneio.ID != Guid.Empty)
                table.DataQuery.AddColumnItem("StockIOID", entity.Romaneio.ID);

            if (entity.TipoEntradaSaida != null && entity.TipoEntradaSaida.ID != Guid.Empty)
                table.DataQuery.AddColumnItem("MovementTypeID", entity.TipoEntradaSaida.ID);

            table.DataQuery.AddColumnItem("Notes", entity.Notas);

            // The where item on ID targets the existing row when the fragment is an update.
            table.DataQuery.AddWhereItem("ID", entity.ID);

            // A null Itens list is treated as empty, so a header with no items still saves. Items
            // are appended after the header, so their fragments come later in the builder.
            foreach (var item in entity.Itens ?? new List<entities.ItemSaida>())
            {
                // Each item is given its parent before its fragment is built, so the item builder
                // receives the header it belongs to.
                item.Saida = entity;
                ItemSaida.BuildSaveCommand(item);
            }
        }

        /// <summary>
        /// Deletes child rows before the header: first the SKU rows reached through their items,
        /// then the items, and then whatever the base class deletes. The order matters because the
        /// first statement finds SKU rows by joining SaleInvoiceItem; if the items were deleted
        /// first, that join would find nothing and the SKU rows would remain.
        /// </summary>
        public override void BuildDeleteCommand(entities.Saida entity)
        {
            // Constant fragments are raw SQL that the builder emits in the order they are added,
            // placed ahead of the base delete appended below.
            CommandBuilder.AddConstantFragment(string.Format(@"
                delete a 
                    from [SaleInvoiceSKU] a
                        join [SaleInvoiceItem] b on a.[SaleInvoiceItemID] = b.[ID] 
                    where b.[SaleInvoiceID] = '{0}'", entity.ID));

            CommandBuilder.AddConstantFragment(string.Format(@"
                delete [SaleInvoiceItem] where [SaleInvoiceID] = '{0}'", entity.ID));

            // Called last so the header row goes only after its dependent rows have been removed.
            base.BuildDeleteCommand(entity);
        }

        #endregion

        /// <summary>
        /// Runs the CancelSaidaCore procedure at once through Command, outside the CommandBuilder
        /// batch, so the call does not wait for or join any pending save.
        /// </summary>
        public void Cancel(Guid id)
        {
            string sql = string.Format("exec [dbo].[CancelSaidaCore] '{0}'", id);

            Command.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Runs UpdateSaidaStatus for one ID. Which status it writes is decided inside the
        /// procedure, not here.
        /// </summary>
        public void UpdateStatus(Guid id)
        {
            string sql = string.Format("exec [dbo].[UpdateSaidaStatus] '{0}'", id);

            Command.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Runs GenerateRomaneioSaidaCore for one ID directly through Command.
        /// </summary>
        public void GenerateRomaneio(Guid id)
        {
            string sql = string.Format("exec [dbo].[GenerateRomaneioSaidaCore] '{0}'", id);

            Command.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Runs GenerateNotaFiscalSaidaCore for the given ID. GerarNotaFiscalSaida below runs the
        /// same procedure.
        /// </summary>
        public void GenerateNotaFiscal(Guid id)
        {
            string sql = string.Format("exec [dbo].[GenerateNotaFiscalSaidaCore] '{0}'", id);

            Command.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Takes the whole entity but uses only its ID, so a null saida throws
        /// NullReferenceException before any SQL is sent.
        /// </summary>
        public void GerarNotaFiscalSaida(entities.Saida saida)
        {
            string sql = string.Format("exec [dbo].[GenerateNotaFiscalSaidaCore] '{0}'", saida.ID);

            Command.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Helper for item rows, created in both constructors over this object's builder and sync
        /// provider. BuildSaveCommand uses it to append item fragments. Replacing it through the
        /// setter changes which builder those fragments go to.
        /// </summary>
        public ItemSaida ItemSaida { get; set; }

        /// <summary>
        /// Upserts one item row directly through Command. It first updates any row that matches on
        /// sale code, product code and variant code; when that affects no rows, it inserts a new
        /// row whose IDs are looked up by those same codes. The item must have Saida, Produto,
        /// Variante and Quantidade set; a null Quantidade makes .Value throw
        /// InvalidOperationException before anything is sent.
        /// </summary>
        public void SaveItemSaida(entities.ItemSaida item)
        {
            // @@ROWCOUNT is read right after the UPDATE, so nothing may be placed between the two
            // statements. In the INSERT ... SELECT, the aliases such as InvoiceID are labels only:
            // values go in by position, so the select list must stay in the same order as the
            // column list. A lookup subquery that finds no row yields NULL, and one that finds
            // several rows raises an error.
            string Query = @"
                        UPDATE s
                        SET
                            ProductID = c.ID,
	                        ProductVariantID = b.ID,
	                        Qtty = '{0}',
	                        UnitPrice1 = '{1}',
	                        Amount = '{2}'
                        FROM SaleInvoiceItem s
	                        INNER JOIN ProductVariant b ON b.ID = s.ProductVariantID
	                        INNER JOIN Product c ON c.ID = s.ProductID
	                        INNER JOIN [Object] c1 ON c1.id = c.id 
	                        INNER JOIN SaleInvoice e ON e.id = s.SaleInvoiceID
	                        INNER JOIN [Object] e1 ON e1.id = e.id
                        WHERE e1.code = '{3}' AND c1.Code = '{4}' AND b.code = '{5}'

                        IF(@@ROWCOUNT = 0)
                        BEGIN
	                        INSERT INTO SaleInvoiceItem
		                        (ID, SaleInvoiceID, ProductID, ProductVariantID, Sequence, Qtty, 
                                UnitPrice1, UnitPrice2, UnitPrice3, UnitPrice4, NetPrice1, NetPrice2, NetPrice3 ,NetPrice4, Amount,
                                UnitDiscount1,UnitDiscount2,UnitDiscount3,UnitDiscount4, DiscountRate)
	                        SELECT 
		                        NEWID(), 
		                        InvoiceID = (SELECT a.id FROM SaleInvoice a INNER JOIN [Object] a1 ON a1.id = a.id WHERE a1.code = '{6}'),
                                ProductID = (SELECT a.id FROM Product a INNER JOIN [Object] a1 ON a1.id = a.id WHERE a1.code = '{7}'),
                                ProductVariantID = (SELECT a.id FROM ProductVariant a 
								                        INNER JOIN Product b on b.ID = a.ProductID 
								                        INNER JOIN [Object] b1 on b.ID = b1.ID
							                        WHERE b1.code = '{8}' and a.Code = '{9}'),
                               
                                Sequence = '0',
		                        Qtty = '{10}',
		                        UnitPrice1 = '{11}',
                                UnitPrice2 = '0',
								UnitPrice3 = '0',
								UnitPrice4 = '0',
                                NetPrice1 = '{12}',
                                NetPrice2 = '0',
								NetPrice3 = '0',
								NetPrice4 = '0',
                                Amount = '{13}', 
                                UnitDiscount1 = '0',
                                UnitDiscount2 = '0',
								UnitDiscount3 = '0',
								UnitDiscount4 = '0',
                                DiscountRate = 0
		                        
                        END";


            // The fourteen arguments follow the placeholders: {0}, {10} quantity; {1}, {11}, {12}
            // PrecoLiquido1, used as both UnitPrice1 and NetPrice1; {2}, {13} amount; {3}, {6}
            // sale code; {4}, {7}, {8} product code; {5}, {9} variant code. The amount is quantity
            // times net price, so 3 times 12.50 gives 37.50. Codes are escaped with EscapeSql, and
            // numbers go through ToSqlString.
            var query = string.Format(Query, item.Quantidade.ToSqlString(), item.PrecoLiquido1.ToSqlString(), (((decimal)item.Quantidade.Value) * item.PrecoLiquido1).ToSqlString(), EscapeSql(item.Saida.Codigo), EscapeSql(item.Produto.Codigo), EscapeSql(item.Variante.Codigo),
                                              EscapeSql(item.Saida.Codigo), EscapeSql(item.Produto.Codigo), EscapeSql(item.Produto.Codigo), EscapeSql(item.Variante.Codigo), item.Quantidade.ToSqlString(), item.PrecoLiquido1.ToSqlString(),
                                              item.PrecoLiquido1.ToSqlString(), (((decimal)item.Quantidade.Value) * item.PrecoLiquido1).ToSqlString());

            // ExecuteReader runs the batch, and any result is discarded.
            Command.ExecuteReader(query);
        }

        /// <summary>
        /// Cancels in three steps: marks the header, removes the origin rows for the given store
        /// code, then cancels the linked romaneio if there is one. Each step is a separate Command
        /// call, so a failure part way leaves the earlier steps applied unless the caller wraps
        /// them.
        /// </summary>
        public void SetCancelada(Guid id_Saida, string codLoja)
        {

            // Sets StatusMovimentacao to 1 and zeroes TotalQtty and Total. The join through
            // [Object] means a SaleInvoice with no [Object] row of the same ID is not updated.
            string Query = string.Format(@"
                UPDATE a
                SET 
	                StatusMovimentacao = 1,
                    TotalQtty = 0,
                    Total = 0
                FROM SaleInvoice a
	                inner join [Object] a1 on a1.id = a.id
                WHERE a1.ID = '{0}'", id_Saida);


            Command.ExecuteReader(Query);

            // Runs after the header update and uses codLoja to limit the deletion to one origin
            // business unit.
            DeleteItensOrigem(id_Saida, codLoja);

            // The romaneio link is read back from the header after the update, because the update
            // statement returns nothing.
            Query = string.Format(@"SELECT A.StockIOID FROM SaleInvoice A INNER JOIN [Object] A1 on A1.ID = A.ID WHERE A1.ID = '{0}'", id_Saida);
            var data = Command.ExecuteReader(Query);
            string StokIOID = string.Empty;

            // If several rows come back, the last one wins. With no rows the value stays empty and
            // no romaneio is cancelled.
            foreach (var item in data)
            {
                StokIOID = item.GetValue("StockIOID").ToString();
            }

            if (!string.IsNullOrEmpty(StokIOID))
            {
                // Inside namespace ralmelio.data, this simple name resolves to the data-access
                // Romaneio class rather than entities.Romaneio, because types in the enclosing
                // namespace take precedence over using directives. It is built with its
                // parameterless constructor, not with this object's builder.
                Romaneio Romaneio = new Romaneio();

                Romaneio.CancelRomaneio(StokIOID.ToGuid());
            }
        }

        /// <summary>
        /// Deletes the origin records of one sale, limited to rows whose sale's origin business
        /// unit has the code codLoja. A store code that does not match leaves both tables
        /// untouched.
        /// </summary>
        private void DeleteItensOrigem(Guid id_Saida, string codLoja)
        {
            // Removes the item-origin rows themselves. This statement is run second.
            string Query = string.Format(@"delete A
                                          from SaleInvoiceItemOrigin A
	                                          inner join SaleInvoice B on A.InvoiceID = B.ID
	                                          inner join [Object] B1 on B1.ID = B.ID
	                                          inner join BusinessUnit D on D.ID = B.BusinessUnitOriginID
	                                          inner join [Object] D1 on D1.ID = D.ID
                                          where B1.ID = '{0}' and D1.Code = '{1}'", id_Saida, EscapeSql(codLoja));

            // Removes the SKU-origin rows attached to those item-origin rows. It reaches them by
            // joining through SaleInvoiceItemOrigin, so it must run while those rows still exist.
            string Query2 = string.Format(@"delete C
                                             from SaleInvoiceItemOrigin A
	                                             inner join SaleInvoice B on A.InvoiceID = B.ID
	                                             inner join [Object] B1 on B1.ID = B.ID
	                                             inner join SaleInvoiceSKUOrigin C on C.SaleInvoiceItemOriginID = A.ID
	                                             inner join BusinessUnit D on D.ID = B.BusinessUnitOriginID
	                                             inner join [Object] D1 on D1.ID = D.ID
                                             where B1.ID = '{0}' and D1.Code = '{1}'", id_Saida, EscapeSql(codLoja));


            // Children first: if Query ran before Query2, the join in Query2 would find no
            // item-origin rows and the SKU-origin rows would remain.
            Command.ExecuteReader(Query2);
            Command.ExecuteReader(Query);
        }

        /// <summary>
        /// Doubles every single quote so a value can sit inside a quoted SQL literal. For example,
        /// "Loja d'Oeste" becomes "Loja d''Oeste". Null stays null, and string.Format then renders
        /// it as nothing between the quotes.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Static mapper with the same key scheme as ConvertData, so it can be called without an
        /// instance. It reads a smaller set of fields. It leaves out Consumidor, IndicaConsumidor,
        /// CondicaoPagamento, IndicaPresencial, the freight amount, additional information and
        /// Sefaz emission type of the suggestion, Romaneio.Status, and the NotaFiscal model number,
        /// pre-invoice flag, Sefaz flags, status and PDF. Those properties keep whatever values the
        /// entity's initializers give them. The rows passed in need only the columns read here.
        /// </summary>
        public static List<entities.Saida> ConvertDataInut(List<Dictionary<string, object>> data)
        {
            var result = data.Select(item => new entities.Saida
            {
                ID = item.GetValue("ID").ToGuid(),
                Codigo = item.GetValue("Codigo").ToString(),
                Emitente = new Filial
                {
                    Empresa = new entities.Empresa
                    {
                        ID = item.GetValue("Emitente.Empresa.ID").ToGuid(),
                        Codigo = item.GetValue("Emitente.Empresa.Codigo").ToString(),
                        Nome = item.GetValue("Emitente.Empresa.Nome").ToString(),
                        CNPJ = item.GetValue("Emitente.Empresa.CNPJ").ToString()
                    },
                    CodigoLoja = item.GetValue("Emitente.CodigoLoja").ToString()
                },
                Destinatario = new entities.Empresa()
                {
                    ID = item.GetValue("Destinatario.ID").ToGuid(),
                    Codigo = item.GetValue("Destinatario.Codigo").ToString(),
                    Nome = item.GetValue("Destinatario.Nome").ToString(),
                    CNPJ = item.GetValue("Destinatario.CNPJ").ToString()
                },
                NaturezaOperacao = new entities.NaturezaOperacao
                {
                    ID = item.GetValue("NaturezaOperacao.ID").ToGuid(),
                    Codigo = item.GetValue("NaturezaOperacao.Codigo").ToString(),
                    Nome = item.GetValue("NaturezaOperacao.Nome").ToString()
                },
                TabelaPreco = new entities.TabelaPreco
                {
                    ID = item.GetValue("TabelaPreco.ID").ToGuid(),
                    Codigo = item.GetValue("TabelaPreco.Codigo").ToString(),
                    Nome = item.GetValue("TabelaPreco.Nome").ToString()
                },
                Status = item.GetValue("Status").ToEnum(SaidaStatus.Aberta),
                Emissao = item.GetValue("Emissao").ToDateTime(),
                EnderecoCobranca = new entities.Endereco
                {
                    ID = item.GetValue("EnderecoCobranca.ID").ToGuid(),
                    Tipo = item.GetValue("EnderecoCobranca.Tipo").ToEnum(EnderecoTipo.Entrega),
                    Nome = item.GetValue("EnderecoCobranca.Nome").ToString(),
                    Linha1 = item.GetValue("EnderecoCobranca.Linha1").ToString(),
                    Linha2 = item.GetValue("EnderecoCobranca.Linha2").ToString(),
                    Linha3 = item.GetValue("EnderecoCobranca.Linha3").ToString(),
                    Bairro = item.GetValue("EnderecoCobranca.Bairro").ToString(),
                    Cidade = new Cidade
                    {
                        Nome = item.GetValue("EnderecoCobranca.Cidade.Nome").ToString(),
                        CodigoIBGE = item.GetValue("EnderecoCobranca.Cidade.CodigoIBGE").ToString()
                    },
                    Estado = new entities.Estado
                    {
                        Nome = item.GetValue("EnderecoCobranca.Estado.Nome").ToString(),
                        CodigoIBGE = item.GetValue("EnderecoCobranca.Estado.CodigoIBGE").ToString()
                    },
                    Cep = item.GetValue("EnderecoCobranca.Cep").ToString(),
                    Pais = item.GetValue("EnderecoCobranca.Pais").ToString()
                },
                EnderecoEntrega = new entities.Endereco
                {
                    ID = item.GetValue("EnderecoEntrega.ID").ToGuid(),
                    Tipo = item.GetValue("EnderecoEntrega.Tipo").ToEnum(EnderecoTipo.Entrega),
                    Nome = item.GetValue("EnderecoEntrega.Nome").ToString(),
                    Linha1 = item.GetValue("EnderecoEntrega.Linha1").ToString(),
                    Linha2 = item.GetValue("EnderecoEntrega.Linha2").ToString(),
                    Linha3 = item.GetValue("EnderecoEntrega.Linha3").ToString(),
                    Bairro = item.GetValue("EnderecoEntrega.Bairro").ToString(),
                    Cidade = new Cidade
                    {
                        Nome = item.GetValue("EnderecoEntrega.Cidade.Nome").ToString(),
                        CodigoIBGE = item.GetValue("EnderecoEntrega.Cidade.CodigoIBGE").ToString()
                    },
                    Estado = new entities.Estado
                    {
                        Nome = item.GetValue("EnderecoEntrega.Estado.Nome").ToString(),
                        CodigoIBGE = item.GetValue("EnderecoEntrega.Estado.CodigoIBGE").ToString()
                    },
                    Cep = item.GetValue("EnderecoEntrega.Cep").ToString(),
                    Pais = item.GetValue("EnderecoEntrega.Pais").ToString()
                },
                Notas = item.GetValue("Notas").ToString(),
                Quantidade = item.GetValue("Quantidade").ToDouble(),
                PercentualDesconto = item.GetValue("PercentualDesconto").ToFloat(),
                ValorSubtotal = item.GetValue("ValorSubtotal").ToDecimal(),
                ValorAcrescimo = item.GetValue("ValorAcrescimo").ToDecimal(),
                ValorDesconto = item.GetValue("ValorDesconto").ToDecimal(),
                ValorTotal = item.GetValue("ValorTotal").ToDecimal(),
                Gerente = new Vendedor
                {
                    Empresa = new entities.Empresa
                    {
                        ID = item.GetValue("Gerente.Empresa.ID").ToGuid(),
                        Codigo = item.GetValue("Gerente.Empresa.Codigo").ToString(),
                        Nome = item.GetValue("Gerente.Empresa.Nome").ToString(),
                        CNPJ = item.GetValue("Gerente.Empresa.CNPJ").ToString()
                    }
                },
                PercentualComissao = item.GetValue("PercentualComissao").ToFloat(),
                Representante = new Vendedor
                {
                    Empresa = new entities.Empresa
                    {
                        ID = item.GetValue("Representante.Empresa.ID").ToGuid(),
                        Codigo = item.GetValue("Representante.Empresa.Codigo").ToString(),
                        Nome = item.GetValue("Representante.Empresa.Nome").ToString(),
                        CNPJ = item.GetValue("Representante.Empresa.CNPJ").ToString()
                    }
                },
                PercentualComissaoGerente = item.GetValue("PercentualComissaoGerente").ToFloat(),
                SugestaoNotaFiscal = new SugestaoNotaFiscal
                {
                    Codigo = item.GetValue("SugestaoNotaFiscal.Codigo").ToString(),
                    CodigoSerie = item.GetValue("SugestaoNotaFiscal.CodigoSerie").ToString(),
                    NumeroModeloFiscal = item.GetValue("SugestaoNotaFiscal.NumeroModeloFiscal").ToString(),
                    ChaveAcesso = item.GetValue("SugestaoNotaFiscal.ChaveAcesso").ToString(),
                    TipoFrete = item.GetValue("SugestaoNotaFiscal.TipoFrete").ToEnumNullable<TipoFrete>(),
                    Volume = new VolumeNotaFiscal
                    {
                        Marca = item.GetValue("SugestaoNotaFiscal.Volume.Marca").ToString(),
                        Quantidade = item.GetValue("SugestaoNotaFiscal.Volume.Quantidade").ToDouble(),
                        Tipo = item.GetValue("SugestaoNotaFiscal.Volume.Tipo").ToString()
                    },
                    Peso = new PesoNotaFiscal
                    {
                        Bruto = item.GetValue("SugestaoNotaFiscal.Peso.Bruto").ToDouble(),
                        Liquido = item.GetValue("SugestaoNotaFiscal.Peso.Liquido").ToDouble()
                    },
                    Transportadora = new Transportadora
                    {
                        Empresa = new entities.Empresa
                        {
                            ID = item.GetValue("SugestaoNotaFiscal.Transportadora.Empresa.ID").ToGuid(),
                            Codigo = item.GetValue("SugestaoNotaFiscal.Transportadora.Empresa.Codigo").ToString(),
                            Nome = item.GetValue("SugestaoNotaFiscal.Transportadora.Empresa.Nome").ToString(),
                            CNPJ = item.GetValue("SugestaoNotaFiscal.Transportadora.Empresa.CNPJ").ToString()
                        }
                    }
                },
                Responsavel = item.GetValue("Responsavel").ToString(),
                Romaneio = new entities.Romaneio
                {
                    ID = item.GetValue("Romaneio.ID").ToGuid(),
                    Codigo = item.GetValue("Romaneio.Codigo").ToString()
                },
                NotaFiscal = new entities.NotaFiscal
                {
                    ID = item.GetValue("NotaFiscal.ID").ToGuid(),
                    Codigo = item.GetValue("NotaFiscal.Codigo").ToString(),
                    Serie = new entities.SerieNF
                    {
                        Codigo = item.GetValue("NotaFiscal.Serie.Codigo").ToString(),
                        Especie = new entities.EspecieSerie
                        {
                            NumeroModeloFiscal = item.GetValue("NotaFiscal.Serie.Especie.NumeroModeloFiscal").ToString()
                        }
                    },
                    Sefaz = new SefazNotaFiscal
                    {
                        Chave = item.GetValue("NotaFiscal.Sefaz.Chave").ToString(),
                        ProtocoloAutorizacao = item.GetValue("NotaFiscal.Sefaz.ProtocoloAutorizacao").ToString()
                    }
                },
                IndicaDevolucao = item.GetValue("IndicaDevolucao").ToBoolean(),
                IndicaTransferencia = item.GetValue("IndicaTransferencia").ToBoolean(),
                TipoEntradaSaida = new entities.TipoEntradaSaida
                {
                    ID = item.GetValue("TipoEntradaSaida.ID").ToGuid(),
                    Codigo = item.GetValue("TipoEntradaSaida.Codigo").ToString(),
                    Nome = item.GetValue("TipoEntradaSaida.Nome").ToString()
                },
                Nome = item.GetValue("Nome").ToString(),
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
                ChaveExterna = item.GetValue("ChaveExterna").ToString()
            }).ToList();

            return result;
        }

        #endregion
    }
}
