using static ralmelio.data.Classe;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ralmelio.entities;

namespace ralmelio.data
{
    /// <summary>
    /// Data access for companies. It reads from the CEmpresa view and saves into the partner table
    /// plus the Customer, BusinessUnit, Seller, Supplier, Shipper and Address rows. Every role row
    /// uses the company's own ID.
    /// </summary>
    public class Empresa : BaseObject<ralmelio.entities.Empresa>
    {
        private readonly Terminal _terminal;
        private readonly ComissaoEspecial _comissaoEspecial;
        private readonly Endereco _endereco;

        /// <summary>
        /// The terminal, special commission and address helpers get the same CommandBuilder and
        /// SyncTaskProvider as this instance.
        /// </summary>
        public Empresa(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, Default.Empresa)
        {
            _terminal = new Terminal(CommandBuilder, SyncTaskProvider);
            _comissaoEspecial = new ComissaoEspecial(CommandBuilder, SyncTaskProvider);
            _endereco = new Endereco(CommandBuilder, SyncTaskProvider);
        }

        public Empresa() : base(Default.Empresa)
        {
            _terminal = new Terminal(CommandBuilder, SyncTaskProvider);
            _comissaoEspecial = new ComissaoEspecial(CommandBuilder, SyncTaskProvider);
            _endereco = new Endereco(CommandBuilder, SyncTaskProvider);
        }

