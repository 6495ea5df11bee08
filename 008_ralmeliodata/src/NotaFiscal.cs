/*
 * Sets up the nota fiscal data object, limits its base select to the IDs dbo.GetItem returns for
 * the current Credentials, and turns result rows into entities. Both constructors hand
 * Classe.Default.NotaFiscal to BaseObject and then create the ItemNotaFiscal child from the base's
 * CommandBuilder and SyncTaskProvider, so the note and its items work with the same builder and
 * provider. ConvertData rebuilds the nested entity graph from flat rows whose keys are dotted
 * paths such as Emitente.EnderecoCobranca.Cidade.Nome. BuildSaveCommand writes the same entity
 * back under different column names, so a new field needs a change in both places.
 */
using System;
using System.Linq;
using System.Data;
using System.Collections.Generic;

using ralmelio;
#region "ralmelio.data"

using ralmelio.entities;

namespace ralmelio.data
{
    public partial class NotaFiscal : BaseObject<entities.NotaFiscal>
    {
        /// <summary>
        /// Passes the given command builder and sync task provider to the base, together with
        /// Classe.Default.NotaFiscal as the class identifier.
        /// </summary>
        public NotaFiscal(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, Classe.Default.NotaFiscal)
        {
            // Runs after the base constructor has finished, so the CommandBuilder and
            // SyncTaskProvider read here are the ones just given to the base. The item child
            // therefore receives the same builder that the nota's own fragment is added to in
            // BuildSaveCommand.
            this.ItemNotaFiscal = new ItemNotaFiscal(CommandBuilder, SyncTaskProvider);
        }

        /// <summary>
        /// Gives the base only the class identifier and leaves to it how CommandBuilder and
        /// SyncTaskProvider are set up.
        /// </summary>
        public NotaFiscal()
            : base(Classe.Default.NotaFiscal)
        {
            // Repeats the child creation of the other constructor with whatever builder and
            // provider the base assigned. Without it, ItemNotaFiscal would stay null and
            // BuildSaveCommand would throw as soon as a nota had items.
            this.ItemNotaFiscal = new ItemNotaFiscal(CommandBuilder, SyncTaskProvider);
        }
        #endregion

