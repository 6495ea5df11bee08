using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Web.Mvc;
using ralmelio.app.Controllers;
using ralmelio.biz;
using ralmelio.tests.App;
using ralmelio.tests.Database;
using Xunit;
using entities = ralmelio.entities;

namespace ralmelio.tests.NFe
{
    /// <summary>
    /// Fiscal invoices through biz.NotaFiscal as the back office's NotaFiscal actions call it: the
    /// emission XML (Migrate.GerarXmlEmissao) validated against the schema, sent by the SOAP client
    /// (InvoiCyRecepcao.recepcao) to the InvoiCy stand-in (stubs/invoicy on 127.0.0.1:8090, the
    /// invoicy.* settings of the test configuration), and its answer saved back to the database.
    /// Each test makes its own emitter (a fresh CNPJ), so the gateway's numbering never collides.
    /// </summary>
    [Collection("Database")]
    public class NotaFiscalSefazTests
    {
        static readonly Guid Admin = DatabaseFixture.Administrador;
        static readonly Random Acaso = new Random();

        readonly entities.Empresa _emitente;
        readonly entities.Empresa _destinatario;
        readonly entities.SerieNF _serie;
        readonly entities.NaturezaOperacao _natureza;
        readonly entities.GrupoFiscalOperacao _grupo;
        readonly NotaFiscal _biz = new NotaFiscal { Credentials = Admin };

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own emitter and
        /// recipient with fresh CNPJs.
        /// </summary>
        public NotaFiscalSefazTests()
        {
            _grupo = Grupo();
            _natureza = new ralmelio.biz.NaturezaOperacao { Credentials = Admin }.Save(new entities.NaturezaOperacao
            {
                ID = Guid.NewGuid(), Codigo = "V" + Guid.NewGuid().ToString("N").Substring(0, 8), Nome = "Venda de mercadoria", Ativo = true,
                GrupoFiscalOperacao = _grupo
            });
            _serie = Serie("1", "55");
            _emitente = Empresa(true);
            _destinatario = Empresa(false);
        }

        static string Cnpj()
        {
            // Eight random digits plus 0001, followed by the two check digits computed below.
            var cnpj = string.Concat(Enumerable.Range(0, 8).Select(_ => Acaso.Next(10))) + "0001";
            foreach (var pesos in new[] { new[] { 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 }, new[] { 6, 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 } })
            {
                // Each check digit comes from the weighted sum mod 11: a remainder below 2 gives
                // 0, otherwise 11 minus the remainder, so a remainder of 7 gives 4. The second
                // pass also weighs the first check digit.
                var resto = cnpj.Select((c, i) => (c - '0') * pesos[i]).Sum() % 11;
                cnpj += resto < 2 ? 0 : 11 - resto;
            }
            return cnpj;
        }

        static object Sql(string texto, params object[] valores)
        {
            using (var conexao = new SqlConnection(ralmelio.data.Command.ConnectionString))
            using (var comando = new SqlCommand(texto, conexao))
            {
                for (var i = 0; i < valores.Length; i++) comando.Parameters.AddWithValue("@p" + i, valores[i]);
                conexao.Open();
                return comando.ExecuteScalar();
            }
        }

        // The operation groups (taxoperationtype) are catalogue rows the back office only reads.
        static entities.GrupoFiscalOperacao Grupo()
        {
            // Looked up first so that repeated runs reuse one row instead of inserting a duplicate
            // code.
            var id = Sql("select ID from [taxoperationtype] where Codigo = @p0", "VENDA-NFE");
            if (id == null)
            {
                id = Guid.NewGuid();
                Sql("insert into [taxoperationtype] (ID, Codigo, Nome, Ativo, GerarFinanceiro, TipoMovimentacao, IndicadorOperacao) values (@p0, @p1, @p2, 1, 1, 1, 1)",
                    id, "VENDA-NFE", "Venda");
            }
            return new entities.GrupoFiscalOperacao { ID = (Guid)id, Codigo = "VENDA-NFE", Nome = "Venda" };
        }

        // ICMS (tax code 1, as the NF-e import names it) is a catalogue row too.
        static entities.Imposto Icms()
        {
            var id = Sql("select ID from [tax] where Codigo = @p0", "1");
            if (id == null)
            {
                id = Guid.NewGuid();
                Sql("insert into [tax] (ID, Codigo, Nome, Ativo, AliquotaPadrao, Incidencia) values (@p0, @p1, @p2, 1, 18, 3)", id, "1", "ICMS");
            }
            return new entities.Imposto { ID = (Guid)id, Codigo = "1", Nome = "ICMS" };
        }

