/*
 * Drives NF-e handling through the back office's http endpoints by way of AppSite. One test saves
 * a note that names a nature of operation but no fiscal group, and checks that the saved note
 * carries the nature's group. The other saves an emitting branch and a nature, then posts a note
 * whose two items lack NCM, unit and ICMS tax situation. It reads the emitted XML back as base64
 * to check the defaults that were filled in and that the note was authorised. Item builds those
 * items, and each test keys its data by fresh GUIDs or a new CNPJ.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;
using entities = ralmelio.entities;

namespace ralmelio.tests.App
{
    /// <summary>NF-e emission through the back office (NotaFiscal/EnviarEmissaoSefaz) to the InvoiCy stand-in.</summary>
    [Collection("App")]
    public class NFeEmissaoTests
    {
        /// <summary>
        /// Supplied by xUnit through the constructor; every call these tests make goes through it.
        /// </summary>
        readonly AppSite site;

        public NFeEmissaoTests(AppSite site)
        {
            this.site = site;
        }

        /// <summary>An item whose product has no NCM nor unit, its ICMS without a tax situation (CST).</summary>
        static entities.ItemNotaFiscal Item(Guid notaID, int n, decimal preco)
        {
            // The same ID is reused in the tax row's back-reference, which links the tax to this
            // item by ID alone.
            var id = Guid.NewGuid();
            // ValorTotal is quantity times price: item 1 gives 1 x 30 = 30 and item 2 gives 2 x 20
            // = 40, which is where the note's 70 and quantity 3 come from. NCM, unit and the ICMS
            // CST are left unset so that emission has to supply them.
            return new entities.ItemNotaFiscal
            {
                ID = id, NotaFiscal = new entities.NotaFiscal { ID = notaID }, Sequencia = n, Codigo = "P" + n, Nome = "Produto " + n, CFOP = "5102",
                Quantidade = n, PrecoUnitario = preco, PrecoLiquido = preco, ValorTotal = n * preco,
                Impostos = new List<entities.ImpostoItemNotaFiscal>
                {
                    new entities.ImpostoItemNotaFiscal { ID = Guid.NewGuid(), Item = new entities.ItemNotaFiscal { ID = id }, Imposto = new entities.Imposto { ID = Guid.NewGuid(), Codigo = "1" }, Aliquota = 18, BaseCalculo = 10m, Valor = 1.8m }
                }
            };
        }

        [Fact]
        public void Save_WithANatureButNoFiscalGroup_TakesTheNaturesGroup()
        {
            // Takes the first seeded fiscal group; the assertion compares by Codigo, so any group
            // works as long as GetAll returns at least one.
            var grupo = site.Ok("/GrupoFiscalOperacao/GetAll")[0];
            var natureza = (JObject)site.Ok("/NaturezaOperacao/PrepareNew");
            // Eight hex characters of a new GUID keep the code and name unique per run.
            natureza["Codigo"] = natureza["Nome"] = "G" + Guid.NewGuid().ToString("N").Substring(0, 8);
            natureza["GrupoFiscalOperacao"] = grupo;
            var empresa = new entities.Empresa { ID = Guid.NewGuid() };
            // The note has no GrupoFiscalOperacao and passes only the new nature's ID, so the
            // group it ends up with can only come from the nature.
            var nota = site.Ok("/NotaFiscal/Save", new
            {
                item = new entities.NotaFiscal
                {
                    ID = Guid.NewGuid(), Nome = "Nota Fiscal", NumeroModeloFiscal = "55", Emitente = empresa, Destinatario = empresa, TipoMovimentacao = entities.IndicadorTipoMovimentacao.Saída, TipoFrete = entities.TipoFrete.SemFrete, Origem = entities.NotaFiscalOrigem.Importada,
                    NaturezaOperacao = new entities.NaturezaOperacao { ID = (Guid)site.Ok("/NaturezaOperacao/Save", new { item = natureza })["ID"] }, Itens = new List<entities.ItemNotaFiscal>()
                }
            });
            Assert.Equal(grupo.Value<string>("Codigo"), nota["GrupoFiscalOperacao"].Value<string>("Codigo"));
        }

        [Fact]
        public void EnviarEmissaoSefaz_ItensSemNcmUnidadeECstDeEmitenteSemIE_SaemComOsPadroesEAutoriza()
        {
            // The emitting branch, without a state registration (IE), as the back office saves it.
            var cnpj = AppSite.Cnpj();
            // PrepareNewFilial gives the branch template; no IE is set anywhere, and the ISENTO
            // assertion below depends on that.
            var emitente = (JObject)site.Ok("/Empresa/PrepareNewFilial");
            var endereco = JObject.FromObject(new entities.Endereco
            {
                ID = Guid.NewGuid(), Tipo = entities.EnderecoTipo.Cobrança, Nome = "Sede", Linha1 = "Rua Augusta", Linha2 = "1500", Bairro = "Consolação",
                Cidade = new entities.Cidade { Nome = "São Paulo", CodigoIBGE = "3550308" }, Estado = new entities.Estado { Sigla = "SP", CodigoIBGE = "35" }, Cep = "01304-001", Pais = "BR"
            });
            emitente["Codigo"] = "E" + cnpj;
            emitente["Nome"] = emitente["RazaoSocial"] = "Loja " + cnpj;
            emitente["CNPJ"] = cnpj;
            emitente["Enderecos"] = new JArray(endereco);
            emitente["EnderecoCobranca"] = endereco;
            // The store code is the CNPJ's first six digits, so it changes with each run's CNPJ.
            emitente["Filial"]["CodigoLoja"] = cnpj.Substring(0, 6);
            emitente["Filial"]["Migrate"] = JObject.FromObject(new entities.Migrate { Ativo = true, ChaveCliente = "chave-" + cnpj, TipoAmbiente = entities.MigrateTipoAmbiente.Homologacao });
            site.Ok("/Empresa/Save", new { item = emitente });
            // The nature points at a new GUID group that is never saved; only its ID travels with
            // the nature.
            var natureza = site.Ok("/NaturezaOperacao/Save", new
            {
                item = new entities.NaturezaOperacao { ID = Guid.NewGuid(), Codigo = "V" + cnpj, Nome = "Venda", Ativo = true, GrupoFiscalOperacao = new entities.GrupoFiscalOperacao { ID = Guid.NewGuid() } }
            });

            var notaID = Guid.NewGuid();
            // Sefaz starts at NaoEnviado with an empty PDF record, and the Status assertion checks
            // what the send turns it into.
            var nota = new entities.NotaFiscal
            {
                ID = notaID, Codigo = "000000001", Nome = "Nota Fiscal", Ativo = true, NumeroModeloFiscal = "55", Emissao = DateTime.Now,
                Serie = new entities.SerieNF { ID = Guid.NewGuid(), Codigo = "1", Especie = new entities.EspecieSerie { NumeroModeloFiscal = "55" } },
                Emitente = new entities.Empresa { ID = (Guid)emitente["ID"] },
                NaturezaOperacao = new entities.NaturezaOperacao { ID = (Guid)natureza["ID"] },
                TipoMovimentacao = entities.IndicadorTipoMovimentacao.Saída, TipoFrete = entities.TipoFrete.SemFrete, Origem = entities.NotaFiscalOrigem.Importada,
                ValorItens = 70m, ValorTotal = 70m, Quantidade = 3,
                Sefaz = new entities.SefazNotaFiscal { Status = entities.NotaFiscalSefazStatus.NaoEnviado, PDF = new entities.Arquivo() },
                Itens = new List<entities.ItemNotaFiscal> { Item(notaID, 1, 30m), Item(notaID, 2, 20m) }
            };

            // Answers with the note as updated by the send; its Sefaz block holds the resulting
            // status.
            var emitida = site.Ok("/NotaFiscal/EnviarEmissaoSefaz", new { item = nota });

            Assert.Equal((int)entities.NotaFiscalSefazStatus.Autorizada, emitida["Sefaz"].Value<int>("Status"));
            // The stored XML comes back as a base64 string and is decoded as UTF-8 before the text
            // checks.
            var xml = Encoding.UTF8.GetString(Convert.FromBase64String(site.Ok("/NotaFiscal/GetXmlContentBase64", new { id = notaID }).Value<string>()));
            Assert.Contains("<IE>ISENTO</IE>", xml);
            // Splitting on a fragment and subtracting one counts its occurrences. A count of two
            // means both items got NCM 00000000 and unit UN around their own CFOP 5102.
            Assert.Equal(2, xml.Split(new[] { "<NCM>00000000</NCM><CFOP>5102</CFOP><uCom>UN</uCom>" }, StringSplitOptions.None).Length - 1);
            // In the same way, the ICMS of each of the two items must open with CST 00.
            Assert.Equal(2, xml.Split(new[] { "<ICMS><CST>00</CST>" }, StringSplitOptions.None).Length - 1);
        }
    }
}
