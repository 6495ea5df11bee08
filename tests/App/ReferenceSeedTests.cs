/*
 * Runs back-office jobs that depend on reference rows seeded into the database, all over http
 * through AppSite. ProdutoSku inserts a product and its SKU straight into the database. Empresa
 * saves a company and returns it in lookup shape, and Natureza saves a nature in a seeded fiscal
 * group found by name. Itens builds two document lines over new products. The tests check return
 * flags and totals on entries and exits, an NF-e XML import with its taxes, addresses resolved by
 * postal code or city name, and the DRE sum over a branch's receivables and payables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ralmelio.tests.App
{
    /// <summary>
    /// The jobs that read the seed's reference rows (05-seed.sql), through the back office over
    /// http: entries and exits by their nature's fiscal operation group, the NF-e import by the
    /// taxes coded 1, 2, 5 and 6, the accrual DRE by the titles' accounting periods, and a company's
    /// addresses by the municipalities (05-cidades.sql) and the postal-code service's stand-in.
    /// </summary>
    [Collection("App")]
    public class ReferenceSeedTests
    {
        /// <summary>
        /// Shared by the tests for random note numbers and codes in the imported XML.
        /// </summary>
        static readonly Random Acaso = new Random();
        readonly AppSite site;

        public ReferenceSeedTests(AppSite site)
        {
            this.site = site;
        }

        // Products are catalogue rows these jobs only read (their register is another job's).
        static Guid[] ProdutoSku(string codigo)
        {
            Guid produto = Guid.NewGuid(), sku = Guid.NewGuid();
            // Parameters: @p0 is the product, @p1 the SKU, and @p2 the code, used as both Code and
            // Name. The Product and SKU rows point at the Object row's ID.
            ralmelio.tests.Api.ApiSite.ExecuteOn(AppSite.Database, "insert into [Object] ([ID], [ClassID], [Code], [Name], [Active]) values (@p0, 'D8D8B0D9-37CD-4BB6-8119-40B62FBF7CE7', @p2, @p2, '1'); "
                + "insert into [Product] ([ID]) values (@p0); insert into [SKU] ([ID], [ProductID]) values (@p1, @p0)", produto, sku, codigo);
            // Index 0 is the product's ID and index 1 is the SKU's ID.
            return new[] { produto, sku };
        }

        /// <summary>A company saved as the register screen saves it (PrepareNewFornecedor, PrepareNewFilial...), as a lookup gives it.</summary>
        JObject Empresa(string prepareNew, string cnpj)
        {
            // The prepare action chosen sets the register type; only the code, names and CNPJ are
            // filled in.
            var empresa = site.Ok("/Empresa/" + prepareNew);
            empresa["Codigo"] = "E" + cnpj;
            empresa["Nome"] = empresa["RazaoSocial"] = "Empresa " + cnpj;
            empresa["CNPJ"] = cnpj;
            var salva = site.Ok("/Empresa/Save", new { item = empresa });
            // Only ID, Codigo and CNPJ are kept, the shape a lookup gives. Callers use it as an
            // issuer or wrap it under Empresa.
            return new JObject { ["ID"] = salva["ID"], ["Codigo"] = salva["Codigo"], ["CNPJ"] = salva["CNPJ"] };
        }

        /// <summary>A nature of operation in the seeded fiscal operation group of that name, as Get answers it.</summary>
        JToken Natureza(string grupo)
        {
            // Single throws unless exactly one group of that name comes back.
            var grupoFiscal = ((JArray)site.Ok("/GrupoFiscalOperacao/GetAll", new { filtro = new { Nome = grupo } })).Single();
            var natureza = site.Ok("/NaturezaOperacao/PrepareNew");
            natureza["Codigo"] = "N" + Guid.NewGuid().ToString("N").Substring(0, 8);
            natureza["Nome"] = grupo;
            natureza["GrupoFiscalOperacao"] = grupoFiscal;
            // The nature is read back with Get, so its nested group carries the ID and Codigo that
            // the XML import form posts.
            return site.Ok("/NaturezaOperacao/Get", new { id = site.Ok("/NaturezaOperacao/Save", new { item = natureza })["ID"] });
        }

        /// <summary>Two lines (2 x 20.00 and 3 x 30.00) shaped as PrepareNewItem gives them, linked to the document.</summary>
        static JArray Itens(string chave, string documento, JToken id) => JArray.FromObject(new[] { 2, 3 }.Select(n =>
        {
            // For n = 2 and 3, the products are coded key+2 and key+3.
            var ids = ProdutoSku(chave + n);
            var item = Guid.NewGuid();
            // Each line has one position on its SKU, with quantity n at a price of 10 x n: 2 x 20
            // = 40 and 3 x 30 = 90, 130 in all. Sequencial gives 1 and 2.
            return new Dictionary<string, object>
            {
                ["ID"] = item,
                [documento] = new { ID = id },
                ["Sequencial"] = n - 1,
                ["Produto"] = new { ID = ids[0], Codigo = chave + n, VariacaoPreco = 0 },
                ["PercentualDesconto"] = 0,
                ["PrecoUnitario1"] = 10m * n, ["PrecoUnitario2"] = 10m * n, ["PrecoUnitario3"] = 10m * n, ["PrecoUnitario4"] = 10m * n,
                ["PrecoLiquido1"] = 10m * n, ["PrecoLiquido2"] = 10m * n, ["PrecoLiquido3"] = 10m * n, ["PrecoLiquido4"] = 10m * n,
                ["Posicoes"] = new[] { new { ID = Guid.NewGuid(), Item = new { ID = item }, SKU = new { ID = ids[1] }, Quantidade = n } },
            };
        }));

        [Fact]
        public void EntradaAndSaida_SavedWithAReturnNatureAndTwoItems_AreMarkedReturns()
        {
            var chave = Guid.NewGuid().ToString("N").Substring(0, 8);
            var fornecedor = Empresa("PrepareNewFornecedor", AppSite.Cnpj());
            var filial = Empresa("PrepareNewFilial", AppSite.Cnpj());

            var entrada = site.Ok("/Entrada/PrepareNew");
            // Uses the nature in the seeded return-of-sale group, on which the IndicaDevolucao
            // assertion rests.
            entrada["NaturezaOperacao"] = Natureza("Devolução de venda");
            entrada["Emitente"] = fornecedor;
            // The recipient wraps the branch lookup under Empresa, while the issuer is the
            // supplier lookup itself.
            entrada["Destinatario"] = new JObject { ["Empresa"] = filial };
            entrada["Emissao"] = DateTime.Today;
            entrada["Itens"] = Itens("E" + chave, "Entrada", entrada["ID"]);
            // Saved and then read back with Get, so the flag, line count and total come from the
            // stored entry.
            entrada = site.Ok("/Entrada/Get", new { id = site.Ok("/Entrada/Save", new { item = entrada })["ID"] });
            Assert.True(entrada.Value<bool>("IndicaDevolucao"));
            Assert.Equal(2, ((JArray)entrada["Itens"]).Count);
            Assert.Equal(130m, entrada.Value<decimal>("ValorTotal"));

            var saida = site.Ok("/Saida/PrepareNew");
            saida["NaturezaOperacao"] = Natureza("Devolução de compra");
            // The screen's lookups give issuer and recipient by ID: their CNPJs come from the register.
            saida["Emitente"] = new JObject { ["Empresa"] = new JObject { ["ID"] = filial["ID"] } };
            saida["Destinatario"] = new JObject { ["ID"] = filial["ID"] };
            saida["Itens"] = Itens("S" + chave, "Saida", saida["ID"]);
            // Issuer and recipient are the same branch, so the answer's message must contain não
            // pode ser igual.
            Assert.Contains("não pode ser igual", site.Post("/Saida/Save", new { item = saida }).Value<string>("Message"));
            saida["Destinatario"] = new JObject { ["ID"] = fornecedor["ID"] };
            // With the supplier as recipient the save is accepted; its answer is checked directly,
            // without a Get.
            saida = site.Ok("/Saida/Save", new { item = saida });
            // The creating user must be the administrator from the database fixture.
            Assert.Equal(ralmelio.tests.Database.DatabaseFixture.Administrador, (Guid)saida["CriadoPor"]["ID"]);
            var codigo = saida.Value<string>("Codigo");
            // Created today, the exit falls before an upper bound of tomorrow, so Count finds it;
            // with tomorrow as the lower bound, GetAll finds nothing.
            Assert.Equal(1, site.Ok("/Saida/Count", new { chaves = codigo, filtroAte = new { CriadoEm = DateTime.Today.AddDays(1) } }).Value<int>());
            Assert.Empty(site.Ok("/Saida/GetAll", new { chaves = codigo, filtroDe = new { CriadoEm = DateTime.Today.AddDays(1) } }));
            Assert.True(saida.Value<bool>("IndicaDevolucao"));
            Assert.False(saida.Value<bool>("IndicaTransferencia"));
            Assert.Equal(2, ((JArray)saida["Itens"]).Count);
            Assert.Equal(130m, saida.Value<decimal>("ValorTotal"));
        }

        [Fact]
        public void Entrada_PrepareXml_ImportsBothLinesWithTheirFourTaxes()
        {
            // A six-digit note number and an eight-digit code; the note number must come back as
            // the imported note's Codigo.
            string numero = Acaso.Next(100000, 999999).ToString(), codigo = Acaso.Next(10000000, 99999999).ToString();
            string emitente = AppSite.Cnpj(), destinatario = AppSite.Cnpj();
            Empresa("PrepareNewFornecedor", emitente);
            Empresa("PrepareNewFilial", destinatario);
            // det(n) builds item n with qCom n - 0.5, vProd 5.25 x n and ICMS at 20% of that. For
            // n = 2 this gives qCom 1.5000, vProd 10.50 and vICMS 2.10. Invariant formatting keeps
            // the decimal point whatever the machine's culture.
            Func<int, string> det = n => FormattableString.Invariant($@"<det nItem=""{n}""><prod><cProd>C{numero}{n}</cProd><cEAN>SEM GTIN</cEAN><xProd>Camiseta {n}</xProd><NCM>61091000</NCM><CFOP>5102</CFOP>
                <uCom>UN</uCom><qCom>{n - 0.5m:0.0000}</qCom><vUnCom>5.2500</vUnCom><vProd>{5.25m * n:0.00}</vProd><cEANTrib>SEM GTIN</cEANTrib><uTrib>UN</uTrib><qTrib>{n}.0000</qTrib><vUnTrib>5.2500</vUnTrib></prod>
                <imposto><ICMS><ICMS00><orig>0</orig><CST>00</CST><vBC>{5.25m * n:0.00}</vBC><pICMS>20.00</pICMS><vICMS>{1.05m * n:0.00}</vICMS></ICMS00></ICMS>
                <IPI><cEnq>999</cEnq><IPINT><CST>53</CST></IPINT></IPI><PIS><PISNT><CST>07</CST></PISNT></PIS><COFINS><COFINSNT><CST>07</CST></COFINSNT></COFINS></imposto></det>");
            // The totals match both items: vProd 5.25 + 10.50 = 15.75, vICMS 1.05 + 2.10 = 3.15,
            // and vNF 15.75 - 0.75 discount = 15.00. The access key is assembled from the issuer's
            // CNPJ, the note number padded to nine digits, and the code.
            var xml = $@"<?xml version=""1.0"" encoding=""UTF-8""?><nfeProc xmlns=""http://www.portalfiscal.inf.br/nfe"" versao=""4.00""><NFe><infNFe Id=""NFe{numero}"" versao=""4.00"">
                <ide><cNF>{codigo}</cNF><natOp>Venda</natOp><mod>55</mod><serie>1</serie><nNF>{numero}</nNF><dhEmi>{DateTime.Today:yyyy-MM-dd}T10:00:00-03:00</dhEmi><tpNF>1</tpNF><cMunFG>3550308</cMunFG><tpImp>1</tpImp><tpEmis>1</tpEmis><tpAmb>2</tpAmb><finNFe>1</finNFe><indFinal>0</indFinal></ide>
                <emit><CNPJ>{emitente}</CNPJ><xNome>Fornecedor</xNome><CRT>3</CRT></emit><dest><CNPJ>{destinatario}</CNPJ><xNome>Loja</xNome></dest>{det(1)}{det(2)}
                <total><ICMSTot><vBC>15.75</vBC><vICMS>3.15</vICMS><vProd>15.75</vProd><vFrete>0.00</vFrete><vSeg>0.00</vSeg><vDesc>0.75</vDesc><vNF>15.00</vNF></ICMSTot></total>
                <transp><modFrete>9</modFrete></transp>
                </infNFe></NFe><protNFe versao=""4.00""><infProt><tpAmb>2</tpAmb><chNFe>3526{emitente}55001{numero.PadLeft(9, '0')}1{codigo}0</chNFe><dhRecbto>{DateTime.Today:yyyy-MM-dd}T10:01:00-03:00</dhRecbto><nProt>1{numero}</nProt><cStat>100</cStat></infProt></protNFe></nfeProc>";

            // The entry screen posts the chosen nature with the XML file (multipart form, as a file input sends it).
            var natureza = Natureza("Compra");
            // Form field names such as item.NaturezaOperacao.ID address the nested nature. Send
            // returns the raw response, so the status code and body are checked by hand below.
            var resposta = site.Send("/Entrada/PrepareXml", new MultipartFormDataContent
            {
                { new StringContent(natureza.Value<string>("ID")), "item.NaturezaOperacao.ID" },
                { new StringContent(natureza["GrupoFiscalOperacao"].Value<string>("ID")), "item.NaturezaOperacao.GrupoFiscalOperacao.ID" },
                { new StringContent(natureza["GrupoFiscalOperacao"].Value<string>("Codigo")), "item.NaturezaOperacao.GrupoFiscalOperacao.Codigo" },
                { new ByteArrayContent(Encoding.UTF8.GetBytes(xml)), "file", "nfe" + numero + ".xml" },
            });
            // .Result blocks until the body has been read.
            var json = JObject.Parse(resposta.Content.ReadAsStringAsync().Result);
            Assert.True(resposta.StatusCode == HttpStatusCode.OK && json.Value<int>("Status") == 0, json.ToString());

            // The created note's ID is at Data.NotaFiscal.ID in the answer.
            var nota = site.Ok("/NotaFiscal/Get", new { id = json["Data"]["NotaFiscal"]["ID"] });
            Assert.Equal(numero, nota.Value<string>("Codigo"));
            Assert.Equal(2, ((JArray)nota["Itens"]).Count);
            // vNF, net of the discount; no carrier or volume section
            Assert.Equal(15.00m, nota.Value<decimal>("ValorTotal"));
            foreach (var item in nota["Itens"])
            {
                // Each line must carry four taxes coded 1, 2, 5 and 6, each paired with its
                // Incidencia; sorting makes the order in which they come back irrelevant.
                Assert.Equal(new[] { "1:5", "2:1", "5:5", "6:5" },
                    item["Impostos"].Select(a => a["Imposto"].Value<string>("Codigo") + ":" + a.Value<int>("Incidencia")).OrderBy(a => a));
                // The XML's decimals (qCom 1.5000, vUnCom 5.2500, vProd 10.50, pICMS 20.00) read back as written.
                var n = item.Value<int>("Sequencia");
                // Sequencia matches the XML's nItem, so for n = 1 the expected values are quantity
                // 0.5, total 5.25 and ICMS 1.05. Quantity is compared as a double and the rate as
                // a float.
                var icms = item["Impostos"].Single(a => a["Imposto"].Value<string>("Codigo") == "1");
                Assert.Equal(new object[] { n - 0.5, 5.25m, 5.25m * n, 20f, 1.05m * n },
                    new object[] { item.Value<double>("Quantidade"), item.Value<decimal>("PrecoUnitario"), item.Value<decimal>("ValorTotal"), icms.Value<float>("Aliquota"), icms.Value<decimal>("Valor") });
            }
        }

        [Fact]
        public void Empresa_AddressByPostalCodeOrByCityNameWithoutItsCode_GetsTheCitysIbgeCode()
        {
            // the postal-code service (stubs/cep) fills the address; a code it does not hold is refused
            var cep = site.Ok("/Empresa/PrepareEndereco", new { item = new { Cep = "01310-100" } });
            // Street, district, city with its IBGE code, and state all come from the postal-code
            // lookup.
            Assert.Equal(new[] { "Avenida Paulista", "Bela Vista", "São Paulo", "3550308", "SP" },
                new[] { cep["Linha1"], cep["Bairro"], cep["Cidade"]["Nome"], cep["Cidade"]["CodigoIBGE"], cep["Estado"]["Sigla"] }.Select(a => (string)a));
            // An unknown postal code is refused with this exact message.
            Assert.Equal("O CEP '99999-999' não foi encontrado.", (string)site.Post("/Empresa/PrepareEndereco", new { item = new { Cep = "99999-999" } })["Message"]);

            // two addresses typed with the city's name only, with and without accents: the seeded municipality's code
            var empresa = site.Ok("/Empresa/PrepareNew");
            empresa["RazaoSocial"] = empresa["Nome"] = "Empresa " + Guid.NewGuid().ToString("N");
            // Two PrepareNewEndereco calls, the second on the first one's answer, give two blank
            // addresses at indexes 0 and 1.
            empresa = site.Ok("/Empresa/PrepareNewEndereco", new { item = site.Ok("/Empresa/PrepareNewEndereco", new { item = empresa }) });
            var nomes = new[] { "São Paulo", "sao paulo" };
            // Merge lays the typed fields over each prepared address and keeps its other
            // properties. Only the city's name is sent, not its code.
            for (var n = 0; n < nomes.Length; n++)
                ((JObject)empresa["Enderecos"][n]).Merge(JObject.FromObject(new { Tipo = 4, Linha1 = "Rua " + n, Linha2 = "10", Bairro = "Centro", Cidade = new { Nome = nomes[n] }, Estado = new { Sigla = "SP" } }));
            var id = site.Ok("/Empresa/Save", new { item = empresa })["ID"];
            // Both spellings must resolve to the same seeded municipality code when the company is
            // saved.
            Assert.Equal(new[] { "3550308", "3550308" }, site.Ok("/Empresa/Get", new { id })["Enderecos"].Select(e => (string)e["Cidade"]["CodigoIBGE"]));
        }

        [Fact]
        public void DRE_AccrualRegime_CountsTheMonthsReceivablesCardsAndPayables()
        {
            // One new branch company acts as the branch and, wrapped again under Empresa, as the
            // customer and supplier.
            var filial = new JObject { ["Empresa"] = new JObject { ["ID"] = Empresa("PrepareNewFilial", AppSite.Cnpj())["ID"] } };
            var empresa = new JObject { ["Empresa"] = filial["Empresa"] };
            // salva prepares, fills and saves one document of the given controller with the
            // amount, the branch and the counterparty.
            Action<string, decimal, string, JObject> salva = (classe, valor, parte, quem) =>
            {
                var fatura = site.Ok("/" + classe + "/PrepareNew");
                fatura["Nome"] = classe;
                fatura["ValorOriginal"] = valor;
                fatura["Filial"] = filial;
                fatura[parte] = quem;
                site.Ok("/" + classe + "/Save", new { item = fatura });
            };
            salva("FaturaReceber", 100m, "Cliente", empresa);
            salva("CartaoReceber", 120.50m, "Cliente", empresa);
            salva("FaturaPagar", 300.11m, "Fornecedor", empresa);

            // The DRE for the current year, filtered to this new branch, so only these three
            // documents count.
            var dre = (JArray)site.Ok("/DRE/GetAll", new { regime = 0, ano = DateTime.Today.Year, filial });
            // Receivables add and payables subtract: 100 + 120.50 - 300.11 = -79.61.
            Assert.Equal(-79.61m, dre.Sum(a => a.Value<decimal>("Total")));
        }
    }
}