        // One series per code and model: the invoice names its series by code and model.
        static entities.SerieNF Serie(string codigo, string modelo)
        {
            var id = Sql("select ID from CSerieNF where Codigo = @p0 and [Especie.NumeroModeloFiscal] = @p1", codigo, modelo);
            var biz = new ralmelio.biz.SerieNF { Credentials = Admin };
            if (id != null) return biz.Get((Guid)id);
            var especie = new ralmelio.biz.EspecieSerie { Credentials = Admin }.Save(new entities.EspecieSerie
            {
                ID = Guid.NewGuid(), Codigo = "NF" + modelo, Nome = "Nota fiscal modelo " + modelo, NumeroModeloFiscal = modelo, Ativo = true
            });
            return biz.Save(new entities.SerieNF { ID = Guid.NewGuid(), Codigo = codigo, Nome = "Série " + codigo, Especie = especie, Ativo = true });
        }

        static entities.Empresa Empresa(bool filial)
        {
            var biz = new ralmelio.biz.Empresa { Credentials = Admin };
            var empresa = filial ? biz.PrepareNewFilial() : biz.PrepareNewCliente();
            var cnpj = Cnpj();
            empresa.Codigo = "E" + cnpj;
            empresa.Nome = (filial ? "Loja " : "Cliente ") + cnpj;
            empresa.RazaoSocial = empresa.Nome + " Ltda";
            empresa.CNPJ = cnpj;
            empresa.InscricaoEstadual = "110042490114";
            var endereco = new entities.Endereco
            {
                ID = Guid.NewGuid(), Tipo = entities.EnderecoTipo.Cobranca, Nome = "Sede", Linha1 = "Rua Augusta", Linha2 = "1500", Bairro = "Consolação",
                Cidade = new entities.Cidade { Nome = "São Paulo", CodigoIBGE = "3550308" },
                Estado = new entities.Estado { Sigla = "SP", CodigoIBGE = "35" }, Cep = "01304-001", Pais = "BR"
            };
            empresa.Enderecos = new List<entities.Endereco> { endereco };
            empresa.EnderecoCobranca = endereco;
            if (filial)
            {
                // The store code is the first six digits of the CNPJ, so it differs for each test.
                empresa.Filial.CodigoLoja = cnpj.Substring(0, 6);
                // Emission is active in the homologation environment, with a client key derived
                // from the CNPJ.
                empresa.Filial.Migrate = new entities.Migrate { Ativo = true, ChaveCliente = "chave-" + cnpj, TipoAmbiente = entities.MigrateTipoAmbiente.Homologacao };
            }
            biz.Save(empresa);
            // Read back after saving so the tests work with the stored values.
            return biz.Get(empresa.ID);
        }

