/*
 * Reads, filters, counts, groups and saves Entrada records with their nested references. Every
 * read starts from GetQuery, which selects rows of [CEntrada] joined to dbo.GetItem for the
 * current Credentials. QueryAll then adds WHERE conditions from a keyword and a sample filter
 * entity. ConvertData turns each flat row, whose keys are dotted paths such as "Emitente.Nome",
 * into a nested entity graph. Writes are queued on a shared command builder: the header fragment
 * comes first, then one fragment per line item through the child ItemEntrada accessor. Cancel,
 * status refresh and document generation call stored procedures by id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.XPath;

using ralmelio.entities;

namespace ralmelio.data
{
    /// <summary>
    /// Keeps a child ItemEntrada accessor for line items, so saving an Entrada can queue its items
    /// in the same command batch as the header.
    /// </summary>
    public class Entrada : BaseObject<ralmelio.entities.Entrada>
    {
        /// <summary>
        /// The child accessor gets the same command builder and sync provider as the header, so
        /// item fragments join the header's batch and are not sent separately.
        /// </summary>
        public Entrada(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, Classe.Default.Entrada)
        {
            this.ItemEntrada = new ItemEntrada(commandBuilder, syncTaskProvider);
        }

        /// <summary>
        /// The child accessor is built after the base constructor has run, so it reads the
        /// CommandBuilder and SyncTaskProvider the base exposes, and header and items share them.
        /// </summary>
        public Entrada()
            : base(Classe.Default.Entrada)
        {
            this.ItemEntrada = new ItemEntrada(this.CommandBuilder, this.SyncTaskProvider);
        }

        #region Métodos de apoio

        /// <summary>
        /// Credentials is formatted into the function call as a literal, so only rows whose ID is
        /// returned by dbo.GetItem for those credentials are ever read. QueryAll, and through it
        /// GetAll, Count and GroupAll, all wrap this text, so any row excluded here is excluded
        /// everywhere.
        /// </summary>
        protected override string GetQuery()
        {
            return string.Format(@"
                select a.*
                    from [CEntrada] a 
                        join dbo.GetItem('{0}') ai on a.ID = ai.ID
                ", Credentials);
        }

        /// <summary>
        /// Each input dictionary yields exactly one entity, in the same order, and an empty list
        /// yields an empty list. Each key is a dotted path that must match a column alias returned
        /// by the query.
        /// </summary>
        protected override List<ralmelio.entities.Entrada> ConvertData(List<Dictionary<string, object>> data)
        {
            // Every nested object is always created, even when its columns are empty, so callers
            // get non-null references and must test IDs or codes to see whether a link exists. The
            // fallbacks are: Status uses Aberta, both address Tipo values use Cobranca, and
            // numeric fields use 0. TipoFrete stays nullable. For CriadoPor and ModificadoPor only
            // the ID is filled.
            List<ralmelio.entities.Entrada> entities = data
                .Select(item => new ralmelio.entities.Entrada()
                {
                    ID = item.GetValue("ID").ToGuid(),
                    Codigo = item.GetValue("Codigo").ToString(),
                    Destinatario = new ralmelio.entities.Filial()
                    {
                        Empresa = new ralmelio.entities.Empresa()
                        {
                            Codigo = item.GetValue("Destinatario.Empresa.Codigo").ToString(),
                            ID = item.GetValue("Destinatario.Empresa.ID").ToGuid(),
                            Nome = item.GetValue("Destinatario.Empresa.Nome").ToString(),
                            CNPJ = item.GetValue("Destinatario.Empresa.CNPJ").ToString()
                        },
                        CodigoLoja = item.GetValue("Destinatario.CodigoLoja").ToString()
                    },
                    Emitente = new ralmelio.entities.Empresa()
                    {
                        ID = item.GetValue("Emitente.ID").ToGuid(),
                        Nome = item.GetValue("Emitente.Nome").ToString(),
                        Codigo = item.GetValue("Emitente.Codigo").ToString(),
                        CNPJ = item.GetValue("Emitente.CNPJ").ToString()
                    },
                    Consumidor = new ralmelio.entities.Contato()
                    {
                        ID = item.GetValue("Consumidor.ID").ToGuid(),
                        Codigo = item.GetValue("Consumidor.Codigo").ToString(),
                        Nome = item.GetValue("Consumidor.Nome").ToString(),
                        CPF = item.GetValue("Consumidor.CPF").ToString()
                    },
                    NaturezaOperacao = new ralmelio.entities.NaturezaOperacao()
                    {
                        ID = item.GetValue("NaturezaOperacao.ID").ToGuid(),
                        Codigo = item.GetValue("NaturezaOperacao.Codigo").ToString(),
                        Nome = item.GetValue("NaturezaOperacao.Nome").ToString()
                    },
                    CondicaoPagamento = new ralmelio.entities.CondicaoPagamento()
                    {
                        ID = item.GetValue("CondicaoPagamento.ID").ToGuid(),
                        Nome = item.GetValue("CondicaoPagamento.Nome").ToString(),
                        Codigo = item.GetValue("CondicaoPagamento.Codigo").ToString()
                    },
                    TabelaPreco = new ralmelio.entities.TabelaPreco()
                    {
                        ID = item.GetValue("TabelaPreco.ID").ToGuid(),
                        Codigo = item.GetValue("TabelaPreco.Codigo").ToString(),
                        Nome = item.GetValue("TabelaPreco.Nome").ToString()
                    },
                    Status = item.GetValue("Status").ToEnum<EntradaStatus>(EntradaStatus.Aberta),
                    IndicaTransferencia = item.GetValue("IndicaTransferencia").ToBoolean(),
                    Emissao = item.GetValue("Emissao").ToDateTime(),
                    EnderecoCobranca = new ralmelio.entities.Endereco()
                    {
                        ID = item.GetValue("EnderecoCobranca.ID").ToGuid(),
                        Tipo = item.GetValue("EnderecoCobranca.Tipo").ToEnum<EnderecoTipo>(EnderecoTipo.Cobranca),
                        Nome = item.GetValue("EnderecoCobranca.Nome").ToString(),
                        Linha1 = item.GetValue("EnderecoCobranca.Linha1").ToString(),
                        Linha2 = item.GetValue("EnderecoCobranca.Linha2").ToString(),
                        Linha3 = item.GetValue("EnderecoCobranca.Linha3").ToString(),
                        Bairro = item.GetValue("EnderecoCobranca.Bairro").ToString(),
                        Cidade = new ralmelio.entities.Cidade()
                        {
                            Nome = item.GetValue("EnderecoCobranca.Cidade.Nome").ToString(),
                            CodigoIBGE = item.GetValue("EnderecoCobranca.Cidade.CodigoIBGE").ToString(),
                        },
                        Estado = new ralmelio.entities.Estado()
                        {
                            Nome = item.GetValue("EnderecoCobranca.Estado.Nome").ToString(),
                            CodigoIBGE = item.GetValue("EnderecoCobranca.Estado.CodigoIBGE").ToString(),
                        },
                        Cep = item.GetValue("EnderecoCobranca.Cep").ToString(),
                        Pais = item.GetValue("EnderecoCobranca.Pais").ToString(),
                    },
                    EnderecoEntrega = new ralmelio.entities.Endereco()
                    {
                        ID = item.GetValue("EnderecoEntrega.ID").ToGuid(),
                        Tipo = item.GetValue("EnderecoEntrega.Tipo").ToEnum<EnderecoTipo>(EnderecoTipo.Cobranca),
                        Nome = item.GetValue("EnderecoEntrega.Nome").ToString(),
                        Linha1 = item.GetValue("EnderecoEntrega.Linha1").ToString(),
                        Linha2 = item.GetValue("EnderecoEntrega.Linha2").ToString(),
                        Linha3 = item.GetValue("EnderecoEntrega.Linha3").ToString(),
                        Bairro = item.GetValue("EnderecoEntrega.Bairro").ToString(),
                        Cidade = new ralmelio.entities.Cidade()
                        {
                            Nome = item.GetValue("EnderecoEntrega.Cidade.Nome").ToString(),
                            CodigoIBGE = item.GetValue("EnderecoEntrega.Cidade.CodigoIBGE").ToString(),
                        },
                        Estado = new ralmelio.entities.Estado()
                        {
                            Nome = item.GetValue("EnderecoEntrega.Estado.Nome").ToString(),
                            CodigoIBGE = item.GetValue("EnderecoEntrega.Estado.CodigoIBGE").ToString(),
                        },
                        Cep = item.GetValue("EnderecoEntrega.Cep").ToString(),
                        Pais = item.GetValue("EnderecoEntrega.Pais").ToString(),
                    },
                    Notas = item.GetValue("Notas").ToString(),
                    Quantidade = item.GetValue("Quantidade").ToDouble(0),
                    PercentualDesconto = item.GetValue("PercentualDesconto").ToDouble(0),
                    ValorSubtotal = item.GetValue("ValorSubtotal").ToDecimal(0),
                    ValorAcrescimo = item.GetValue("ValorAcrescimo").ToDecimal(0),
                    ValorDesconto = item.GetValue("ValorDesconto").ToDecimal(0),
                    ValorTotal = item.GetValue("ValorTotal").ToDecimal(0),
                    SugestaoNotaFiscal = new ralmelio.entities.SugestaoNotaFiscal()
                    {
                        Codigo = item.GetValue("SugestaoNotaFiscal.Codigo").ToString(),
                        CodigoSerie = item.GetValue("SugestaoNotaFiscal.CodigoSerie").ToString(),
                        NumeroModeloFiscal = item.GetValue("SugestaoNotaFiscal.NumeroModeloFiscal").ToString(),
                        ChaveAcesso = item.GetValue("SugestaoNotaFiscal.ChaveAcesso").ToString(),
                        TipoFrete = item.GetValue("SugestaoNotaFiscal.TipoFrete").ToEnumNullable<TipoFrete>(),
                        Volume = new ralmelio.entities.VolumeNotaFiscal()
                        {
                            Marca = item.GetValue("SugestaoNotaFiscal.Volume.Marca").ToString(),
                            Quantidade = item.GetValue("SugestaoNotaFiscal.Volume.Quantidade").ToDouble(0),
                            Tipo = item.GetValue("SugestaoNotaFiscal.Volume.Tipo").ToString(),
                        },
                        Peso = new ralmelio.entities.PesoNotaFiscal()
                        {
                            Bruto = item.GetValue("SugestaoNotaFiscal.Peso.Bruto").ToDouble(0),
                            Liquido = item.GetValue("SugestaoNotaFiscal.Peso.Liquido").ToDouble(0),
                        },
                        Transportadora = new ralmelio.entities.Transportadora()
                        {
                            Empresa = new ralmelio.entities.Empresa()
                            {
                                ID = item.GetValue("SugestaoNotaFiscal.Transportadora.Empresa.ID").ToGuid(),
                                Codigo = item.GetValue("SugestaoNotaFiscal.Transportadora.Empresa.Codigo").ToString(),
                                Nome = item.GetValue("SugestaoNotaFiscal.Transportadora.Empresa.Nome").ToString(),
                                CNPJ = item.GetValue("SugestaoNotaFiscal.Transportadora.Empresa.CNPJ").ToString(),
                            }
                        },

                    },
                    Responsavel = item.GetValue("Responsavel").ToString(),
                    Romaneio = new ralmelio.entities.Romaneio()
                    {
                        ID = item.GetValue("Romaneio.id").ToGuid(),
                        Codigo = item.GetValue("Romaneio.Codigo").ToString(),
                    },
                    NotaFiscal = new ralmelio.entities.NotaFiscal()
                    {
                        ID = item.GetValue("NotaFiscal.ID").ToGuid(),
                        Codigo = item.GetValue("NotaFiscal.Codigo").ToString(),
                        Serie = new ralmelio.entities.SerieNF()
                        {
                            Codigo = item.GetValue("NotaFiscal.Serie.Codigo").ToString(),
                            Especie = new ralmelio.entities.EspecieSerie()
                            {
                                NumeroModeloFiscal = item.GetValue("NotaFiscal.Serie.Especie.NumeroModeloFiscal").ToString(),
                            }
                        },
                        Sefaz = new ralmelio.entities.SefazNotaFiscal()
                        {
                            Chave = item.GetValue("NotaFiscal.Sefaz.Chave").ToString(),
                        },
                    },
                    SaidaReferenciada = new ralmelio.entities.NotaFiscal()
                    {
                        Codigo = item.GetValue("SaidaReferenciada.Codigo").ToString(),
                        Serie = new ralmelio.entities.SerieNF()
                        {
                            Codigo = item.GetValue("SaidaReferenciada.Serie.Codigo").ToString(),
                        },
                    },
                    IndicaDevolucao = item.GetValue("IndicaDevolucao").ToBoolean(),
                    IndicaFinanceiro = item.GetValue("IndicaFinanceiro").ToBoolean(),
                    TipoEntradaSaida = new ralmelio.entities.TipoEntradaSaida()
                    {
                        ID = item.GetValue("TipoEntradaSaida.ID").ToGuid(),
                        Codigo = item.GetValue("TipoEntradaSaida.Codigo").ToString(),
                        Nome = item.GetValue("TipoEntradaSaida.Nome").ToString(),
                    },
                    Nome = item.GetValue("Nome").ToString(),
                    Ativo = item.GetValue("Ativo").ToBoolean(),
                    CriadoEm = item.GetValue("CriadoEm").ToDateTime(),
                    CriadoPor = new ralmelio.entities.Usuario()
                    {
                        ID = item.GetValue("CriadoPor.ID").ToGuid()
                    },
                    ModificadoEm = item.GetValue("ModificadoEm").ToDateTime(),
                    ModificadoPor = new ralmelio.entities.Usuario()
                    {
                        ID = item.GetValue("ModificadoPor.ID").ToGuid()
                    },
                    ChaveExterna = item.GetValue("ChaveExterna").ToString(),
                }).ToList();

            return entities;
        }

        /// <summary>
        /// Builds the final SQL text without running it. GetAll, Count and GroupAll all go through
        /// this method, so a condition added here applies to listing, counting and grouping alike.
        /// filtroDe and filtroAte are used only by BuildPartialWhereBase.
        /// </summary>
        public string QueryAll(string chaves, ralmelio.entities.Entrada filtro, ralmelio.entities.Entrada filtroDe,
            ralmelio.entities.Entrada filtroAte)
        {
            string query = this.GetQuery();
            // Every condition appended below starts with " and ". The stripping step near the end
            // depends on that, and on the base fragment either being empty or starting the same
            // way.
            string where = this.BuildPartialWhereBase(filtro, filtroDe, filtroAte, null);

            // Descricao and the two SugestaoNotaFiscal columns are wrapped in coalesce. In SQL
            // Server a null in a + concatenation makes the whole result null, so one missing value
            // would otherwise stop the row from matching. The key goes through ToSqlSearchKey
            // before it is placed in the like pattern.
            if (!string.IsNullOrWhiteSpace(chaves))
                where += " and (Codigo + Nome + coalesce(Descricao, '') + coalesce([SugestaoNotaFiscal.Codigo], '') + coalesce([SugestaoNotaFiscal.ChaveAcesso], '') like '" + chaves.ToSqlSearchKey() + "')";

            // With no filter entity, only the base conditions and the keyword search narrow the
            // result.
            if (filtro != null)
            {
                // The invoice ID is matched exactly, and only when ToNullIfEmpty gives a value.
                // The Sefaz key gets a trailing % so a partial key matches as a prefix. Code and
                // series are matched with like and no wildcard added here.
                if (filtro.NotaFiscal != null)
                {
                    if (filtro.NotaFiscal.ID.ToNullIfEmpty().HasValue) where += string.Format(" and [NotaFiscal.ID] = '{0}'", filtro.NotaFiscal.ID);
                    if (filtro.NotaFiscal.Codigo.ToHasValue()) where += " and [NotaFiscal.Codigo] like '" + filtro.NotaFiscal.Codigo.ToSqlString(true) + "'";
                    if (filtro.NotaFiscal.Serie != null && filtro.NotaFiscal.Serie.Codigo.ToHasValue()) where += " and [NotaFiscal.Serie.Codigo] like '" + filtro.NotaFiscal.Serie.Codigo.ToSqlString(true) + "'";
                    if (filtro.NotaFiscal.Sefaz != null && filtro.NotaFiscal.Sefaz.Chave.ToHasValue()) where += " and [NotaFiscal.Sefaz.Chave] like '" + filtro.NotaFiscal.Sefaz.Chave.ToSqlString(true) + "%'";
                }
                // This block sets the pattern used for the related entities below. An ID is
                // compared with =, Nome gets a trailing % for a prefix match, and Codigo and CNPJ
                // are matched with like and no wildcard added here. Each part is applied only when
                // ToHasValue is true for it.
                if (filtro.Emitente != null)
                {
                    if (filtro.Emitente.ID.ToHasValue()) where += string.Format(" and [Emitente.ID] = '{0}'", filtro.Emitente.ID);
                    if (filtro.Emitente.Codigo.ToHasValue()) where += " and [Emitente.Codigo] like '" + filtro.Emitente.Codigo.ToSqlString(true) + "'";
                    if (filtro.Emitente.Nome.ToHasValue()) where += " and [Emitente.Nome] like '" + filtro.Emitente.Nome.ToSqlString(true) + "%'";
                    if (filtro.Emitente.CNPJ.ToHasValue()) where += " and [Emitente.CNPJ] like '" + filtro.Emitente.CNPJ.ToSqlString(true) + "'";
                }
                // Destinatario.Empresa is null-checked on its own, so a filter can set only
                // CodigoLoja without building an Empresa.
                if (filtro.Destinatario != null)
                {
                    if (filtro.Destinatario.Empresa != null)
                    {
                        if (filtro.Destinatario.Empresa.ID.ToHasValue()) where += string.Format(" and [Destinatario.Empresa.ID] = '{0}'", filtro.Destinatario.Empresa.ID);
                        if (filtro.Destinatario.Empresa.Codigo.ToHasValue()) where += " and [FilialDestino.Empresa.Codigo] like '" + filtro.Destinatario.Empresa.Codigo.ToSqlString(true) + "'";
                        if (filtro.Destinatario.Empresa.Nome.ToHasValue()) where += " and [FilialDestino.Empresa.Nome] like '" + filtro.Destinatario.Empresa.Nome.ToSqlString(true) + "%'";
                        if (filtro.Destinatario.Empresa.CNPJ.ToHasValue()) where += " and [FilialDestino.Empresa.CNPJ] like '" + filtro.Destinatario.Empresa.CNPJ.ToSqlString(true) + "'";
                    }
                    if (filtro.Destinatario.CodigoLoja.ToHasValue()) where += " and [Destinatario.CodigoLoja] like '" + filtro.Destinatario.CodigoLoja.ToSqlString(true) + "'";
                }
                // CPF is treated like Codigo, with no wildcard added, while Nome is a prefix
                // match.
                if (filtro.Consumidor != null)
                {
                    if (filtro.Consumidor.ID.ToHasValue()) where += string.Format(" and [Consumidor.ID] = '{0}'", filtro.Consumidor.ID);
                    if (filtro.Consumidor.Codigo.ToHasValue()) where += " and [Consumidor.Codigo] like '" + filtro.Consumidor.Codigo.ToSqlString(true) + "'";
                    if (filtro.Consumidor.Nome.ToHasValue()) where += " and [Consumidor.Nome] like '" + filtro.Consumidor.Nome.ToSqlString(true) + "%'";
                    if (filtro.Consumidor.CPF.ToHasValue()) where += " and [Consumidor.CPF] like '" + filtro.Consumidor.CPF.ToSqlString(true) + "'";
                }
                // All three TabelaPreco conditions are independent. Setting more than one narrows
                // the result, because every clause is joined with and.
                if (filtro.TabelaPreco != null)
                {
                    if (filtro.TabelaPreco.ID.ToHasValue()) where += string.Format(" and [TabelaPreco.ID] like '{0}'", filtro.TabelaPreco.ID);
                    if (filtro.TabelaPreco.Codigo.ToHasValue()) where += " and [TabelaPreco.Codigo] like '" + filtro.TabelaPreco.Codigo.ToSqlString(true) + "'";
                    if (filtro.TabelaPreco.Nome.ToHasValue()) where += " and [TabelaPreco.Nome] like '" + filtro.TabelaPreco.Nome.ToSqlString(true) + "%'";
                }
                // The same ID, code and name pattern applies to the movement type.
                if (filtro.TipoEntradaSaida != null)
                {
                    if (filtro.TipoEntradaSaida.ID.ToHasValue()) where += string.Format(" and [TipoEntradaSaida.ID] = '{0}'", filtro.TipoEntradaSaida.ID);
                    if (filtro.TipoEntradaSaida.Codigo.ToHasValue()) where += " and [TipoEntradaSaida.Codigo] like '" + filtro.TipoEntradaSaida.Codigo.ToSqlString(true) + "'";
                    if (filtro.TipoEntradaSaida.Nome.ToHasValue()) where += " and [TipoEntradaSaida.Nome] like '" + filtro.TipoEntradaSaida.Nome.ToSqlString(true) + "%'";
                }
                // Of the suggested invoice data, only the access key is filterable here.
                if (filtro.SugestaoNotaFiscal != null)
                {
                    if (filtro.SugestaoNotaFiscal.ChaveAcesso.ToHasValue()) where += " and [SugestaoNotaFiscal.ChaveAcesso] like '" + filtro.SugestaoNotaFiscal.ChaveAcesso.ToSqlString(true) + "'";
                }
            }

            // Example: if where is " and [Emitente.ID] = 'x'", Substring(5) removes " and " and
            // the query becomes "select * from (<base>) sw where [Emitente.ID] = 'x'". The derived
            // table sw is what lets the dotted column aliases of the inner select be used in the
            // WHERE. When no condition was added, the base query is returned unwrapped.
            if (!string.IsNullOrWhiteSpace(where))
                query = "select * from (" + query + ") sw where " + where.Substring(5);

            return query;
        }

        /// <summary>
        /// Unpaged read. It returns every matching row, mapped through ConvertData.
        /// </summary>
        public List<ralmelio.entities.Entrada> GetAll(string chaves, ralmelio.entities.Entrada filtro,
            ralmelio.entities.Entrada filtroDe, ralmelio.entities.Entrada filtroAte)
        {
            string query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);

            List<Dictionary<string, object>> data = this.Command.ExecuteReader(query);
            List<ralmelio.entities.Entrada> entities = this.ConvertData(data);

            return entities;
        }

        /// <summary>
        /// Same filtering as the unpaged overload. Sorting and the skip/take window are passed to
        /// ExecuteReader, which applies them to the filtered query, so this method builds no ORDER
        /// BY or paging text itself.
        /// </summary>
        public List<ralmelio.entities.Entrada> GetAll(string chaves, ralmelio.entities.Entrada filtro,
            ralmelio.entities.Entrada filtroDe, ralmelio.entities.Entrada filtroAte,
            string sortExpression, int skip, int take)
        {
            string query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);

            List<Dictionary<string, object>> data = this.Command.ExecuteReader(query, sortExpression, skip, take);
            List<ralmelio.entities.Entrada> entities = this.ConvertData(data);

            return entities;
        }

        public int Count(string chaves, ralmelio.entities.Entrada filtro,
            ralmelio.entities.Entrada filtroDe, ralmelio.entities.Entrada filtroAte)
        {
            string query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);
            // Wrapping the filtered query in a derived table named sc gives the same row set the
            // list reads see, so the count matches the unpaged GetAll.
            query = "select count(0) from (" + query + ") sc";

            // 0 is the fallback passed to ToInt32 when the scalar cannot be converted.
            int cnt = this.Command.ExecuteScalar(query).ToInt32(0);

            return cnt;
        }

        /// <summary>
        /// The filtered query text goes to the base GroupAll together with the expression, grouping
        /// and order arrays. The raw dictionaries are returned without ConvertData, since grouped
        /// rows do not have the entity's shape.
        /// </summary>
        public List<Dictionary<string, object>> GroupAll(string chaves, ralmelio.entities.Entrada filtro,
            ralmelio.entities.Entrada filtroDe, ralmelio.entities.Entrada filtroAte,
             string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            string query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);
            List<Dictionary<string, object>> list = base.GroupAll(query, expressoes, agrupamentos, ordem, null);

            return list;
        }

        /// <summary>
        /// This and the following four methods send one stored procedure call each. The id is
        /// formatted into the text as a quoted Guid, and all the work happens in the procedure.
        /// They run immediately through Command and are not queued on the command builder.
        /// </summary>
        public void Cancel(Guid id)
        {
            string query = string.Format("exec [dbo].[CancelEntradaCore] '{0}'", id);
            this.Command.ExecuteNonQuery(query);
        }

        /// <summary>
        /// Asks the database procedure to recompute this Entrada's status. Nothing is read back, so
        /// an entity already loaded keeps its old Status until it is read again.
        /// </summary>
        public void UpdateStatus(Guid id)
        {
            string query = string.Format("exec [dbo].[UpdateEntradaStatus] '{0}'", id);
            this.Command.ExecuteNonQuery(query);
        }

        /// <summary>
        /// Generates a Romaneio for this Entrada in the database. The new link is visible only
        /// after the Entrada is read again.
        /// </summary>
        public void GenerateRomaneio(Guid id)
        {
            string query = string.Format("exec [dbo].[GenerateRomaneioEntradaCore] '{0}'", id);
            this.Command.ExecuteNonQuery(query);
        }

        /// <summary>
        /// Generates the financial records for this Entrada through its procedure. This call does
        /// not check IndicaFinanceiro.
        /// </summary>
        public void GenerateFinanceiroEntrada(Guid id)
        {
            string query = string.Format("exec [dbo].[GenerateFinanceiroEntrada] '{0}'", id);
            this.Command.ExecuteNonQuery(query);
        }

        /// <summary>
        /// Generates the NotaFiscal for this Entrada. Once it is read back, NotaFiscal.ID is filled
        /// and can be used as a filter in QueryAll.
        /// </summary>
        public void GenerateNotaFiscal(Guid id)
        {
            string query = string.Format("exec [dbo].[GenerateNotaFiscalEntradaCore] '{0}'", id);
            this.Command.ExecuteNonQuery(query);
        }

        #endregion

        /// <summary>
        /// The base fragments are added first, then one table fragment for this entity using the
        /// current ChangeKind. Emitente and Destinatario.Empresa are dereferenced without null
        /// checks, so both must be set before saving. Optional references are written only when
        /// their object is present. ToNullIfEmpty writes an empty ID as null rather than an empty
        /// Guid.
        /// </summary>
        public override void BuildSaveCommand(ralmelio.entities.Entrada entity)
        {
            base.BuildSaveCommand(entity);

            TableCommandFragmentGenerator fragment = this.CommandBuilder.AddTableFragment(this.TableName, this.ChangeKind);
            fragment.DataQuery.AddColumnItem("ID", entity.ID, true);
            fragment.DataQuery.AddColumnItem("BusinessPartnerOriginID", entity.Emitente.ID);
            fragment.DataQuery.AddColumnItem("BusinessUnitDestinationID", entity.Destinatario.Empresa.ID);
            if (entity.Consumidor != null) fragment.DataQuery.AddColumnItem("ConsumerID", entity.Consumidor.ID.ToNullIfEmpty());
            if (entity.Emissao.HasValue) fragment.DataQuery.AddColumnItem("Date", entity.Emissao.Value);
            if (entity.NaturezaOperacao != null) fragment.DataQuery.AddColumnItem("TaxOperationID", entity.NaturezaOperacao.ID.ToNullIfEmpty());
            if (entity.IndicaFinanceiro.HasValue) fragment.DataQuery.AddColumnItem("IndicaFinanceiro", entity.IndicaFinanceiro.Value);
            if (entity.IndicaDevolucao.HasValue) fragment.DataQuery.AddColumnItem("IndicaDevolucao", entity.IndicaDevolucao.Value);
            if (entity.CondicaoPagamento != null) fragment.DataQuery.AddColumnItem("PaymentTermID", entity.CondicaoPagamento.ID.ToNullIfEmpty());
            if (entity.TabelaPreco != null) fragment.DataQuery.AddColumnItem("PriceTableID", entity.TabelaPreco.ID.ToNullIfEmpty());
            // The nullable Status is converted and stored as its int value in StatusMovimentacao.
            if (entity.Status.HasValue) fragment.DataQuery.AddColumnItem("StatusMovimentacao", (int)entity.Status.ToEnumNullable<EntradaStatus>().Value);
            if (entity.IndicaTransferencia.HasValue) fragment.DataQuery.AddColumnItem("IndicaTransferencia", entity.IndicaTransferencia);
            if (entity.EnderecoCobranca != null) fragment.DataQuery.AddColumnItem("BillToID", entity.EnderecoCobranca.ID.ToNullIfEmpty());
            if (entity.EnderecoEntrega != null) fragment.DataQuery.AddColumnItem("ShipToID", entity.EnderecoEntrega.ID.ToNullIfEmpty());
            // Notes, Responsavel and DiscountRate are always written, even when empty, so saving
            // with a null value overwrites what is stored.
            fragment.DataQuery.AddColumnItem("Notes", entity.Notas);
            if (entity.Quantidade.HasValue) fragment.DataQuery.AddColumnItem("TotalQtty", entity.Quantidade);
            // The percentage is stored as an int, with 0 when it has no value.
            fragment.DataQuery.AddColumnItem("DiscountRate", entity.PercentualDesconto.ToInt32(0));
            if (entity.ValorSubtotal.HasValue) fragment.DataQuery.AddColumnItem("Subtotal", entity.ValorSubtotal);
            if (entity.ValorAcrescimo.HasValue) fragment.DataQuery.AddColumnItem("TotalCharges", entity.ValorAcrescimo);
            if (entity.ValorDesconto.HasValue) fragment.DataQuery.AddColumnItem("TotalDiscount", entity.ValorDesconto);
            if (entity.ValorTotal.HasValue) fragment.DataQuery.AddColumnItem("Total", entity.ValorTotal);
            fragment.DataQuery.AddColumnItem("Responsavel", entity.Responsavel);
            if (entity.Romaneio != null) fragment.DataQuery.AddColumnItem("StockIOID", entity.Romaneio.ID.ToNullIfEmpty());

            if (entity.SugestaoNotaFiscal != null)
            {
                if (entity.SugestaoNotaFiscal.Codigo.ToHasValue()) fragment.DataQuery.AddColumnItem("InvoiceCode", entity.SugestaoNotaFiscal.Codigo);
                if (entity.SugestaoNotaFiscal.CodigoSerie.ToHasValue()) fragment.DataQuery.AddColumnItem("InvoiceSerieCode", entity.SugestaoNotaFiscal.CodigoSerie);
                if (entity.SugestaoNotaFiscal.NumeroModeloFiscal.ToHasValue()) fragment.DataQuery.AddColumnItem("InvoiceSerieModelNumber", entity.SugestaoNotaFiscal.NumeroModeloFiscal);
                if (entity.SugestaoNotaFiscal.ChaveAcesso.ToHasValue()) fragment.DataQuery.AddColumnItem("InvoiceeDocKey", entity.SugestaoNotaFiscal.ChaveAcesso);
                if (entity.SugestaoNotaFiscal.TipoFrete.HasValue) fragment.DataQuery.AddColumnItem("FreightTypeCode", (int)entity.SugestaoNotaFiscal.TipoFrete.Value);
                // FreightAmount is always written, as an int. With a fractional ValorFrete the
                // cast drops the decimals, so 12.75 becomes 12.
                fragment.DataQuery.AddColumnItem("FreightAmount", (int)entity.SugestaoNotaFiscal.ValorFrete);
                // When Volume or Peso is present, all of its fields are written together, even the
                // empty ones.
                if (entity.SugestaoNotaFiscal.Volume != null)
                {
                    fragment.DataQuery.AddColumnItem("VolumeBrand", entity.SugestaoNotaFiscal.Volume.Marca);
                    fragment.DataQuery.AddColumnItem("VolumeQuantity", entity.SugestaoNotaFiscal.Volume.Quantidade);
                    fragment.DataQuery.AddColumnItem("VolumeKind", entity.SugestaoNotaFiscal.Volume.Tipo);
                }
                if (entity.SugestaoNotaFiscal.Peso != null)
                {
                    fragment.DataQuery.AddColumnItem("GrossWeight", entity.SugestaoNotaFiscal.Peso.Bruto);
                    fragment.DataQuery.AddColumnItem("NetWeight", entity.SugestaoNotaFiscal.Peso.Liquido);
                }
                // The null-conditional chain writes ShipperID only when Transportadora and Empresa
                // both exist and the ID is not empty.
                if (entity.SugestaoNotaFiscal.Transportadora?.Empresa?.ID.ToNullIfEmpty() != null)
                    fragment.DataQuery.AddColumnItem("ShipperID", entity.SugestaoNotaFiscal.Transportadora.Empresa.ID);
            }
            // The referenced sale's code is written whenever the object exists. Its series code is
            // written only when Serie is also set.
            if (entity.SaidaReferenciada != null)
            {
                fragment.DataQuery.AddColumnItem("SaleInvoiceCode", entity.SaidaReferenciada.Codigo);
                if (entity.SaidaReferenciada.Serie != null)
                {
                    fragment.DataQuery.AddColumnItem("SaleInvoiceSerieCode", entity.SaidaReferenciada.Serie.Codigo);
                }
            }

            if (entity.TipoEntradaSaida != null) fragment.DataQuery.AddColumnItem("MovementTypeID", entity.TipoEntradaSaida.ID.ToNullIfEmpty());
            // The ?? false treats a missing NotaFiscal as having no ID, so InvoiceID is left out
            // rather than cleared.
            if (entity.NotaFiscal?.ID.ToHasValue() ?? false) fragment.DataQuery.AddColumnItem("InvoiceID", entity.NotaFiscal.ID);

            // The ID condition limits the fragment to this Entrada's row.
            fragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

            // Items are queued after the header, so their fragments follow it in the batch. A null
            // Itens is treated as an empty list.
            foreach (ralmelio.entities.ItemEntrada item in entity.Itens ?? new List<ralmelio.entities.ItemEntrada>())
                this.ItemEntrada.BuildSaveCommand(item);
        }

        /// <summary>
        /// The SKU rows reached through the items are queued first, then the items, and the base
        /// delete of the header last. This way the header row is removed only after every row that
        /// points to it through PurchaseInvoiceID.
        /// </summary>
        public override void BuildDeleteCommand(ralmelio.entities.Entrada entity)
        {
            this.CommandBuilder.AddConstantFragment(string.Format(@"
                delete a 
                    from [PurchaseInvoiceSKU] a
                        join [PurchaseInvoiceItem] b on a.[PurchaseInvoiceItemID] = b.[ID] 
                    where b.[PurchaseInvoiceID] = '{0}'", entity.ID));

            this.CommandBuilder.AddConstantFragment(string.Format(@"
                delete [PurchaseInvoiceItem] where [PurchaseInvoiceID] = '{0}'", entity.ID));

            base.BuildDeleteCommand(entity);
        }

        /// <summary>
        /// Set by both constructors. Replacing it changes which accessor builds the item fragments
        /// during BuildSaveCommand.
        /// </summary>
        public ItemEntrada ItemEntrada { get; set; }
    }
}