        protected override string GetQuery()
        {
            // Rows are limited to the IDs returned by dbo.GetItem for the current Credentials. The
            // value is embedded directly in the SQL text.
            var sql = string.Format(@"
                select a.*
                    from [CEmpresa] a 
                        join dbo.GetItem('{0}') ai on a.ID = ai.ID
                ", Credentials);

            return sql;
        }

        protected override List<ralmelio.entities.Empresa> ConvertData(List<Dictionary<string, object>> data)
        {
            // Flat view columns with dotted names are mapped onto nested objects. Every nested
            // object is always created, even when its columns are null. Enderecos starts as an
            // empty list, and UltimoPedidoVarejo starts as an empty order.
            var result = data.Select(item => new ralmelio.entities.Empresa
            {
                ID = item.GetValue("ID").ToGuid(),
                Codigo = item.GetValue("Codigo").ToString(),
                Nome = item.GetValue("Nome").ToString(),
                Descricao = item.GetValue("Descricao").ToString(),
                Ativo = item.GetValue("Ativo").ToBoolean(),
                CriadoEm = item.GetValue("CriadoEm").ToDateTime(),
                CriadoPor = new entities.Usuario
                {
                    ID = item.GetValue("CriadoPor.ID").ToGuid(),
                },
                ModificadoEm = item.GetValue("ModificadoEm").ToDateTime(),
                ModificadoPor = new entities.Usuario
                {
                    ID = item.GetValue("ModificadoPor.ID").ToGuid(),
                },
                Categoria = item.GetValue("Categoria").ToString(),
                CNPJ = item.GetValue("CNPJ").ToString(),
                ContatoPrincipal = new entities.Contato
                {
                    ID = item.GetValue("ContatoPrincipal.ID").ToGuid(),
                    Codigo = item.GetValue("ContatoPrincipal.Codigo").ToString(),
                    Nome = item.GetValue("ContatoPrincipal.Nome").ToString()
                },
                SerieNFCE = new entities.SerieNF
                {
                    ID = item.GetValue("Filial.SerieNFCE.ID").ToGuid(),
                    Codigo = item.GetValue("Filial.SerieNFCE.Codigo").ToString(),
                    Nome = item.GetValue("Filial.SerieNFCE.Nome").ToString()
                },
                SerieNFE = new entities.SerieNF
                {
                    ID = item.GetValue("Filial.SerieNFE.ID").ToGuid(),
                    Codigo = item.GetValue("Filial.SerieNFE.Codigo").ToString(),
                    Nome = item.GetValue("Filial.SerieNFE.Nome").ToString()
                },
                NaturezaOperacaoVenda = new entities.NaturezaOperacao
                {
                    ID = item.GetValue("NaturezaOperacaoVenda.ID").ToGuid(),
                    Codigo = item.GetValue("NaturezaOperacaoVenda.Codigo").ToString(),
                    Nome = item.GetValue("NaturezaOperacaoVenda.Nome").ToString()
                },
                Email = item.GetValue("Email").ToString(),
                EmailFinanceiro = item.GetValue("EmailFinanceiro").ToString(),
                EnderecoCobranca = new ralmelio.entities.Endereco
                {
                    ID = item.GetValue("EnderecoCobranca.ID").ToGuid(),
                    Tipo = item.GetValue("EnderecoCobranca.Tipo").ToEnum(EnderecoTipo.CobrancaFaturamento),
                    Nome = item.GetValue("EnderecoCobranca.Nome").ToString(),
                    Linha1 = item.GetValue("EnderecoCobranca.Linha1").ToString(),
                    Linha2 = item.GetValue("EnderecoCobranca.Linha2").ToString(),
                    Linha3 = item.GetValue("EnderecoCobranca.Linha3").ToString(),
                    Bairro = item.GetValue("EnderecoCobranca.Bairro").ToString(),
                    Cep = item.GetValue("EnderecoCobranca.CEP").ToString(),
                    Cidade = new Cidade
                    {
                        Nome = item.GetValue("EnderecoCobranca.Cidade.Nome").ToString(),
                        CodigoIBGE = item.GetValue("EnderecoCobranca.Cidade.CodigoIBGE").ToString()
                    },
                    Estado = new entities.Estado
                    {
                        Nome = item.GetValue("EnderecoCobranca.Estado.Nome").ToString(),
                        Sigla = item.GetValue("EnderecoCobranca.Estado.Sigla").ToString(),
                        CodigoIBGE = item.GetValue("EnderecoCobranca.Estado.CodigoIBGE").ToString()
                    },
                    Latitude = item.GetValue("EnderecoCobranca.Latitude").ToDouble(),
                    Longitude = item.GetValue("EnderecoCobranca.Longitude").ToDouble(),
                    Pais = item.GetValue("EnderecoCobranca.Pais").ToString()
                },
                EnderecoEntrega = new ralmelio.entities.Endereco
                {
                    ID = item.GetValue("EnderecoEntrega.ID").ToGuid(),
                    Tipo = item.GetValue("EnderecoEntrega.Tipo").ToEnum(EnderecoTipo.Entrega),
                    Nome = item.GetValue("EnderecoEntrega.Nome").ToString(),
                    Linha1 = item.GetValue("EnderecoEntrega.Linha1").ToString(),
                    Linha2 = item.GetValue("EnderecoEntrega.Linha2").ToString(),
                    Linha3 = item.GetValue("EnderecoEntrega.Linha3").ToString(),
                    Bairro = item.GetValue("EnderecoEntrega.Bairro").ToString(),
                    Cep = item.GetValue("EnderecoEntrega.CEP").ToString(),
                    Cidade = new Cidade
                    {
                        Nome = item.GetValue("EnderecoEntrega.Cidade.Nome").ToString(),
                        CodigoIBGE = item.GetValue("EnderecoEntrega.Cidade.CodigoIBGE").ToString()
                    },
                    Estado = new entities.Estado
                    {
                        Nome = item.GetValue("EnderecoEntrega.Estado.Nome").ToString(),
                        Sigla = item.GetValue("EnderecoEntrega.Estado.Sigla").ToString(),
                        CodigoIBGE = item.GetValue("EnderecoEntrega.Estado.CodigoIBGE").ToString()
                    },
                    Latitude = item.GetValue("EnderecoEntrega.Latitude").ToDouble(),
                    Longitude = item.GetValue("EnderecoEntrega.Longitude").ToDouble(),
                    Pais = item.GetValue("EnderecoEntrega.Pais").ToString()
                },
                Enderecos = new List<ralmelio.entities.Endereco>(),
                InscricaoEstadual = item.GetValue("InscricaoEstadual").ToString(),
                IndicaCliente = item.GetValue("IndicaCliente").ToBoolean(),
                IndicaFilial = item.GetValue("IndicaFilial").ToBoolean(),
                IndicaFornecedor = item.GetValue("IndicaFornecedor").ToBoolean(),
                IndicaRepresentante = item.GetValue("IndicaRepresentante").ToBoolean(),
                IndicaTransportadora = item.GetValue("IndicaTransportadora").ToBoolean(),
                Marca = new entities.Marca
                {
                    ID = item.GetValue("Marca.ID").ToGuid(),
                    Codigo = item.GetValue("Marca.Codigo").ToString(),
                    Nome = item.GetValue("Marca.Nome").ToString()
                },
                IndicaMatriz = item.GetValue("IndicaMatriz").ToBoolean(),
                IndicaContato = item.GetValue("IndicaContato").ToBoolean(),
                Matriz = new ralmelio.entities.Empresa
                {
                    ID = item.GetValue("Matriz.ID").ToGuid(),
                    Codigo = item.GetValue("Matriz.Codigo").ToString(),
                    Nome = item.GetValue("Matriz.Nome").ToString(),
                    Ativo = item.GetValue("Matriz.Ativo").ToBoolean()
                },
                NumeroEmpregados = item.GetValue("NumeroEmpregados").ToEnumNullable<EmpresaNumeroEmpregados>(),
                RazaoSocial = item.GetValue("RazaoSocial").ToString(),
                ReceitaAnual = item.GetValue("ReceitaAnual").ToEnumNullable<EmpresaReceitaAnual>(),
                Setor = item.GetValue("Setor").ToString(),
                Telefones = new EmpresaTelefone
                {
                    Telefone = new Telefone
                    {
                        DDD = item.GetValue("Telefones.Telefone.DDD").ToString(),
                        Numero = item.GetValue("Telefones.Telefone.Numero").ToString()
                    },
                    Telefone2 = new Telefone
                    {
                        DDD = item.GetValue("Telefones.Telefone2.DDD").ToString(),
                        Numero = item.GetValue("Telefones.Telefone2.Numero").ToString()
                    },
                    Telefone3 = new Telefone
                    {
                        DDD = item.GetValue("Telefones.Telefone3.DDD").ToString(),
                        Numero = item.GetValue("Telefones.Telefone3.Numero").ToString()
                    },
                    Fax = new Telefone
                    {
                        DDD = item.GetValue("Telefones.Fax.DDD").ToString(),
                        Numero = item.GetValue("Telefones.Fax.Numero").ToString()
                    },
                },
                TipoPropriedade = item.GetValue("TipoPropriedade").ToEnumNullable<EmpresaTipoPropriedade>(),
                WebSite = item.GetValue("WebSite").ToString(),
                Fisco = new EmpresaFisco
                {
                    GrupoFiscalEmpresa = new entities.GrupoFiscalEmpresa
                    {
                        ID = item.GetValue("Fisco.GrupoFiscalEmpresa.ID").ToGuid(),
                        Codigo = item.GetValue("Fisco.GrupoFiscalEmpresa.Codigo").ToString(),
                        Nome = item.GetValue("Fisco.GrupoFiscalEmpresa.Nome").ToString()
                    },
                    GrupoComposicaoImposto = new entities.GrupoComposicaoImposto
                    {
                        ID = item.GetValue("Fisco.GrupoComposicaoImposto.ID").ToGuid(),
                        Codigo = item.GetValue("Fisco.GrupoComposicaoImposto.Codigo").ToString(),
                        Nome = item.GetValue("Fisco.GrupoComposicaoImposto.Nome").ToString()
                    },
                    CRT = item.GetValue("Fisco.CRT").ToEnumNullable<EmpresaCRT>()
                },
                Cliente = new Cliente
                {
                    Ativo = item.GetValue("Cliente.Ativo").ToBoolean(),
                    BloqueioComercial = new ClienteBloqueio
                    {
                        BloqueadoEm = item.GetValue("Cliente.BloqueioComercial.BloqueadoEm").ToDateTimeNullable(),
                        PossuiBloqueio = item.GetValue("Cliente.BloqueioComercial.PossuiBloqueio").ToBoolean()
                    },
                    BloqueioExpedicao = new ClienteBloqueio
                    {
                        BloqueadoEm = item.GetValue("Cliente.BloqueioExpedicao.BloqueadoEm").ToDateTimeNullable(),
                        PossuiBloqueio = item.GetValue("Cliente.BloqueioExpedicao.PossuiBloqueio").ToBoolean()
                    },
                    BloqueioFaturamento = new ClienteBloqueio
                    {
                        BloqueadoEm = item.GetValue("Cliente.BloqueioFaturamento.BloqueadoEm").ToDateTimeNullable(),
                        PossuiBloqueio = item.GetValue("Cliente.BloqueioFaturamento.PossuiBloqueio").ToBoolean()
                    },
                    CondicaoPagamento = new entities.CondicaoPagamento
                    {
                        ID = item.GetValue("Cliente.CondicaoPagamento.ID").ToGuid(),
                        Codigo = item.GetValue("Cliente.CondicaoPagamento.Codigo").ToString(),
                        Nome = item.GetValue("Cliente.CondicaoPagamento.Nome").ToString(),
                    },
                    NomeUsuario = item.GetValue("Cliente.NomeUsuario").ToString(),
                    PercentualDesconto = item.GetValue("Cliente.PercentualDesconto").ToDouble(),
                    PercentualDesconto1 = item.GetValue("Cliente.PercentualDesconto1").ToDouble(),
                    PercentualDesconto2 = item.GetValue("Cliente.PercentualDesconto2").ToDouble(),
                    PercentualDesconto3 = item.GetValue("Cliente.PercentualDesconto3").ToDouble(),
                    PercentualDesconto4 = item.GetValue("Cliente.PercentualDesconto4").ToDouble(),
                    SemCredito = item.GetValue("Cliente.SemCredito").ToBoolean(),
                    Senha = item.GetValue("Cliente.Senha").ToString(),
                    TabelaPreco = new entities.TabelaPreco
                    {
                        ID = item.GetValue("Cliente.TabelaPreco.ID").ToGuid(),
                        Codigo = item.GetValue("Cliente.TabelaPreco.Codigo").ToString(),
                        Nome = item.GetValue("Cliente.TabelaPreco.Nome").ToString(),
                    },
                    Transportadora = new Transportadora
                    {
                        Empresa = new ralmelio.entities.Empresa
                        {
                            ID = item.GetValue("Cliente.Transportadora.ID").ToGuid(),
                            Codigo = item.GetValue("Cliente.Transportadora.Codigo").ToString(),
                            Nome = item.GetValue("Cliente.Transportadora.Nome").ToString(),
                        }
                    },
                    Tipo = new entities.TipoCliente
                    {
                        ID = item.GetValue("Cliente.TipoCliente.ID").ToGuid(),
                        Codigo = item.GetValue("Cliente.TipoCliente.Codigo").ToString(),
                        Nome = item.GetValue("Cliente.TipoCliente.Nome").ToString(),
                    },
                    ValorLimiteCredito = item.GetValue("Cliente.ValorLimiteCredito").ToDecimalNullable(),
                    Representante = new Vendedor
                    {
                        Empresa = new ralmelio.entities.Empresa
                        {
                            ID = item.GetValue("Cliente.Representante.ID").ToGuid(),
                            Codigo = item.GetValue("Cliente.Representante.Codigo").ToString(),
                            Nome = item.GetValue("Cliente.Representante.Nome").ToString(),
                        }
                    },
                    UltimoPedidoVarejo = new entities.PedidoVarejo()
                },
                Fornecedor = new Fornecedor()
                {
                    Ativo = item.GetValue("Fornecedor.Ativo").ToBoolean(),
                    BloqueioComercial = new FornecedorBloqueio()
                    {
                        PossuiBloqueio = item.GetValue("Fornecedor.BloqueioComercial.PossuiBloqueio").ToBoolean(),
                        BloqueadoEm = item.GetValue("Fornecedor.BloqueioComercial.BloqueadoEm").ToDateTimeNullable(),
                    }
                },
                Representante = new Vendedor
                {
                    Ativo = item.GetValue("Representante.Ativo").ToBoolean(),
                    Gerente = new Vendedor
                    {
                        Empresa = new ralmelio.entities.Empresa
                        {
                            ID = item.GetValue("Representante.Gerente.ID").ToGuid(),
                            Codigo = item.GetValue("Representante.Gerente.Codigo").ToString(),
                            Nome = item.GetValue("Representante.Gerente.Nome").ToString(),
                        }
                    },
                    PercentualComissao = item.GetValue("Representante.PercentualComissao").ToDouble(),
                    PercentualComissaoGerente = item.GetValue("Representante.PercentualComissaoGerente").ToDouble(),
                    Senha = item.GetValue("Representante.Senha").ToString()
                },
                Transportadora = new Transportadora
                {
                    Ativa = item.GetValue("Transportadora.Ativa").ToBoolean(),
                    URLTracking = item.GetValue("Transportadora.UrlTracking").ToString()
                },
                Filial = new Filial
                {
                    Ativa = item.GetValue("Filial.Ativa").ToBoolean(),
                    PermiteEstoqueNegativo = item.GetValue("Filial.PermiteEstoqueNegativo").ToBoolean(),
                    IndicaLoja = item.GetValue("Filial.IndicaLoja").ToBoolean(),
                    IndicaLojaAutonoma = item.GetValue("Filial.IndicaLojaAutonoma").ToBoolean(),
                    CodigoLoja = item.GetValue("Filial.CodigoLoja").ToString(),
                    NivelAvaliacao = item.GetValue("Filial.NivelAvaliacao").ToInt32Nullable(),
                    OperacaoVenda = new entities.OperacaoVenda()
                    {
                        ID = item.GetValue("Filial.OperacaoVenda.ID").ToGuid(),
                        Codigo = item.GetValue("Filial.OperacaoVenda.Codigo").ToString(),
                        Nome = item.GetValue("Filial.OperacaoVenda.Nome").ToString(),
                    },
                    Sefaz = new Sefaz()
                    {
                        TokenID = item.GetValue("SEFAZ.TokenID").ToString(),
                        ChaveToken = item.GetValue("SEFAZ.ChaveToken").ToString(),
                        DadosCartaoUF = item.GetValue("SEFAZ.DadosCartaoUF").ToString(),
                        CPFContabil = item.GetValue("SEFAZ.CPFContabil").ToString(),
                        CNPJContabil = item.GetValue("SEFAZ.CNPJContabil").ToString(),
                    },
                    Migrate = new Migrate()
                    {
                        ChaveCliente = item.GetValue("Filial.Migrate.ChaveCliente").ToString(),
                        InfoAdicional = item.GetValue("Filial.Migrate.InfoAdicional").ToString(),
                        TipoAmbiente = item.GetValue("Filial.Migrate.TipoAmbiente").ToEnum(MigrateTipoAmbiente.Homologacao),
                        Ativo = item.GetValue("Filial.Migrate.Ativo").ToBoolean(),
                    }
                },
            }).ToList();

            return result;
        }

        /// <summary>
        /// Builds the filtered SQL text without running it. GetAll and Count wrap it for paging and
        /// counting.
        /// </summary>
        public string QueryAll(string chaves, ralmelio.entities.Empresa filtro, ralmelio.entities.Empresa filtroDe, ralmelio.entities.Empresa filtroAte, List<ralmelio.entities.Empresa> filtroEm)
        {
            var sql = Query;
            var where = "";
            where = BuildPartialWhereBase(filtro, filtroDe, filtroAte, filtroEm != null ? filtroEm.Select(a => (entities.Base)a).ToList() : null);
            where += BuildChavesWhereBase(new[]
                                     {
                                         "coalesce(Codigo, '')",
                                         "coalesce(Nome, '')",
                                         "coalesce(Descricao, '')",
                                         "coalesce(RazaoSocial, '')",
                                         "coalesce(CNPJ, '')",
                                         "coalesce(InscricaoEstadual, '')",
                                         "coalesce([Telefones.Telefone.Numero], '')",
                                         "coalesce([Telefones.Telefone2.Numero], '')",
                                         "coalesce([Email], '')",
                                         "coalesce([EmailFinanceiro], '')",
                                         "coalesce([WebSite], '')",
                                         "coalesce([EnderecoEntrega.Nome], '')",
                                         "coalesce([EnderecoEntrega.Linha1], '')",
                                         "coalesce([EnderecoEntrega.Bairro], '')",
                                         "coalesce([EnderecoEntrega.Estado.Nome], '')",
                                         "coalesce([EnderecoEntrega.Cidade.Nome], '')",
                                         "coalesce([EnderecoEntrega.Cep], '')",
                                         "coalesce([ContatoPrincipal.Nome], '')",
                                     }, chaves, null, true, "sw");
            if (filtro != null)
            {
                // When the filter carries an ID, none of the field filters below are applied.
                if (!filtro.ID.ToHasValue())
                {
                    // These text filters are prefix matches: the value is followed by "%".
                    if (filtro.RazaoSocial.ToHasValue()) where += " and [RazaoSocial] like '" + filtro.RazaoSocial.ToSqlString(true) + "%'";
                    if (filtro.Email.ToHasValue()) where += " and [Email] like '" + filtro.Email.ToSqlString(true) + "%'";
                    if (filtro.WebSite.ToHasValue()) where += " and [WebSite] like '" + filtro.WebSite.ToSqlString(true) + "%'";

                    if (filtro.Telefones != null)
                    {
                        if (filtro.Telefones.Telefone != null)
                        {
                            if (filtro.Telefones.Telefone.DDD.ToHasValue()) where += " and [Telefones.Telefone.DDD] like '" + filtro.Telefones.Telefone.DDD.ToSqlString(true) + "%'";
                            if (filtro.Telefones.Telefone.Numero.ToHasValue()) where += " and [Telefones.Telefone.Numero] like '" + filtro.Telefones.Telefone.Numero.ToSqlString(true) + "%'";
                        }

                        if (filtro.Telefones.Telefone2 != null)
                        {
                            if (filtro.Telefones.Telefone2.DDD.ToHasValue()) where += " and [Telefones.Telefone2.DDD] like '" + filtro.Telefones.Telefone2.DDD.ToSqlString(true) + "%'";
                            if (filtro.Telefones.Telefone2.Numero.ToHasValue()) where += " and [Telefones.Telefone2.Numero] like '" + filtro.Telefones.Telefone2.Numero.ToSqlString(true) + "%'";
                        }
                    }

                    if (filtro.EnderecoCobranca != null)
                    {
                        if (filtro.EnderecoCobranca.Linha1.ToHasValue()) where += " and [EnderecoCobranca.Linha1] = '" + filtro.EnderecoCobranca.Linha1.ToSqlString(true) + "%'";
                        if (filtro.EnderecoCobranca.Linha2.ToHasValue()) where += " and [EnderecoCobranca.Linha2] = '" + filtro.EnderecoCobranca.Linha2.ToSqlString(true) + "%'";
                        if (filtro.EnderecoCobranca.Linha3.ToHasValue()) where += " and [EnderecoCobranca.Linha3] = '" + filtro.EnderecoCobranca.Linha3.ToSqlString(true) + "%'";
                        if (filtro.EnderecoCobranca.Bairro.ToHasValue()) where += " and [EnderecoCobranca.Bairro] = '" + filtro.EnderecoCobranca.Bairro.ToSqlString(true) + "%'";
                        if (filtro.EnderecoCobranca.Cidade != null) if (filtro.EnderecoCobranca.Cidade.Nome.ToHasValue()) where += " and [EnderecoCobranca.Cidade.Nome] = '" + filtro.EnderecoCobranca.Cidade.Nome.ToSqlString(true) + "%'";
                        if (filtro.EnderecoCobranca.Estado != null) if (filtro.EnderecoCobranca.Estado.Nome.ToHasValue()) where += " and [EnderecoCobranca.Estado.Nome] = '" + filtro.EnderecoCobranca.Estado.Nome.ToSqlString(true) + "%'";
                        if (filtro.EnderecoCobranca.Cep.ToHasValue()) where += " and [EnderecoCobranca.Cep] = '" + filtro.EnderecoCobranca.Cep.ToSqlString(true) + "%'";
                    }

                    if (filtro.EnderecoEntrega != null)
                    {
                        if (filtro.EnderecoEntrega.Linha1.ToHasValue()) where += " and [EnderecoEntrega.Linha1] = '" + filtro.EnderecoEntrega.Linha1.ToSqlString(true) + "%'";
                        if (filtro.EnderecoEntrega.Linha2.ToHasValue()) where += " and [EnderecoEntrega.Linha2] = '" + filtro.EnderecoEntrega.Linha2.ToSqlString(true) + "%'";
                        if (filtro.EnderecoEntrega.Linha3.ToHasValue()) where += " and [EnderecoEntrega.Linha3] = '" + filtro.EnderecoEntrega.Linha3.ToSqlString(true) + "%'";
                        if (filtro.EnderecoEntrega.Bairro.ToHasValue()) where += " and [EnderecoEntrega.Bairro] = '" + filtro.EnderecoEntrega.Bairro.ToSqlString(true) + "%'";
                        if (filtro.EnderecoEntrega.Cidade != null) if (filtro.EnderecoEntrega.Cidade.Nome.ToHasValue()) where += " and [EnderecoEntrega.Cidade.Nome] = '" + filtro.EnderecoEntrega.Cidade.Nome.ToSqlString(true) + "%'";
                        if (filtro.EnderecoEntrega.Estado != null) if (filtro.EnderecoEntrega.Estado.Nome.ToHasValue()) where += " and [EnderecoEntrega.Estado.Nome] = '" + filtro.EnderecoEntrega.Estado.Nome.ToSqlString(true) + "%'";
                        if (filtro.EnderecoEntrega.Cep.ToHasValue()) where += " and [EnderecoEntrega.Cep] = '" + filtro.EnderecoEntrega.Cep.ToSqlString(true) + "%'";
                    }

                    if (filtro.CNPJ.ToHasValue())
                    {
                        // Strips every non-digit, parses the rest as a number and reapplies the
                        // mask. For example "12345678000195" or "12.345.678/0001-95" both become
                        // "12.345.678/0001-95", and "01234567000189" regains its leading zero as
                        // "01.234.567/0001-89". A value with no digits, or one too large for
                        // UInt64, makes Convert throw. The masked result is written back into the
                        // caller's filter object.
                        filtro.CNPJ = Convert.ToUInt64(Regex.Replace(filtro.CNPJ, "[^\\d]", "")).ToString(@"00\.000\.000\/0000\-00");
                        where += " and [CNPJ] in ('" + filtro.CNPJ + "', '" + Regex.Replace(filtro.CNPJ, "[^\\d]", "") + "')";
                    }

                    if (filtro.InscricaoEstadual.ToHasValue()) where += " and [InscricaoEstadual] like '" + filtro.InscricaoEstadual.ToSqlString(true) + "%'";

                    if (filtro.Matriz != null)
                    {
                        // A Matriz ID takes precedence; Codigo, Nome and Ativo are ignored when it
                        // is set.
                        if (filtro.Matriz.ID.ToHasValue()) where += " and [Matriz.ID] = '" + filtro.Matriz.ID + "'";
                        else
                        {
                            if (filtro.Matriz.Codigo.ToHasValue()) where += " and [Matriz.Codigo] like '" + filtro.Matriz.Codigo.ToSqlString(true) + "'";
                            if (filtro.Matriz.Nome.ToHasValue()) where += " and [Matriz.Nome] like '" + filtro.Matriz.Nome.ToSqlSearchKey() + "'";
                            if (filtro.Matriz.Ativo.HasValue) where += " and [Matriz.Ativo] = '" + filtro.Matriz.Ativo + "'";
                        }
                    }

                    // A bool? renders as 'True' or 'False', which SQL Server converts to bit 1 or
                    // 0 in the comparison.
                    if (filtro.IndicaMatriz.HasValue) where += " and IndicaMatriz = '" + filtro.IndicaMatriz + "'";
                    if (filtro.IndicaCliente.HasValue) where += " and IndicaCliente = '" + filtro.IndicaCliente + "'";
                    if (filtro.IndicaFornecedor.HasValue) where += " and IndicaFornecedor = '" + filtro.IndicaFornecedor + "'";
                    if (filtro.IndicaRepresentante.HasValue) where += " and IndicaRepresentante = '" + filtro.IndicaRepresentante + "'";
                    if (filtro.IndicaTransportadora.HasValue) where += " and IndicaTransportadora = '" + filtro.IndicaTransportadora + "'";
                    if (filtro.IndicaFilial.HasValue) where += " and IndicaFilial = '" + filtro.IndicaFilial + "'";

                    if (filtro.ContatoPrincipal != null)
                    {
                        // A contact ID takes precedence over Codigo and Nome.
                        if (filtro.ContatoPrincipal.ID.ToHasValue()) where += " and [ContatoPrincipal.ID] = '" + filtro.ContatoPrincipal.ID + "'";
                        else
                        {
                            if (!string.IsNullOrWhiteSpace(filtro.ContatoPrincipal.Codigo)) where += " and [ContatoPrincipal.Codigo] like '" + filtro.ContatoPrincipal.Codigo.Replace("'", "''") + "'";
                            if (!string.IsNullOrWhiteSpace(filtro.ContatoPrincipal.Nome)) where += " and [ContatoPrincipal.Nome] like '" + filtro.ContatoPrincipal.Nome.ToSqlSearchKey() + "'";
                        }
                    }

                    if (filtro.Filial != null)
                    {
                        if (filtro.Filial.Empresa != null)
                        {
                            // The filter's Filial.Empresa.Codigo is compared with the store code
                            // of the branch.
                            if (filtro.Filial.Empresa.Codigo.ToHasValue()) where += " and [Filial.CodigoLoja] like '" + filtro.Filial.Empresa.Codigo.Replace("'", "''") + "'";
                        }
                    }
                }
            }

            // Every fragment appended to `where` starts with " and ", so Substring(5) drops the
            // first " and " (5 characters) to leave a valid predicate. Any new condition must keep
            // that prefix. The wrapper alias "sw" is the same alias passed to BuildChavesWhereBase
            // above. When no condition was added, the base query is returned unwrapped.
            if (where.ToHasValue()) sql = "select * from (" + sql + ") as sw where " + where.Substring(5);

            return sql;
        }

        public override List<ralmelio.entities.Empresa> GetAll(string sortExpression, int skip, int take)
        {
            // Falls back to newest modification first when no sort is given.
            var result = base.GetAll(sortExpression.ToDefault("ModificadoEm desc"), skip, take);

            return result;
        }

        public List<ralmelio.entities.Empresa> GetAll(string chaves, ralmelio.entities.Empresa filtro, ralmelio.entities.Empresa filtroDe, ralmelio.entities.Empresa filtroAte, List<ralmelio.entities.Empresa> filtroEm)
        {
            var sql = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            var dataReader = Command.ExecuteReader(sql);
            var result = ConvertData(dataReader);

            return result;
        }

        public List<ralmelio.entities.Empresa> GetAll(string chaves, ralmelio.entities.Empresa filtro, ralmelio.entities.Empresa filtroDe, ralmelio.entities.Empresa filtroAte, List<ralmelio.entities.Empresa> filtroEm, string sortExpression, int skip, int take)
        {
            var sql = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            // Same default sort as the paged overload without filters.
            var dataReader = Command.ExecuteReader(sql, sortExpression.ToDefault("ModificadoEm desc"), skip, take);
            var result = ConvertData(dataReader);

            return result;
        }

        public int Count(string chaves, ralmelio.entities.Empresa filtro, ralmelio.entities.Empresa filtroDe, ralmelio.entities.Empresa filtroAte, List<ralmelio.entities.Empresa> filtroEm)
        {
            var sql = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            // The derived table needs an alias, which is why "sc" is there.
            sql = string.Format("select count(0) from ({0}) sc", sql);
            var result = Command.ExecuteScalar(sql).ToInt32();

            return result;
        }

        public override void BuildSaveCommand(ralmelio.entities.Empresa entity)
        {
            // The base fragments are added first; this partner table fragment and the role
            // fragments follow in this order.
            base.BuildSaveCommand(entity);

            var tableSQLCommand = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            tableSQLCommand.DataQuery.AddColumnItem(nameof(entity.ID), entity.ID, false);
            tableSQLCommand.DataQuery.AddColumnItem("typecode", 0);
            tableSQLCommand.DataQuery.AddColumnItem("LicenceLimit", 0);
            // BackofficeID is written as null in three cases: when there is no Matriz, when Matriz
            // has an empty ID, or when Matriz is the company itself. A head office therefore never
            // references itself. Only a different, non-empty Matriz ID is stored.
            tableSQLCommand.DataQuery.AddColumnItem("BackofficeID",
                entity.Matriz?.ID == entity.ID || entity.Matriz == null || entity.Matriz.ID.ToNullIfEmpty() == null ? (Guid?)null : entity.Matriz?.ID
                );
            // An empty contact ID is written as null. A missing ContatoPrincipal also yields null
            // through the null-conditional.
            if (entity.ContatoPrincipal?.ID == Guid.Empty)
                tableSQLCommand.DataQuery.AddColumnItem("ContactID", null);
            else
                tableSQLCommand.DataQuery.AddColumnItem("ContactID", entity.ContatoPrincipal?.ID);
            // Only a null RazaoSocial falls back to Nome; an empty string is kept as is.
            tableSQLCommand.DataQuery.AddColumnItem("FullName", entity.RazaoSocial ?? entity.Nome);
            if (entity.Telefones != null)
            {
                if (entity.Telefones.Telefone != null)
                {
                    tableSQLCommand.DataQuery.AddColumnItem("AreaCode1", entity.Telefones.Telefone.DDD);
                    tableSQLCommand.DataQuery.AddColumnItem("Telephone1", entity.Telefones.Telefone.Numero);
                }

                if (entity.Telefones.Telefone2 != null)
                {
                    tableSQLCommand.DataQuery.AddColumnItem("AreaCode2", entity.Telefones.Telefone2.DDD);
                    tableSQLCommand.DataQuery.AddColumnItem("Telephone2", entity.Telefones.Telefone2.Numero);
                }

                if (entity.Telefones.Telefone3 != null)
                {
                    tableSQLCommand.DataQuery.AddColumnItem("AreaCode3", entity.Telefones.Telefone3.DDD);
                    tableSQLCommand.DataQuery.AddColumnItem("Telephone3", entity.Telefones.Telefone3.Numero);
                }

                if (entity.Telefones.Fax != null)
                {
                    tableSQLCommand.DataQuery.AddColumnItem("AreaCodeFax", entity.Telefones.Fax.DDD);
                    tableSQLCommand.DataQuery.AddColumnItem("Fax", entity.Telefones.Fax.Numero);
                }
            }

            tableSQLCommand.DataQuery.AddColumnItem("Email", entity.Email);
            tableSQLCommand.DataQuery.AddColumnItem("EmailFinanceiro", entity.EmailFinanceiro);
            tableSQLCommand.DataQuery.AddColumnItem("WebSiteUrl", entity.WebSite);
            tableSQLCommand.DataQuery.AddColumnItem("FederalIdentity", entity.CNPJ);
            tableSQLCommand.DataQuery.AddColumnItem("RegionalIdentity", entity.InscricaoEstadual);
            tableSQLCommand.DataQuery.AddColumnItem("Category", entity.Categoria);
            tableSQLCommand.DataQuery.AddColumnItem("Sector", entity.Setor);
            // RevenueCode and NumberOfEmployeesCode are only added when set. OwnershipCode is
            // always added, as null when unset.
            if (entity.ReceitaAnual != null)
                tableSQLCommand.DataQuery.AddColumnItem("RevenueCode", (int?)entity.ReceitaAnual);
            tableSQLCommand.DataQuery.AddColumnItem("OwnershipCode", (int?)entity.TipoPropriedade);
            if (entity.NumeroEmpregados != null)
                tableSQLCommand.DataQuery.AddColumnItem("NumberOfEmployeesCode", (int)entity.NumeroEmpregados);
            tableSQLCommand.DataQuery.AddColumnItem("IsContact", entity.IndicaContato);

            // A role flag is true when either the role sub-object is active or the matching Indica
            // flag is set. Both must be false or null for the flag to be saved as false.
            tableSQLCommand.DataQuery.AddColumnItem("IsCustomer", entity.Cliente?.Ativo == true || entity.IndicaCliente == true);
            tableSQLCommand.DataQuery.AddColumnItem("IsSupplier", entity.Fornecedor?.Ativo == true || entity.IndicaFornecedor == true);
            tableSQLCommand.DataQuery.AddColumnItem("IsSeller", entity.Representante?.Ativo == true || entity.IndicaRepresentante == true);
            tableSQLCommand.DataQuery.AddColumnItem("IsShipper", entity.Transportadora?.Ativa == true || entity.IndicaTransportadora == true);
            tableSQLCommand.DataQuery.AddColumnItem("IsBusinessUnit", entity.Filial?.Ativa == true || entity.IndicaFilial == true);

            tableSQLCommand.DataQuery.AddColumnItem("ChannelCode", (int?)entity.Mercado);

            // A present Marca with an empty ID clears BrandID. A null Marca leaves the column out.
            if (entity.Marca != null) tableSQLCommand.DataQuery.AddColumnItem("BrandID", entity.Marca?.ID.ToNullIfEmpty());
            if (entity.Fisco != null)
            {
                if (entity.Fisco.GrupoFiscalEmpresa != null) tableSQLCommand.DataQuery.AddColumnItem("TaxGroupOfPartnerID", entity.Fisco.GrupoFiscalEmpresa?.ID.ToNullIfEmpty());
                if (entity.Fisco.GrupoComposicaoImposto != null) tableSQLCommand.DataQuery.AddColumnItem("TaxCompositionGroupID", entity.Fisco.GrupoComposicaoImposto?.ID.ToNullIfEmpty());
                // CRT is written as null when unset, but only when Fisco is present.
                tableSQLCommand.DataQuery.AddColumnItem("[Fisco.CRT]", (int?)entity.Fisco.CRT);
            }

            // BillToID and ShipToID take the IDs of the attached addresses, or null when an
            // address object is missing.
            tableSQLCommand.DataQuery.AddColumnItem("BillToID", entity.EnderecoCobranca?.ID);
            tableSQLCommand.DataQuery.AddColumnItem("ShipToID", entity.EnderecoEntrega?.ID);

            // The row is matched by the company ID.
            tableSQLCommand.DataQuery.AddWhereItem(new PairColumnValue(nameof(entity.ID), entity.ID), Conditional.Equal);

            if (entity.Cliente != null)
            {
                // The Customer row uses the partner's ID as its own key. Its change kind is
                // resolved separately for the Customer table, so the partner and the customer row
                // can be new or existing independently.
                var subTableSQLCommand = CommandBuilder.AddTableFragment("Customer", GetChangeKindFor("Customer", entity.ID));
                subTableSQLCommand.DataQuery.AddColumnItem(nameof(entity.Cliente.ID), entity.ID, false);

                if (entity.Cliente.BloqueioComercial != null)
                {
                    subTableSQLCommand.DataQuery.AddColumnItem("IsBusinessDenied", entity.Cliente?.BloqueioComercial?.PossuiBloqueio == true);
                    subTableSQLCommand.DataQuery.AddColumnItem("BusinessDeniedDate", entity.Cliente?.BloqueioComercial?.BloqueadoEm);
                }
                if (entity.Cliente.BloqueioFaturamento != null)
                {
                    subTableSQLCommand.DataQuery.AddColumnItem("IsFinancialDenied", entity.Cliente?.BloqueioFaturamento?.PossuiBloqueio == true);
                    subTableSQLCommand.DataQuery.AddColumnItem("FinancialDeniedDate", entity.Cliente?.BloqueioFaturamento?.BloqueadoEm);
                }
                if (entity.Cliente.BloqueioExpedicao != null)
                {
                    subTableSQLCommand.DataQuery.AddColumnItem("IsPackingDenied", entity.Cliente?.BloqueioExpedicao?.PossuiBloqueio == true);
                    subTableSQLCommand.DataQuery.AddColumnItem("PackingDeniedDate", entity.Cliente?.BloqueioExpedicao?.BloqueadoEm);
                }

                // Null text and rate fields are stored as empty strings or 0, and null flags as
                // false.
                subTableSQLCommand.DataQuery.AddColumnItem("Password", entity.Cliente.Senha ?? string.Empty);
                subTableSQLCommand.DataQuery.AddColumnItem("Active", entity.Cliente.Ativo == true);

                subTableSQLCommand.DataQuery.AddColumnItem("DiscountRate", entity.Cliente.PercentualDesconto ?? 0);
                // Each reference column is only added when its object exists. An empty ID among
                // them is written as null.
                if (entity.Cliente.Loja?.Empresa != null) subTableSQLCommand.DataQuery.AddColumnItem("BusinessUnitID", entity.Cliente.Loja?.Empresa.ID.ToNullIfEmpty());
                if (entity.Cliente.Tipo != null) subTableSQLCommand.DataQuery.AddColumnItem("CustomerTypeID", entity.Cliente.Tipo?.ID.ToNullIfEmpty());
                if (entity.Cliente.TabelaPreco != null) subTableSQLCommand.DataQuery.AddColumnItem("PriceTableID", entity.Cliente.TabelaPreco?.ID.ToNullIfEmpty());
                if (entity.Cliente.CondicaoPagamento != null) subTableSQLCommand.DataQuery.AddColumnItem("PaymentTermID", entity.Cliente.CondicaoPagamento?.ID.ToNullIfEmpty());
                if (entity.Cliente.Vendedor?.Contato != null) subTableSQLCommand.DataQuery.AddColumnItem("SellerID", entity.Cliente.Vendedor?.Contato.ID.ToNullIfEmpty());
                if (entity.Cliente.Transportadora?.Empresa != null) subTableSQLCommand.DataQuery.AddColumnItem("ShipperID", entity.Cliente.Transportadora?.Empresa.ID.ToNullIfEmpty());
                subTableSQLCommand.DataQuery.AddColumnItem("DiscountRate1", entity.Cliente.PercentualDesconto1 ?? 0);
                subTableSQLCommand.DataQuery.AddColumnItem("DiscountRate2", entity.Cliente.PercentualDesconto2 ?? 0);
                subTableSQLCommand.DataQuery.AddColumnItem("DiscountRate3", entity.Cliente.PercentualDesconto3 ?? 0);
                subTableSQLCommand.DataQuery.AddColumnItem("DiscountRate4", entity.Cliente.PercentualDesconto4 ?? 0);
                subTableSQLCommand.DataQuery.AddColumnItem("UserName", entity.Cliente.NomeUsuario ?? "");
                subTableSQLCommand.DataQuery.AddColumnItem("CreditLimit", entity.Cliente.ValorLimiteCredito ?? 0);
                subTableSQLCommand.DataQuery.AddColumnItem("NoCredit", entity.Cliente.SemCredito == true);
                // LastPurchase is only written when a last retail sale is attached.
                if (entity.Cliente.UltimaVendaVarejo != null) subTableSQLCommand.DataQuery.AddColumnItem("LastPurchase", entity.Cliente.UltimaVendaVarejo.Emissao);

                subTableSQLCommand.DataQuery.AddWhereItem(new PairColumnValue(nameof(entity.Cliente.ID), entity.ID), Conditional.Equal);

                // Special commissions under Cliente are only written when Cliente.ID is non-empty.
                // The Customer row itself is keyed by entity.ID, not Cliente.ID.
                if (entity.Cliente.ComissoesEspeciais != null && entity.Cliente.ID != Guid.Empty)
                {
                    foreach (var item in entity.Cliente.ComissoesEspeciais)
                    {
                        var itemChangeKind = GetChangeKindFor(_comissaoEspecial.TableName, item);

                        var itemSQLCommand = CommandBuilder.AddTableFragment(_comissaoEspecial.TableName, itemChangeKind);
                        itemSQLCommand.DataQuery.AddColumnItem(nameof(item.ID), item.ID, false);

                        // Each commission item needs non-null Cliente.Contato and
                        // Representante.Contato; a missing one throws NullReferenceException
                        // during the build.
                        itemSQLCommand.DataQuery.AddColumnItem("CustomerID", item.Cliente.Contato.ID);
                        itemSQLCommand.DataQuery.AddColumnItem("SellerID", item.Representante.Contato.ID);
                        itemSQLCommand.DataQuery.AddColumnItem("Commission", item.Comissao);
                        itemSQLCommand.DataQuery.AddColumnItem("ManagerCommission", item.ComissaoGerente);

                        itemSQLCommand.DataQuery.AddWhereItem(new PairColumnValue(nameof(item.ID), item.ID), Conditional.Equal);
                    }
                }
            }

            if (entity.Filial != null)
            {
                // The BusinessUnit row shares the partner's ID, and its change kind is resolved
                // for that table alone.
                var subTableSQLCommand = CommandBuilder.AddTableFragment("BusinessUnit", GetChangeKindFor("BusinessUnit", entity.ID));
                subTableSQLCommand.DataQuery.AddColumnItem("ID", entity.ID, false); // id da operacao e da empresa são os mesmos
                subTableSQLCommand.DataQuery.AddColumnItem("StoreCode", entity.Filial.CodigoLoja);
                subTableSQLCommand.DataQuery.AddColumnItem("IsStore", entity.Filial.IndicaLoja);
                subTableSQLCommand.DataQuery.AddColumnItem("IsAutonomousStore", entity.Filial.IndicaLojaAutonoma);
                // Invoice series and tax operation IDs are only written when present and
                // non-empty; otherwise the column is left out of the fragment.
                if (entity.SerieNFCE?.ID != null && entity.SerieNFCE.ID != Guid.Empty)
                {
                    subTableSQLCommand.DataQuery.AddColumnItem("InvoiceSerieNfceID", entity.SerieNFCE?.ID);
                }
                if (entity.SerieNFE?.ID != null && entity.SerieNFE.ID != Guid.Empty)
                {
                    subTableSQLCommand.DataQuery.AddColumnItem("InvoiceSerieNfeID", entity.SerieNFE?.ID);
                }
                if (entity.NaturezaOperacaoVenda?.ID != null && entity.NaturezaOperacaoVenda.ID != Guid.Empty)
                {
                    subTableSQLCommand.DataQuery.AddColumnItem("TaxOperationID", entity.NaturezaOperacaoVenda?.ID);
                }
                if (entity.Filial.OperacaoVenda?.ID.ToNullIfEmpty() != null)
                {
                    subTableSQLCommand.DataQuery.AddColumnItem("SalePresetID", entity.Filial.OperacaoVenda?.ID);
                }
                // An autonomous store gets a default seller with code "000999", bound to this
                // business unit. It is written as three fragments (object, contact and seller)
                // that all share one ID.
                if (entity.Filial.IndicaLojaAutonoma == true)
                {
                    var vendedorpadrao = new Dictionary<string, string>();
                    vendedorpadrao.Add("code", "000999");
                    vendedorpadrao.Add("businessunitid", entity.ID.ToString());

                    // Reuses the existing default seller of this unit when one is found. Otherwise
                    // a new ID is generated, so repeated saves update the same seller instead of
                    // creating duplicates.
                    Guid? vendedorpadraoID = GetIDFor("seller", vendedorpadrao) ?? Guid.NewGuid();

                    var subTableSQLCommand3 = CommandBuilder.AddTableFragment("object", GetChangeKindFor("object", vendedorpadraoID.Value));
                    subTableSQLCommand3.DataQuery.AddColumnItem("ID", vendedorpadraoID, false);
                    subTableSQLCommand3.DataQuery.AddColumnItem("Active", true);
                    subTableSQLCommand3.DataQuery.AddColumnItem("ClassID", "C93BF107-9EE4-47E9-B754-400C529E28E9");
                    subTableSQLCommand3.DataQuery.AddColumnItem("Code", "000999");
                    subTableSQLCommand3.DataQuery.AddColumnItem("Name", "Vendedor MiniMercado");
                    subTableSQLCommand3.DataQuery.AddColumnItem("Description", "Vendedor MiniMercado");
                    // Both timestamps and both user IDs are set on every save of the default
                    // seller, whether the row is new or existing.
                    subTableSQLCommand3.DataQuery.AddColumnItem("CreatedON", DateTime.Now);
                    subTableSQLCommand3.DataQuery.AddColumnItem("CreatedByID", this.Credentials);
                    subTableSQLCommand3.DataQuery.AddColumnItem("ModifiedON", DateTime.Now);
                    subTableSQLCommand3.DataQuery.AddColumnItem("ModifiedByID", this.Credentials);

                    subTableSQLCommand3.DataQuery.AddWhereItem(new PairColumnValue("id", vendedorpadraoID), Conditional.Equal);

                    var subTableSQLCommand2 = CommandBuilder.AddTableFragment("contact", GetChangeKindFor("contact", vendedorpadraoID.Value));
                    subTableSQLCommand2.DataQuery.AddColumnItem("ID", vendedorpadraoID, false);
                    subTableSQLCommand2.DataQuery.AddColumnItem("Email", "");
                    subTableSQLCommand2.DataQuery.AddColumnItem("FederalIdentity", "");
                    subTableSQLCommand2.DataQuery.AddColumnItem("IsCompany", false);
                    subTableSQLCommand2.DataQuery.AddColumnItem("DocumentIdentity", "");
                    subTableSQLCommand2.DataQuery.AddColumnItem("IsCustomer", false);
                    subTableSQLCommand2.DataQuery.AddColumnItem("businesspartnerid", entity.ID.ToNullIfEmpty());
                    subTableSQLCommand2.DataQuery.AddColumnItem("IsSupplier", false);
                    subTableSQLCommand2.DataQuery.AddColumnItem("IsSeller", true);
                    subTableSQLCommand2.DataQuery.AddColumnItem("FullName", "Vendedor MiniMercado");

                    subTableSQLCommand2.DataQuery.AddWhereItem(new PairColumnValue(nameof(entity.ID), vendedorpadraoID), Conditional.Equal);


                    var subTableSQLCommand4 = CommandBuilder.AddTableFragment("Seller", GetChangeKindFor("seller", vendedorpadraoID.Value));
                    subTableSQLCommand4.DataQuery.AddColumnItem("ID", vendedorpadraoID, false);
                    subTableSQLCommand4.DataQuery.AddColumnItem("HasManagerCredentials", true);
                    subTableSQLCommand4.DataQuery.AddColumnItem("IsStoreCashier", true);
                    subTableSQLCommand4.DataQuery.AddColumnItem("IsManager", true);
                    subTableSQLCommand4.DataQuery.AddColumnItem("Password", string.Empty);
                    subTableSQLCommand4.DataQuery.AddColumnItem("CommissionRate", 0);
                    subTableSQLCommand4.DataQuery.AddColumnItem("Active", true);
                    subTableSQLCommand4.DataQuery.AddColumnItem("BusinessUnitID", entity.ID.ToNullIfEmpty());

                    subTableSQLCommand4.DataQuery.AddWhereItem(new PairColumnValue("id", vendedorpadraoID), Conditional.Equal);
                }

                // A null Ativa or PermiteEstoqueNegativo is stored as false.
                subTableSQLCommand.DataQuery.AddColumnItem("Active", entity.Filial.Ativa == true);
                subTableSQLCommand.DataQuery.AddColumnItem("AllowNegativeStock", entity.Filial.PermiteEstoqueNegativo == true);
                subTableSQLCommand.DataQuery.AddWhereItem(new PairColumnValue(nameof(entity.ID), entity.ID), Conditional.Equal);

                // Every terminal is bound to this unit through BusinessUnitID = entity.ID,
                // whatever unit the terminal item itself refers to.
                if (entity.Filial.Terminais != null)
                {
                    foreach (var item in entity.Filial.Terminais)
                    {
                        var itemChangeKind = GetChangeKindFor(_terminal.TableName, item);

                        var itemSQLCommand = CommandBuilder.AddTableFragment(_terminal.TableName, itemChangeKind);
                        itemSQLCommand.DataQuery.AddColumnItem(nameof(item.ID), item.ID, false);

                        // A null code or nickname is stored as an empty string; a null IP is
                        // passed through as null.
                        itemSQLCommand.DataQuery.AddColumnItem("Code", item.Codigo ?? "");
                        itemSQLCommand.DataQuery.AddColumnItem("Nickname", item.Apelido ?? "");
                        itemSQLCommand.DataQuery.AddColumnItem("IP", item.IP);
                        itemSQLCommand.DataQuery.AddColumnItem("BusinessUnitID", entity.ID);
                        itemSQLCommand.DataQuery.AddColumnItem("IsCustomerTerminal", item.IndicaTerminalConsultaCliente == true);
                        itemSQLCommand.DataQuery.AddColumnItem("IsPresaleTerminal", item.IndicaTerminalPreVenda == true);
                        itemSQLCommand.DataQuery.AddColumnItem("IsProductTerminal", item.IndicaTerminalConsultaProduto == true);
                        itemSQLCommand.DataQuery.AddWhereItem(new PairColumnValue(nameof(item.ID), item.ID), Conditional.Equal);
                    }
                }

                if (entity.Filial.Sefaz != null)
                {
                    subTableSQLCommand.DataQuery.AddColumnItem("[SEFAZ.CPFContabil]", entity.Filial.Sefaz.CPFContabil);
                    subTableSQLCommand.DataQuery.AddColumnItem("[SEFAZ.CNPJContabil]", entity.Filial.Sefaz.CNPJContabil);
                    subTableSQLCommand.DataQuery.AddColumnItem("[SEFAZ.DadosCartaoUF]", entity.Filial.Sefaz.DadosCartaoUF);
                    subTableSQLCommand.DataQuery.AddColumnItem("[SEFAZ.ChaveToken]", entity.Filial.Sefaz.ChaveToken);
                    subTableSQLCommand.DataQuery.AddColumnItem("[SEFAZ.TokenID]", entity.Filial.Sefaz.TokenID);
                }

                if (entity.Filial.Migrate != null)
                {
                    subTableSQLCommand.DataQuery.AddColumnItem("[Migrate.InfoAdicional]", entity.Filial.Migrate.InfoAdicional);
                    subTableSQLCommand.DataQuery.AddColumnItem("[Migrate.ChaveCliente]", entity.Filial.Migrate.ChaveCliente);
                    // A missing environment type defaults to Homologacao, the same default
                    // ConvertData uses when reading.
                    subTableSQLCommand.DataQuery.AddColumnItem("[Migrate.TipoAmbiente]", (int?)entity.Filial.Migrate.TipoAmbiente ?? (int)MigrateTipoAmbiente.Homologacao);
                    subTableSQLCommand.DataQuery.AddColumnItem("[Migrate.Ativo]", entity.Filial.Migrate.Ativo == true);
                }
            }

            if (entity.Representante != null)
            {
                // The Seller row shares the partner's ID. Null flags are stored as false, and null
                // rates and password are stored as 0 and an empty string.
                var subTableSQLCommand = CommandBuilder.AddTableFragment("Seller", GetChangeKindFor("Seller", entity.ID));
                subTableSQLCommand.DataQuery.AddColumnItem("ID", entity.ID, false);

                subTableSQLCommand.DataQuery.AddColumnItem("HasManagerCredentials", entity.Representante.PossuiAcessoGerencial == true);
                subTableSQLCommand.DataQuery.AddColumnItem("IsStoreCashier", entity.Representante.IndicaCaixa == true);
                subTableSQLCommand.DataQuery.AddColumnItem("IsManager", entity.Representante.IndicaGerente == true);
                subTableSQLCommand.DataQuery.AddColumnItem("Password", entity.Representante.Senha ?? string.Empty);
                subTableSQLCommand.DataQuery.AddColumnItem("CommissionRate", entity.Representante.PercentualComissao ?? 0);
                subTableSQLCommand.DataQuery.AddColumnItem("Active", entity.Representante.Ativo == true);
                // BusinessUnitID and ManagerID are only added when the related Empresa or Contato
                // object is present. An empty ID among them is written as null.
                if (entity.Representante.Filial?.Empresa != null) subTableSQLCommand.DataQuery.AddColumnItem("BusinessUnitID", entity.Representante.Filial.Empresa?.ID.ToNullIfEmpty());
                if (entity.Representante.Gerente?.Contato != null) subTableSQLCommand.DataQuery.AddColumnItem("ManagerID", entity.Representante.Gerente?.Contato.ID.ToNullIfEmpty());
                subTableSQLCommand.DataQuery.AddColumnItem("ManagerRate", entity.Representante.PercentualComissaoGerente ?? 0);
                subTableSQLCommand.DataQuery.AddWhereItem(new PairColumnValue(nameof(entity.ID), entity.ID), Conditional.Equal);

                if (entity.Representante.ComissoesEspeciais != null)
                {
                    foreach (var item in entity.Representante.ComissoesEspeciais)
                    {
                        var itemChangeKind = GetChangeKindFor(_comissaoEspecial.TableName, item);

                        var itemSQLCommand = CommandBuilder.AddTableFragment(_comissaoEspecial.TableName, itemChangeKind);
                        itemSQLCommand.DataQuery.AddColumnItem(nameof(item.ID), item.ID, false);

                        // Same precondition as the customer commissions: item.Cliente.Contato and
                        // item.Representante.Contato must be set.
                        itemSQLCommand.DataQuery.AddColumnItem("CustomerID", item.Cliente.Contato.ID);
                        itemSQLCommand.DataQuery.AddColumnItem("SellerID", item.Representante.Contato.ID);
                        itemSQLCommand.DataQuery.AddColumnItem("Commission", item.Comissao);
                        itemSQLCommand.DataQuery.AddColumnItem("ManagerCommission", item.ComissaoGerente);

                        itemSQLCommand.DataQuery.AddWhereItem(new PairColumnValue(nameof(item.ID), item.ID), Conditional.Equal);
                    }
                }
            }

            if (entity.Fornecedor != null)
            {
                var subTableSQLCommand = CommandBuilder.AddTableFragment("Supplier", GetChangeKindFor("Supplier", entity.ID));
                subTableSQLCommand.DataQuery.AddColumnItem(nameof(entity.ID), entity.ID, false);
                // With no BloqueioComercial, the date is written as null and the flag as false.
                subTableSQLCommand.DataQuery.AddColumnItem("BusinessDeniedDate", entity.Fornecedor?.BloqueioComercial?.BloqueadoEm);
                subTableSQLCommand.DataQuery.AddColumnItem("IsBusinessDenied", entity.Fornecedor?.BloqueioComercial?.PossuiBloqueio == true);
                subTableSQLCommand.DataQuery.AddColumnItem("Active", entity.Fornecedor.Ativo == true);
                subTableSQLCommand.DataQuery.AddWhereItem(new PairColumnValue(nameof(entity.ID), entity.ID), Conditional.Equal);
            }

            if (entity.Transportadora != null)
            {
                var subTableSQLCommand = CommandBuilder.AddTableFragment("Shipper", GetChangeKindFor("Shipper", entity.ID));
                subTableSQLCommand.DataQuery.AddColumnItem("ID", entity.ID, false);
                // A null tracking URL is stored as an empty string.
                subTableSQLCommand.DataQuery.AddColumnItem("UrlTracking", entity.Transportadora?.URLTracking ?? "");
                subTableSQLCommand.DataQuery.AddColumnItem("Active", entity.Transportadora?.Ativa == true);
                subTableSQLCommand.DataQuery.AddWhereItem(new PairColumnValue(nameof(entity.ID), entity.ID), Conditional.Equal);
            }

            if (entity.Enderecos != null)
            {
                // Addresses with no Tipo are skipped entirely and produce no fragment.
                foreach (var item in entity.Enderecos.Where(a => a.Tipo != null).ToList())
                {
                    var itemChangeKind = GetChangeKindFor(_endereco.TableName, item);

                    var itemSQLCommand = CommandBuilder.AddTableFragment(_endereco.TableName, itemChangeKind);
                    itemSQLCommand.DataQuery.AddColumnItem(nameof(item.ID), item.ID, false);

                    itemSQLCommand.DataQuery.AddColumnItem("BusinessPartnerID", entity.ID);
                    itemSQLCommand.DataQuery.AddColumnItem("Name", item.Nome);
                    // Line1, Line2 and Bairro must be non-null; an empty string is accepted. The
                    // exception is thrown while the batch is being built, and fragments already
                    // added to CommandBuilder are not removed.
                    if (item.Linha1 != null) itemSQLCommand.DataQuery.AddColumnItem("Line1", item.Linha1);
                    else throw new Exception("Informe o endereço!");
                    if (item.Linha2 != null) itemSQLCommand.DataQuery.AddColumnItem("Line2", item.Linha2);
                    else throw new Exception("Informe o número do endereço!");
                    itemSQLCommand.DataQuery.AddColumnItem("Line3", item.Linha3);
                    if (item.Bairro != null) itemSQLCommand.DataQuery.AddColumnItem("Region", item.Bairro);
                    else throw new Exception("Informe o bairro!");
                    if (item.Cidade != null)
                    {
                        itemSQLCommand.DataQuery.AddColumnItem("City", item.Cidade.Nome);
                        // When no IBGE code is given, it is looked up by state abbreviation and by
                        // the city name with accents removed, compared case- and
                        // accent-insensitively. This requires item.Estado to be non-null and the
                        // lookup to return at least one row; otherwise indexing [0] throws. The
                        // code found is written back into the address entity.
                        if (string.IsNullOrWhiteSpace(item.Cidade.CodigoIBGE))
                        {
                            var reader = $"select codigoibge from ccidade where [estado.sigla] = '{item.Estado.Sigla?.Replace("'", "''")}' and nome COLLATE Latin1_General_CI_AI = '{item.Cidade.Nome.RemoverAcentos()?.Replace("'", "''")}'";
                            item.Cidade.CodigoIBGE = Command.ExecuteReader(reader)[0]["codigoibge"].ToString();
                        }
                        itemSQLCommand.DataQuery.AddColumnItem("CityFederalCode", item.Cidade.CodigoIBGE);
                    }
                    if (item.Estado != null)
                    {
                        itemSQLCommand.DataQuery.AddColumnItem("State", item.Estado.Sigla);
                        itemSQLCommand.DataQuery.AddColumnItem("StateFederalCode", item.Estado.CodigoIBGE);
                    }
                    itemSQLCommand.DataQuery.AddColumnItem("PostalCode", item.Cep);
                    // A missing country defaults to "BR", and missing coordinates are stored as 0.
                    itemSQLCommand.DataQuery.AddColumnItem("Country", item.Pais ?? "BR");
                    itemSQLCommand.DataQuery.AddColumnItem("Latitude", item.Latitude ?? 0);
                    itemSQLCommand.DataQuery.AddColumnItem("Longitude", item.Longitude ?? 0);
                    itemSQLCommand.DataQuery.AddColumnItem("TypeCode", (int?)item.Tipo ?? (int)EnderecoTipo.CobrancaFaturamento);
                    // CreatedOn and CreatedByID are only set for new address rows. The Modified
                    // columns are set on every save.
                    if (itemChangeKind == ChangeKind.New)
                    {
                        itemSQLCommand.DataQuery.AddColumnItem("CreatedOn", DateTime.Now);
                        itemSQLCommand.DataQuery.AddColumnItem("CreatedByID", this.Credentials);
                    }
                    itemSQLCommand.DataQuery.AddColumnItem("ModifiedOn", DateTime.Now);
                    itemSQLCommand.DataQuery.AddColumnItem("ModifiedByID", this.Credentials);

                    itemSQLCommand.DataQuery.AddWhereItem(new PairColumnValue(nameof(item.ID), item.ID), Conditional.Equal);
                }
            }
        }

        /// <summary>
        /// Dependent rows are removed before the rows they belong to. Cash registers go before the
        /// business unit, and CustomerSeller links go before Seller and Customer. BillToID and
        /// ShipToID are cleared before the addresses are deleted, so the partner no longer points
        /// at them. The base delete runs last. Keep this order when adding tables.
        /// </summary>
        public override void BuildDeleteCommand(ralmelio.entities.Empresa entity)
        {
            CommandBuilder.AddConstantFragment($"delete [CashRegister] where BusinessUnitID = '{entity.ID}'");
            CommandBuilder.AddConstantFragment($"delete [BusinessUnit] where ID = '{entity.ID}'");
            CommandBuilder.AddConstantFragment($"delete [CustomerSeller] where SellerID = '{entity.ID}'");
            CommandBuilder.AddConstantFragment($"delete [Seller] where ID = '{entity.ID}'");
            CommandBuilder.AddConstantFragment($"delete [CustomerSeller] where CustomerID = '{entity.ID}'");
            CommandBuilder.AddConstantFragment($"delete [Customer] where ID = '{entity.ID}'");
            CommandBuilder.AddConstantFragment($"delete [Supplier] where ID = '{entity.ID}'");
            CommandBuilder.AddConstantFragment($"update [BusinessPartner] set BillToID = null, ShipToID = null where ID = '{entity.ID}'");
            CommandBuilder.AddConstantFragment($"delete from [Address] where BusinessPartnerID = '{entity.ID}'");
            base.BuildDeleteCommand(entity);
        }

        public List<ralmelio.entities.Empresa> GetAllFilial()
        {
            // Only active branches are listed. Each result carries just the company ID, code and
            // name (mapped into RazaoSocial) plus three branch fields.
            var sql = string.Format("select * from CFilial where Ativa = '1'");
            var dataReader = Command.ExecuteReader(sql);
            var result = dataReader.Select(item => new ralmelio.entities.Empresa()
            {
                RazaoSocial = item.GetValue("Empresa.Nome").ToString(),
                Codigo = item.GetValue("Empresa.Codigo").ToString(),
                ID = item.GetValue("Empresa.ID").ToGuid(),
                Filial = new Filial()
                {
                    Ativa = item.GetValue("Ativa").ToBoolean(),
                    IndicaLoja = item.GetValue("IndicaLoja").ToBoolean(),
                    CodigoLoja = item.GetValue("CodigoLoja").ToString()
                }
            }).ToList();
            return result;
        }

        public ralmelio.entities.Terminal GetTerminal(Guid id)
        {
            var result = _terminal.Get(id);

            return result;
        }

        public List<ralmelio.entities.Terminal> GetAllTerminal(Guid filialID)
        {
            var result = _terminal.GetAll(filialID);

            return result;
        }

        public ralmelio.entities.Terminal SaveTerminal(ralmelio.entities.Terminal item)
        {
            return _terminal.Save(item);
        }

        public void DeleteTerminal(Guid id)
        {
            _terminal.Delete(id);
        }

        public ralmelio.entities.ComissaoEspecial GetComissaoEspecial(Guid id)
        {
            var result = _comissaoEspecial.Get(id);

            return result;
        }

        public List<ralmelio.entities.ComissaoEspecial> GetAllComissaoEspecial(Guid? clienteID, Guid? representanteID)
        {
            var result = _comissaoEspecial.GetAllComissaoEspecial(clienteID, representanteID);

            return result;
        }

        public ralmelio.entities.ComissaoEspecial SaveComissaoEspecial(ralmelio.entities.ComissaoEspecial item)
        {
            return _comissaoEspecial.Save(item);
        }

        public void DeleteComissaoEspecial(Guid id)
        {
            _comissaoEspecial.Delete(id);
        }

        public ralmelio.entities.Endereco GetEndereco(Guid id)
        {
            var result = _endereco.Get(id);

            return result;
        }

        public List<ralmelio.entities.Endereco> GetAllEndereco(string chaves, EnderecoTipo? tipo, Guid? contatoID, Guid? empresaID)
        {
            var result = _endereco.GetAll(chaves, tipo, contatoID, empresaID);

            return result;
        }

        public ralmelio.entities.Endereco SaveEndereco(ralmelio.entities.Endereco item)
        {
            return _endereco.Save(item);
        }

        public void DeleteEndereco(Guid id)
        {
            _endereco.Delete(id);
        }
    }
}