        /// <summary>A sale saved with two items and two payments, and the invoice built from it.</summary>
        entities.NotaFiscal NotaDaVenda(int numero)
        {
            // The invoice ID is chosen before the sale is saved, so the sale can point at an
            // invoice that does not exist yet.
            var notaID = Guid.NewGuid();
            var venda = new ralmelio.biz.VendaVarejo { Credentials = Admin };
            var saved = venda.PrepareNew();
            saved.Codigo = "V" + numero;
            saved.Emissao = DateTime.Now;
            saved.Status = entities.VendaVarejoStatus.Confirmada;
            saved.Filial = new entities.Filial { Empresa = new entities.Empresa { ID = _emitente.ID } };
            saved.NotaFiscal = new entities.NotaFiscal { ID = notaID };
            saved.Itens = new List<entities.ItemVendaVarejo>
            {
                new entities.ItemVendaVarejo { ID = Guid.NewGuid(), Sequencia = 1, CodigoBarra = "7891000100103", Quantidade = 2, PrecoUnitario = 59.90m, DescontoUnitario = 0, PrecoLiquido = 59.90m, ValorTotal = 119.80m },
                new entities.ItemVendaVarejo { ID = Guid.NewGuid(), Sequencia = 2, CodigoBarra = "7891000055502", Quantidade = 1, PrecoUnitario = 35.00m, DescontoUnitario = 5.00m, PrecoLiquido = 30.00m, ValorTotal = 30.00m },
            };
            saved.Pagamentos = new List<entities.PagamentoVendaVarejo>
            {
                new entities.PagamentoVendaVarejo { ID = Guid.NewGuid(), Parcela = "1", Tipo = entities.TipoPagamento.Dinheiro, Valor = 49.80m },
                new entities.PagamentoVendaVarejo { ID = Guid.NewGuid(), Parcela = "2", Tipo = entities.TipoPagamento.CartaoDeCredito, Valor = 100.00m },
            };
            // The subtotal is 119.80 + 35.00 = 154.80. Less the 5.00 unit discount, that gives
            // 149.80, which the payments of 49.80 and 100.00 cover.
            saved.ValorSubtotal = 154.80m;
            saved.ValorDesconto = 5.00m;
            saved.ValorTotal = 149.80m;
            saved.ValorPago = 149.80m;
            venda.Save(saved);

            var vendaSalva = venda.Get(saved.ID);
            // Item IDs are fixed by sequence up front so that each tax row can point at its item.
            var itemID = new Dictionary<int, Guid> { { 1, Guid.NewGuid() }, { 2, Guid.NewGuid() } };
            var icms = Icms();
            var nota = new entities.NotaFiscal
            {
                ID = notaID,
                Codigo = numero.ToString("000000000"),
                Nome = "Nota Fiscal",
                Ativo = true,
                Serie = _serie,
                NumeroModeloFiscal = "55",
                Emitente = _emitente,
                Destinatario = _destinatario,
                NaturezaOperacao = _natureza,
                GrupoFiscalOperacao = _grupo,
                TipoMovimentacao = entities.IndicadorTipoMovimentacao.Saída,
                Origem = entities.NotaFiscalOrigem.Importada,
                TipoFrete = entities.TipoFrete.SemFrete,
                Emissao = vendaSalva.Emissao,
                IndicaConsumidor = true,
                ValorItens = vendaSalva.ValorSubtotal,
                ValorDesconto = vendaSalva.ValorDesconto,
                ValorTotal = vendaSalva.ValorTotal,
                Quantidade = (float)vendaSalva.Itens.Sum(a => a.Quantidade ?? 0),
                Sefaz = new entities.SefazNotaFiscal { Status = entities.NotaFiscalSefazStatus.NaoEnviado, Finalidade = entities.NotaFiscalSefazFinalidade.Normal },
                Itens = vendaSalva.Itens.Select(a => new entities.ItemNotaFiscal
                {
                    ID = itemID[a.Sequencia.Value],
                    NotaFiscal = new entities.NotaFiscal { ID = notaID },
                    Sequencia = a.Sequencia,
                    Codigo = a.CodigoBarra,
                    GTIN = a.CodigoBarra,
                    Nome = "Produto " + a.CodigoBarra,
                    Quantidade = a.Quantidade,
                    PrecoUnitario = a.PrecoUnitario,
                    DescontoUnitario = a.DescontoUnitario,
                    PrecoLiquido = a.PrecoLiquido,
                    ValorTotal = a.ValorTotal,
                    CFOP = "5102",
                    Unidade = new entities.Unidade { Codigo = "UN", Nome = "UN" },
                    Fisco = new entities.ProdutoFisco { NCM = new entities.NCM { Codigo = "61091000" } },
                    Impostos = new List<entities.ImpostoItemNotaFiscal>
                    {
                        new entities.ImpostoItemNotaFiscal
                        {
                            ID = Guid.NewGuid(), Item = new entities.ItemNotaFiscal { ID = itemID[a.Sequencia.Value] }, Imposto = icms,
                            SituacaoTributaria = new entities.SituacaoTributaria { Codigo = "00" }, Incidencia = entities.ImpostoIncidencia.Destacar_valor_do_imposto,
                            Aliquota = 18, BaseCalculo = a.ValorTotal, Valor = Math.Round(a.ValorTotal.Value * 0.18m, 2)
                        }
                    }
                }).ToList()
            };
            return _biz.Save(nota);
        }