        #region Métodos Sobrepostos
        /// <summary>
        /// Supplies the base select for this class. Credentials is formatted into the call to
        /// dbo.GetItem, and the inner join keeps only the CNotaFiscal rows whose ID appears in that
        /// function's result. A nota missing from the result is never returned by this select,
        /// however it is filtered afterwards.
        /// </summary>
        protected override string GetQuery()
        {
            // (nolock) reads without taking shared locks, so rows from uncommitted changes can
            // show up. Because Credentials is placed inside quotes by string.Format, its text
            // becomes part of the SQL itself.
            return string.Format(@"
                select a.*
                    from [CNotaFiscal] a (nolock)
                        join dbo.GetItem('{0}') b on a.ID = b.ID
                ", Credentials);
        }
        #endregion

        #region Conversões
        /// <summary>
        /// Maps each row dictionary to one entity, in row order, reading values by dotted keys.
        /// Every nested object is always created, even when the row has no related data: Serie,
        /// Emitente, Destinatario, Consumidor, Transportadora, GrupoFiscalOperacao,
        /// NaturezaOperacao, Volume, Peso, IBPT, Sefaz and SAT. Callers therefore can't test these
        /// for null to learn whether data exists; they must check an ID against Guid.Empty or a
        /// text for a value. For the same reason, the null checks on these objects in
        /// BuildSaveCommand always pass for entities read here.
        /// </summary>
        protected override List<entities.NotaFiscal> ConvertData(List<Dictionary<String, Object>> data)
        {
            // Each conversion carries its fallback in the call. The enums fall back to
            // IndicadorTipoMovimentacao.Entrada, NotaFiscalOrigem.NFe, TipoFrete.Indefinido,
            // NotaFiscalSefazStatus.Emitida, NotaFiscalSefazTipoEmissao.NFe and
            // NotaFiscalSefazFinalidade.NFe, while GrupoFiscalOperacao's two enums stay nullable.
            // Amounts such as ValorTotal and the IBPT values fall back to 0, and
            // SAT.QuantidadeFalhas does too. Emissao, the Sefaz dates, Quantidade, Volume and Peso
            // use the nullable converters, whereas DataMovimentacao, DataCancelamento, CriadoEm
            // and ModificadoEm use ToDateTime. Both InscricaoEstadual values lose their dots, so
            // 123.456.789 becomes 123456789.
            List<entities.NotaFiscal> result =
            (
                from item in data
                select new entities.NotaFiscal
                {
                    // ID is the value BuildSaveCommand puts in its where clause and the value
                    // SetSefazStatus and the XML readers take. The XMLBase64 fields of Sefaz,
                    // Cancelamento and Inutilizacao are set to null and never read from the row.
                    // Their content is loaded on demand through GetXmlContentBase64,
                    // GetXmlContentBase64Cancelamento and GetXmlContentBase64Inutilizacao, while
                    // the three PossuiXml flags tell whether each one is stored. Sefaz.PDF
                    // receives only its ID and Url, and CriadoPor and ModificadoPor carry only an
                    // ID.
                    ID = item.GetValue("ID").ToGuid(),
                    Codigo = item.GetValue("Codigo").ToString(),
                    Serie = new entities.SerieNF()
                    {
                        ID = item.GetValue("Serie.ID").ToGuid(),
                        Codigo = item.GetValue("Serie.Codigo").ToString(),
                        Nome = item.GetValue("Serie.Nome").ToString(),
                        Especie = new entities.EspecieSerie()
                        {
                            Codigo = item.GetValue("Serie.Especie.Codigo").ToString(),
                            Nome = item.GetValue("Serie.Especie.Nome").ToString(),
                            NumeroModeloFiscal = item.GetValue("Serie.Especie.NumeroModeloFiscal").ToString()
                        }
                    },
                    Emitente = new entities.Empresa()
                    {
                        ID = item.GetValue("Emitente.ID").ToGuid(),
                        Codigo = item.GetValue("Emitente.Codigo").ToString(),
                        Nome = item.GetValue("Emitente.Nome").ToString(),
                        CNPJ = item.GetValue("Emitente.CNPJ").ToString(),
                        InscricaoEstadual = item.GetValue("Emitente.InscricaoEstadual").ToString().Replace(".", ""),
                        Filial = new entities.Filial
                        {
                            CodigoLoja = item.GetValue("Emitente.Filial.CodigoLoja").ToString(),
                            Migrate = new entities.Migrate {  }
                        },
                        EnderecoCobranca = new entities.Endereco
                        {
                            Linha1 = item.GetValue("Emitente.EnderecoCobranca.Linha1").ToString(),
                            Linha2 = item.GetValue("Emitente.EnderecoCobranca.Linha2").ToString(),
                            Linha3 = item.GetValue("Emitente.EnderecoCobranca.Linha3").ToString(),
                            Bairro = item.GetValue("Emitente.EnderecoCobranca.Bairro").ToString(),
                            Cep = item.GetValue("Emitente.EnderecoCobranca.Cep").ToString(),
                            Cidade = new entities.Cidade
                            {
                                CodigoIBGE = item.GetValue("Emitente.EnderecoCobranca.Cidade.CodigoIBGE").ToString(),
                                Nome = item.GetValue("Emitente.EnderecoCobranca.Cidade.Nome").ToString()
                            },
                            Estado = new entities.Estado
                            {
                                CodigoIBGE = item.GetValue("Emitente.EnderecoCobranca.Estado.CodigoIBGE").ToString(),
                                Sigla = item.GetValue("Emitente.EnderecoCobranca.Estado.Sigla").ToString()
                            }
                        }
                    },
                    Destinatario = new entities.Empresa()
                    {
                        ID = item.GetValue("Destinatario.ID").ToGuid(),
                        Codigo = item.GetValue("Destinatario.Codigo").ToString(),
                        Nome = item.GetValue("Destinatario.Nome").ToString(),
                        CNPJ = item.GetValue("Destinatario.CNPJ").ToString(),
                        InscricaoEstadual = item.GetValue("Destinatario.InscricaoEstadual").ToString().Replace(".", ""),
                        Filial = new entities.Filial
                        {
                            CodigoLoja = item.GetValue("Destinatario.Filial.CodigoLoja").ToString()
                        },
                        EnderecoCobranca = new entities.Endereco
                        {
                            Linha1 = item.GetValue("Destinatario.EnderecoCobranca.Linha1").ToString(),
                            Linha2 = item.GetValue("Destinatario.EnderecoCobranca.Linha2").ToString(),
                            Linha3 = item.GetValue("Destinatario.EnderecoCobranca.Linha3").ToString(),
                            Bairro = item.GetValue("Destinatario.EnderecoCobranca.Bairro").ToString(),
                            Cep = item.GetValue("Destinatario.EnderecoCobranca.Cep").ToString(),
                            Cidade = new entities.Cidade
                            {
                                CodigoIBGE = item.GetValue("Destinatario.EnderecoCobranca.Cidade.CodigoIBGE").ToString(),
                                Nome = item.GetValue("Destinatario.EnderecoCobranca.Cidade.Nome").ToString()
                            },
                            Estado = new entities.Estado
                            {
                                CodigoIBGE = item.GetValue("Destinatario.EnderecoCobranca.Estado.CodigoIBGE").ToString(),
                                Sigla = item.GetValue("Destinatario.EnderecoCobranca.Estado.Sigla").ToString()
                            }
                        }
                    },
                    Consumidor = new entities.Contato()
                    {
                        ID = item.GetValue("Consumidor.ID").ToGuid(),
                        Codigo = item.GetValue("Consumidor.Codigo").ToString(),
                        Nome = item.GetValue("Consumidor.Nome").ToString(),
                        CPF = item.GetValue("Consumidor.CPF").ToString(),
                        RG = item.GetValue("Consumidor.RG").ToString(),
                        Email = item.GetValue("Consumidor.Email").ToString(),
                        EnderecoCobranca = new entities.Endereco
                        {
                            Linha1 = item.GetValue("Consumidor.EnderecoCobranca.Linha1").ToString(),
                            Linha2 = item.GetValue("Consumidor.EnderecoCobranca.Linha2").ToString(),
                            Linha3 = item.GetValue("Consumidor.EnderecoCobranca.Linha3").ToString(),
                            Bairro = item.GetValue("Consumidor.EnderecoCobranca.Bairro").ToString(),
                            Cep = item.GetValue("Consumidor.EnderecoCobranca.Cep").ToString(),
                            Cidade = new entities.Cidade
                            {
                                CodigoIBGE = item.GetValue("Consumidor.EnderecoCobranca.Cidade.CodigoIBGE").ToString(),
                                Nome = item.GetValue("Consumidor.EnderecoCobranca.Cidade.Nome").ToString()
                            },
                            Estado = new entities.Estado
                            {
                                CodigoIBGE = item.GetValue("Consumidor.EnderecoCobranca.Estado.CodigoIBGE").ToString(),
                                Sigla = item.GetValue("Consumidor.EnderecoCobranca.Estado.Sigla").ToString()
                            }
                        }
                    },
                    Transportadora = new entities.Transportadora
                    {
                        Empresa = new entities.Empresa()
                        {
                            ID = item.GetValue("Transportadora.Empresa.ID").ToGuid(),
                            Codigo = item.GetValue("Transportadora.Empresa.Codigo").ToString(),
                            Nome = item.GetValue("Transportadora.Empresa.Nome").ToString(),
                            CNPJ = item.GetValue("Transportadora.Empresa.CNPJ").ToString(),
                            EnderecoCobranca = new entities.Endereco
                            {
                                Linha1 = item.GetValue("Transportadora.EnderecoCobranca.Linha1").ToString(),
                                Linha2 = item.GetValue("Transportadora.EnderecoCobranca.Linha2").ToString(),
                                Linha3 = item.GetValue("Transportadora.EnderecoCobranca.Linha3").ToString(),
                                Bairro = item.GetValue("Transportadora.EnderecoCobranca.Bairro").ToString(),
                                Cep = item.GetValue("Transportadora.EnderecoCobranca.Cep").ToString(),
                                Cidade = new entities.Cidade
                                {
                                    CodigoIBGE = item.GetValue("Transportadora.EnderecoCobranca.Cidade.CodigoIBGE").ToString(),
                                    Nome = item.GetValue("Transportadora.EnderecoCobranca.Cidade.Nome").ToString()
                                },
                                Estado = new entities.Estado
                                {
                                    CodigoIBGE = item.GetValue("Transportadora.EnderecoCobranca.Estado.CodigoIBGE").ToString(),
                                    Sigla = item.GetValue("Transportadora.EnderecoCobranca.Estado.Sigla").ToString()
                                }
                            }
                        }
                    },
                    CPF = item.GetValue("CPF").ToString(),
                    Emissao = item.GetValue("Emissao").ToDateTimeNullable(),
                    DataMovimentacao = item.GetValue("DataMovimentacao").ToDateTime(),
                    DataCancelamento = item.GetValue("DataCancelamento").ToDateTime(),
                    GrupoFiscalOperacao = new entities.GrupoFiscalOperacao()
                    {
                        ID = item.GetValue("GrupoFiscalOperacao.ID").ToGuid(),
                        Codigo = item.GetValue("GrupoFiscalOperacao.Codigo").ToString(),
                        Nome = item.GetValue("GrupoFiscalOperacao.Nome").ToString(),
                        TipoMovimentacao = item.GetValue("GrupoFiscalOperacao.TipoMovimentacao").ToEnumNullable<IndicadorTipoMovimentacao>(),
                        IndicadorOperacao = item.GetValue("GrupoFiscalOperacao.IndicadorOperacao").ToEnumNullable<IndicadorOperacao>()
                    },
                    NaturezaOperacao = new entities.NaturezaOperacao
                    {
                        ID = item.GetValue("NaturezaOperacao.ID").ToGuid(),
                        Codigo = item.GetValue("NaturezaOperacao.Codigo").ToString(),
                        Nome = item.GetValue("NaturezaOperacao.Nome").ToString()
                    },
                    TipoMovimentacao = item.GetValue("TipoMovimentacao").ToEnum<IndicadorTipoMovimentacao>(IndicadorTipoMovimentacao.Entrada),
                    NumeroModeloFiscal = item.GetValue("NumeroModeloFiscal").ToString(),
                    Origem = item.GetValue("Origem").ToEnum<NotaFiscalOrigem>(NotaFiscalOrigem.NFe),
                    TipoFrete = item.GetValue("TipoFrete").ToEnum<TipoFrete>(TipoFrete.Indefinido),
                    ValorItens = item.GetValue("ValorItens").ToDecimal(0),
                    ValorFrete = item.GetValue("ValorFrete").ToDecimal(0),
                    ValorSeguro = item.GetValue("ValorSeguro").ToDecimal(0),
                    ValorDesconto = item.GetValue("ValorDesconto").ToDecimal(0),
                    ValorEncargo = item.GetValue("ValorEncargo").ToDecimal(0),
                    ValorTotal = item.GetValue("ValorTotal").ToDecimal(0),
                    Quantidade = item.GetValue("quantidade").ToFloatNullable(),
                    IBPT = new NotaFiscalIBPT
                    {
                        Valor = item.GetValue("IBPT.Valor").ToDecimal(0),
                        ValorNacional = item.GetValue("IBPT.ValorNacional").ToDecimal(0),
                        ValorEstadual = item.GetValue("IBPT.ValorEstadual").ToDecimal(0),
                        ValorMunicipal = item.GetValue("IBPT.ValorMunicipal").ToDecimal(0)
                    },
                    Notas = item.GetValue("Notas").ToString(),
                    InformacaoComplementar = item.GetValue("InformacaoComplementar").ToString(),
                    IndicaCancelada = item.GetValue("IndicaCancelada").ToBooleanNullable(),
                    IndicaConsumidor = item.GetValue("IndicaConsumidor").ToBooleanNullable(),
                    IndicaImpressa = item.GetValue("IndicaImpressa").ToBooleanNullable(),
                    IndicaPreNota = item.GetValue("IndicaPreNota").ToBoolean(),
                    Volume = new VolumeNotaFiscal
                    {
                        Quantidade = item.GetValue("Volume.Quantidade").ToDoubleNullable(),
                        Tipo = item.GetValue("Volume.Tipo").ToString(),
                        Marca = item.GetValue("Volume.Marca").ToString()
                    },
                    Peso = new PesoNotaFiscal
                    {
                        Bruto = item.GetValue("Peso.Bruto").ToDoubleNullable(),
                        Liquido = item.GetValue("Peso.Liquido").ToDoubleNullable()
                    },
                    Sefaz = new SefazNotaFiscal
                    {
                        TipoEmissao = item.GetValue("Sefaz.TipoEmissao").ToEnum<NotaFiscalSefazTipoEmissao>(NotaFiscalSefazTipoEmissao.NFe),
                        Status = item.GetValue("Sefaz.Status").ToEnum<NotaFiscalSefazStatus>(NotaFiscalSefazStatus.Emitida),
                        Email = item.GetValue("Sefaz.Email").ToString(),
                        Chave = item.GetValue("Sefaz.Chave").ToString(),
                        QRCode = item.GetValue("Sefaz.QRCode").ToString(),
                        XMLBase64 = null,
                        PDF = new entities.Arquivo
                        {
                            ID = item.GetValue("Sefaz.PDF.ID").ToGuid(),
                            Url = item.GetValue("Sefaz.PDF.Url").ToString()
                        },
                        ProtocoloAutorizacao = item.GetValue("Sefaz.ProtocoloAutorizacao").ToString(),
                        DataAutorizacao = item.GetValue("Sefaz.DataAutorizacao").ToDateTimeNullable(),
                        Finalidade = item.GetValue("Sefaz.Finalidade").ToEnum<NotaFiscalSefazFinalidade>(NotaFiscalSefazFinalidade.NFe),
                        IndicaArmazenadoNaNuvem = item.GetValue("Sefaz.IndicaArmazenadoNaNuvem").ToBoolean(),
                        PossuiXmlAutorizacao = item.GetValue("Sefaz.PossuiXmlAutorizacao").ToBoolean(),
                        PossuiXmlCancelamento = item.GetValue("Sefaz.PossuiXmlCancelamento").ToBoolean(),
                        PossuiXmlInutilizacao = item.GetValue("Sefaz.PossuiXmlInutilizacao").ToBoolean(),
                        Cancelamento = new SefazNotaFiscalCancelamento
                        {
                            Chave = item.GetValue("Sefaz.Cancelamento.Chave").ToString(),
                            Protocolo = item.GetValue("Sefaz.Cancelamento.Protocolo").ToString(),
                            DataAutorizacao = item.GetValue("Sefaz.Cancelamento.DataAutorizacao").ToDateTimeNullable(),
                            Motivo = item.GetValue("Sefaz.Cancelamento.Motivo").ToString(),
                            IndicaArmazenadoNaNuvem = item.GetValue("Sefaz.Cancelamento.IndicaArmazenadoNaNuvem").ToBooleanNullable(),
                            XMLBase64 = null
                        },
                        Inutilizacao = new SefazNotaFiscalInutilizacao {
                            Data = item.GetValue("Sefaz.Inutilizacao.Data").ToDateTimeNullable(),
                            Motivo = item.GetValue("Sefaz.Inutilizacao.Motivo").ToString(),
                            Protocolo = item.GetValue("Sefaz.Inutilizacao.Protocolo").ToString(),
                            XMLBase64 = null
                        }
                    },
                    Nome = string.Empty,
                    Descricao = null,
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
                    SAT = new NotaFiscalSAT
                    {
                        NumeroEquipamento = item.GetValue("SAT.NumeroEquipamento").ToString(),
                        QuantidadeFalhas = item.GetValue("SAT.QuantidadeFalhas").ToInt32(0)
                    }
                }
            ).ToList();
            // Returns one entity per row, and an empty data list gives an empty result. Nome is
            // always an empty string and Descricao always null. Only the Emitente's Filial gets an
            // empty Migrate object, and the Transportadora's Empresa address is read from keys
            // under Transportadora.EnderecoCobranca. Several names read here differ from those
            // BuildSaveCommand writes: Emissao is written as DateOfIssue and Sefaz.Status as
            // eDocStatusCode, so any new field must be mapped on both sides.
            return result;
        }
        #endregion
    }
}