        [Fact]
        public void EnviarEmissaoSefaz_NotaDeVendaSalva_AutorizaESalvaChaveEProtocolo()
        {
            var numero = Acaso.Next(1, 999999);
            var nota = NotaDaVenda(numero);
            // The invoice is built without payments, yet the saved one carries the sale's two.
            Assert.Equal(2, nota.Pagamentos.Count);

            var emitida = _biz.EnviarEmissaoSefaz(nota);

            Assert.Equal(entities.NotaFiscalSefazStatus.Autorizada, emitida.Sefaz.Status);
            // The access key carries the emitter's CNPJ, the model and the nine-digit number,
            // tying the authorization to this invoice.
            var chave = NotaFiscal.GetInfoChaveNFe(emitida.Sefaz.Chave);
            Assert.Equal(_emitente.CNPJ.ToJustNumbers(), chave["CNPJ"]);
            Assert.Equal("55", chave["ModeloFiscal"]);
            Assert.Equal(numero.ToString("000000000"), chave["Numero"]);
            Assert.Matches("^[0-9]{15}$", emitida.Sefaz.ProtocoloAutorizacao);

            var salva = _biz.Get(nota.ID);
            Assert.Equal(entities.NotaFiscalSefazStatus.Autorizada, salva.Sefaz.Status);
            Assert.Equal(emitida.Sefaz.Chave, salva.Sefaz.Chave);
            Assert.Equal(emitida.Sefaz.ProtocoloAutorizacao, salva.Sefaz.ProtocoloAutorizacao);
            Assert.NotNull(salva.Sefaz.PDF?.ID);
            // The stored XML is the authorized one: the sale's items, totals and payments with the protocol.
            var xml = _biz.GetXmlContentBase64(nota.ID).FromBase64();
            Assert.Contains("<chNFe>" + emitida.Sefaz.Chave + "</chNFe>", xml);
            Assert.Contains("<nProt>" + emitida.Sefaz.ProtocoloAutorizacao + "</nProt>", xml);
            Assert.Contains("<cProd>7891000055502</cProd>", xml);
            Assert.Contains("<ICMS><CST>00</CST><vBC>30.00</vBC><pICMS>18.00</pICMS><vICMS>5.40</vICMS></ICMS>", xml);
            // The total ICMS is 21.56 + 5.40 = 26.96.
            Assert.Contains("<vICMS_ttlnfe>26.96</vICMS_ttlnfe>", xml);
            Assert.Contains("<tpNF>1</tpNF>", xml);
            Assert.Contains("<vNF>149.80</vNF>", xml);
            // The card payment of 100.00 is expected under tPag 03.
            Assert.Contains("<tPag>03</tPag><vPag>100.00</vPag>", xml);
        }

        [Fact]
        public void ReenviarEmissaoSefaz_NumeroUsadoPorOutraChave_ViraPreNotaEReenviaComONumeroSeguinte()
        {
            // Next's upper bound is exclusive, so numero + 1 is at most 999998.
            var numero = Acaso.Next(1, 999998);
            _biz.EnviarEmissaoSefaz(NotaDaVenda(numero));
            // The second invoice reuses the number the first one took, so it is refused. It comes
            // back Validada as a pre-invoice coded "PN#00000000".
            var recusada = _biz.EnviarEmissaoSefaz(NotaDaVenda(numero));
            Assert.Equal(entities.NotaFiscalSefazStatus.Validada, recusada.Sefaz.Status);
            Assert.Equal("PN#00000000", recusada.Codigo);

            // The resend takes the next number, and the invoice stops being a pre-invoice.
            var reenviada = _biz.ReenviarEmissaoSefaz(recusada);

            Assert.Equal(entities.NotaFiscalSefazStatus.Autorizada, reenviada.Sefaz.Status);
            Assert.Equal((numero + 1).ToString("000000000"), reenviada.Codigo);
            Assert.False(reenviada.IndicaPreNota);
            Assert.Equal((numero + 1).ToString("000000000"), NotaFiscal.GetInfoChaveNFe(reenviada.Sefaz.Chave)["Numero"]);
        }

        [Fact]
        public void EnviarCancelamentoSefaz_NotaAutorizada_CancelaEConsultaTrazOEvento()
        {
            var nota = _biz.EnviarEmissaoSefaz(NotaDaVenda(Acaso.Next(1, 999999)));
            nota.Sefaz.Cancelamento = new entities.SefazNotaFiscalCancelamento { Motivo = "Cliente desistiu da compra" };

            var cancelada = _biz.EnviarCancelamentoSefaz(nota);

            Assert.Equal(entities.NotaFiscalSefazStatus.Cancelada, cancelada.Sefaz.Status);
            Assert.True(cancelada.IndicaCancelada);
            Assert.Matches("^[0-9]{15}$", cancelada.Sefaz.Cancelamento.Protocolo);
            Assert.Contains("<xJust>Cliente desistiu da compra</xJust>", _biz.GetXmlContentBase64Cancelamento(nota.ID).FromBase64());

            var consultada = _biz.EnviarConsultaSefaz(cancelada);

            Assert.Equal(entities.NotaFiscalSefazStatus.Cancelada, consultada.Sefaz.Status);
            Assert.Equal(nota.Sefaz.Chave, consultada.Sefaz.Cancelamento.Chave);
            Assert.Equal(cancelada.Sefaz.Cancelamento.Protocolo, consultada.Sefaz.Cancelamento.Protocolo);
        }

        [Fact]
        public void EnviarInutilizacaoSefaz_NumeroNaoUsado_InutilizaENaoDeixaEmitir()
        {
            var nota = NotaDaVenda(Acaso.Next(1, 999999));
            nota.Sefaz.Inutilizacao = new entities.SefazNotaFiscalInutilizacao { Motivo = "Salto na numeracao da serie" };

            var inutilizada = _biz.EnviarInutilizacaoSefaz(nota);

            Assert.Equal(entities.NotaFiscalSefazStatus.Inutilizada, inutilizada.Sefaz.Status);
            Assert.Matches("^[0-9]{15}$", inutilizada.Sefaz.Inutilizacao.Protocolo);
            Assert.Contains("<cStat>102</cStat>", _biz.GetXmlContentBase64Inutilizacao(nota.ID).FromBase64());

            // A voided number can no longer be emitted: the invoice is rejected and its notes
            // carry the 206- return code.
            var emitida = _biz.EnviarEmissaoSefaz(inutilizada);

            Assert.Equal(entities.NotaFiscalSefazStatus.Rejeitada, emitida.Sefaz.Status);
            Assert.Contains("206-", emitida.Notas);
        }

        [Fact]
        public void EnviarEmissaoSefaz_EmitenteComCnpjInvalido_RecusaComErroDoGateway()
        {
            var nota = NotaDaVenda(Acaso.Next(1, 999999));
            var digitos = _emitente.CNPJ.ToJustNumbers();
            // Adding 1 mod 10 to the last check digit makes the CNPJ fail its check, so a final 9
            // becomes 0.
            var cnpj = digitos.Substring(0, 13) + (char)('0' + (digitos[13] - '0' + 1) % 10);
            // Written straight to the table so that the saved emitter carries the bad CNPJ when
            // the invoice is sent.
            Sql("update [BusinessPartner] set FederalIdentity = @p0 where ID = @p1", cnpj, _emitente.ID);

            var erro = Assert.Throws<BusinessException>(() => _biz.EnviarEmissaoSefaz(nota));

            Assert.StartsWith("Retorno: 302-CNPJ do emissor inválido: " + cnpj, erro.Message);
            // The refusal leaves the saved invoice unauthorized.
            Assert.NotEqual(entities.NotaFiscalSefazStatus.Autorizada, _biz.Get(nota.ID).Sefaz.Status);
        }

        [Fact]
        public void DownloadAllXml_UmaNotaDaUmXml_VariosDaoUmZip()
        {
            var nota = _biz.EnviarEmissaoSefaz(NotaDaVenda(Acaso.Next(1, 999999)));
            var controller = FakeHttpContext.Controller<NotaFiscalController>(Admin);
            var filtro = new entities.NotaFiscal { Sefaz = new entities.SefazNotaFiscal { Chave = nota.Sefaz.Chave } };

            var arquivo = Assert.IsType<FileContentResult>(controller.DownloadAllXml(null, filtro, null, null, null));

            // A single XML is returned as it is, named key-number-series.xml.
            Assert.Equal($"{nota.Sefaz.Chave}-{nota.Codigo}-{nota.Serie.Codigo}.xml", arquivo.FileDownloadName);
            Assert.Equal(_biz.GetXmlContentBase64(nota.ID).FromBase64(), Encoding.UTF8.GetString(arquivo.FileContents));

            nota.Sefaz.Cancelamento = new entities.SefazNotaFiscalCancelamento { Motivo = "Emitida em duplicidade" };
            _biz.EnviarCancelamentoSefaz(nota);

            // With the cancellation XML added there are two files, so the same filter now returns
            // a zip of both.
            var zip = Assert.IsType<FileContentResult>(controller.DownloadAllXml(null, filtro, null, null, null));

            Assert.Equal("documentos-fiscais.zip", zip.FileDownloadName);
            using (var arquivoZip = new ZipArchive(new MemoryStream(zip.FileContents)))
            {
                var conteudos = arquivoZip.Entries.ToDictionary(a => a.Name, a => new StreamReader(a.Open()).ReadToEnd());
                // Names are compared sorted, so the order of the zip entries does not matter.
                Assert.Equal(new[] { $"{nota.Sefaz.Chave}-{nota.Codigo}-{nota.Serie.Codigo}-cancelamento.xml", $"{nota.Sefaz.Chave}-{nota.Codigo}-{nota.Serie.Codigo}.xml" }.OrderBy(a => a),
                    conteudos.Keys.OrderBy(a => a));
                Assert.Equal(_biz.GetXmlContentBase64Cancelamento(nota.ID).FromBase64(), conteudos[$"{nota.Sefaz.Chave}-{nota.Codigo}-{nota.Serie.Codigo}-cancelamento.xml"]);
            }
        }
    }
}
