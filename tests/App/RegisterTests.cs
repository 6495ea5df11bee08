/*
 * Drives the back office's registers end to end through AppSite's Ok calls, building each item the
 * way the screens do. Repeated PrepareNew<child> round trips add child rows, then Save posts the
 * whole item and Get reads it back, so the assertions check what was stored rather than what was
 * sent. Each test tags its records with a fresh random key from Chave, so names, codes and keyword
 * searches match only rows it made in the shared database. The server's JSON is fed back in as the
 * next request's item at every step.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ralmelio.tests.App
{
    /// <summary>
    /// Registers through the back office over http, as Scripts/app.js drives them: PrepareNew and
    /// PrepareNew&lt;child&gt;, Save of the whole item, Get by its ID, lists by keys and filters.
    /// </summary>
    [Collection("App")]
    public class RegisterTests
    {
        /// <summary>
        /// The shared fixture of the "App" collection, injected by xUnit; every request in these
        /// tests goes through it.
        /// </summary>
        readonly AppSite site;

        public RegisterTests(AppSite site)
        {
            this.site = site;
        }

        /// <summary>
        /// Ten upper-case hex characters from a new GUID in "N" format, used both as a name suffix
        /// and as the search key that isolates a test's rows.
        /// </summary>
        static string Chave() => Guid.NewGuid().ToString("N").Substring(0, 10).ToUpper();

        /// <summary>Save of the item, then Get of the saved ID.</summary>
        JToken SaveGet(string controller, JToken item) =>
            site.Ok($"/{controller}/Get", new { id = (string)site.Ok($"/{controller}/Save", new { item })["ID"] });

        /// <summary>
        /// Starts from the given object as a JToken and posts it vezes times, each response
        /// becoming the next request's item, so vezes = 2 yields two child rows; with vezes = 0 the
        /// input is returned without any request.
        /// </summary>
        JToken PrepareNew(string action, object item, int vezes = 1)
        {
            var result = JToken.FromObject(item);
            for (var i = 0; i < vezes; i++)
                result = site.Ok(action, new { item = result });
            return result;
        }

        [Fact]
        public void NewGradeBandeiraAndCondicao_TheirTwoChildren_AreSavedWithTheParent()
        {
            var k = Chave();
            // Two PrepareNewPosicao round trips give Posicoes[0] and [1]; the assertion expects
            // Get to return them in the order they were added, P then M.
            var grade = PrepareNew("/Grade/PrepareNewPosicao", new { Nome = "G" + k }, 2);
            grade["Posicoes"][0]["Nome"] = "P";
            grade["Posicoes"][1]["Nome"] = "M";
            Assert.Equal(new[] { "P", "M" }, SaveGet("Grade", grade)["Posicoes"].Select(p => (string)p["Nome"]));

            // Two PrepareNewItem calls give two instalment rows, and only row 1 is edited; row 0
            // keeps the server's default, which the assertion below expects to be 1 instalment.
            var bandeira = PrepareNew("/BandeiraCartao/PrepareNewItem", new { Nome = "B" + k, CodigoAfiliacao = k, PercentualTaxa = 2.0, TipoOperacao = 1 }, 2);
            bandeira["Parcelamento"][1]["NumeroParcelas"] = 3;
            bandeira["Parcelamento"][1]["PercentualTaxa"] = 3.5;
            // Sorted by NumeroParcelas because Get's order is not part of the check; after
            // sorting, index 1 is the 3-instalment row with rate 3.5.
            var parcelamento = SaveGet("BandeiraCartao", bandeira)["Parcelamento"].OrderBy(p => (int)p["NumeroParcelas"]).ToList();
            Assert.Equal(new[] { 1, 3 }, parcelamento.Select(p => (int)p["NumeroParcelas"]));
            Assert.Equal(3.5, (double)parcelamento[1]["PercentualTaxa"]);

            // A condition starts from a blank PrepareNew with no item posted, gets its name, then
            // two instalments are added.
            var condicao = site.Ok("/CondicaoPagamento/PrepareNew");
            condicao["Nome"] = "C" + k;
            condicao = PrepareNew("/CondicaoPagamento/PrepareNewParcela", condicao, 2);
            condicao["Parcelas"][0]["Percentual"] = 50;
            condicao["Parcelas"][0]["PrazoEmDias"] = 30;
            condicao["Parcelas"][1]["Percentual"] = 50;
            condicao["Parcelas"][1]["PrazoEmDias"] = 60;
            // Each instalment becomes "percent:days", for example 50 and 30 give "50:30"; sorting
            // the strings makes the check independent of Get's order.
            Assert.Equal(new[] { "50:30", "50:60" }, SaveGet("CondicaoPagamento", condicao)["Parcelas"]
                .Select(p => $"{(double)p["Percentual"]}:{(int)p["PrazoEmDias"]}").OrderBy(p => p));
        }

        [Fact]
        public void RateioAndIndiceMonetario_TheirTwoItems_AreSavedAndLoadedByGet()
        {
            var k = Chave();
            // Two cost centres are saved directly, without PrepareNew; the trailing space in "CC1
            // " separates the prefix from the key in their names. Only their IDs are sent in the
            // apportionment items.
            var centros = new[] { "CC1 ", "CC2 " }.Select(n => (string)site.Ok("/CentroCusto/Save", new { item = new { Nome = n + k } })["ID"]).ToList();
            var rateio = SaveGet("RateioCentroCusto", JToken.FromObject(new
            {
                Nome = "R" + k,
                Itens = new[] { new { CentroCusto = new { ID = centros[0] }, PercentualRateio = 60 }, new { CentroCusto = new { ID = centros[1] }, PercentualRateio = 40 } }
            }));
            // Get is expected to fill in each CentroCusto's Nome, although only its ID was saved,
            // next to the 60 and 40 percentages.
            Assert.Equal(new[] { "CC1 " + k + ":60", "CC2 " + k + ":40" }, rateio["Itens"].Select(i => $"{i["CentroCusto"]["Nome"]}:{(double)i["PercentualRateio"]}").OrderBy(i => i));

            var indice = SaveGet("IndiceMonetario", JToken.FromObject(new
            {
                Codigo = "I" + k,
                Nome = "Indice " + k,
                Valores = new[] { new { Data = new DateTime(2024, 1, 31), Valor = 1.5 }, new { Data = new DateTime(2024, 2, 29), Valor = 0.7 } }
            }));
            // The index values come back in any order, so both sides are compared in ascending
            // order.
            Assert.Equal(new[] { 0.7, 1.5 }, indice["Valores"].Select(v => (double)v["Valor"]).OrderBy(v => v));
        }

        [Fact]
        public void Produto_Delete_ReleasesItsBarcodes()
        {
            var k = Chave();
            // Builds an unsaved product whose Nome and Codigo are both codigo, with one
            // PrepareNewCodigoBarra round trip per barcode given, each row then filled with its
            // code.
            JToken Novo(string codigo, params string[] barras)
            {
                var item = site.Ok("/Produto/PrepareNew");
                item["Nome"] = item["Codigo"] = codigo;
                item = PrepareNew("/Produto/PrepareNewCodigoBarra", item, barras.Length);
                for (var i = 0; i < barras.Length; i++)
                    item["CodigosBarra"][i]["Codigo"] = barras[i];
                return item;
            }
            var produto = site.Ok("/Produto/Save", new { item = Novo("A" + k, "1" + k, "2" + k) });
            // GetByCode finds the product through its first barcode, before the delete.
            Assert.Equal((string)produto["ID"], (string)site.Ok("/Produto/GetByCode", new { codigo = "1" + k })["Produto"]["ID"]);

            site.Ok("/Produto/Delete", new { id = (string)produto["ID"] });

            // Post is used instead of Ok because this lookup is expected to fail; after the
            // delete, the barcode resolves to Status -1.
            Assert.Equal(-1, site.Post("/Produto/GetByCode", new { codigo = "1" + k }).Value<int>("Status"));
            // A new product reuses barcode "1"+k; Ok requires this save to succeed, which shows
            // the deleted product freed the code.
            site.Ok("/Produto/Save", new { item = Novo("B" + k, "1" + k, "3" + k) });
        }

        [Fact]
        public void Contato_VendedorWithALongPassword_IsStoredHashedAndKeptOnTheNextSave()
        {
            // 12 + 10 + 2 = 24 characters, a long password.
            var senha = "senha-longa-" + Chave() + "-x";
            var contato = site.Ok("/Contato/PrepareNewVendedor");
            contato["Nome"] = "Vendedor " + Chave();
            contato["Vendedor"]["Senha"] = senha;
            // The seller is saved and read back, then saved again exactly as Get returned it.
            var salvo = SaveGet("Contato", contato);
            site.Ok("/Contato/Save", new { item = salvo });
            // The Seller row, read straight from the database, must still hold the SHA-1 of the
            // original password after both saves.
            Assert.Equal(senha.ToSHA1(), ralmelio.tests.Api.ApiSite.ExecuteOn(AppSite.Database, "select [Password] from [Seller] where [ID] = @p0", (Guid)salvo["ID"]));
        }

        [Fact]
        public void FeedbackConsumidor_TwoWithClientAndProductOnly_AreSaved()
        {
            var k = Chave();
            var contato = site.Ok("/Contato/PrepareNewCliente");
            contato["Nome"] = "Cliente " + k;
            // A client contact and a product are created; the feedbacks below refer to them only
            // by ID.
            var cliente = (string)site.Ok("/Contato/Save", new { item = contato })["ID"];
            var produto = site.Ok("/Produto/PrepareNew");
            produto["Nome"] = produto["Codigo"] = "F" + k;
            produto = site.Ok("/Produto/Save", new { item = produto });

            foreach (var comentario in new[] { "bom", "ótimo" })
                site.Ok("/FeedbackConsumidor/Save", new { item = new { Cliente = new { Contato = new { ID = cliente } }, Produto = new { ID = produto["ID"] }, Comentario = comentario } });

            // Lists by client ID; both feedbacks must come back, with Produto expanded to its
            // Nome.
            var lista = site.Ok("/FeedbackConsumidor/GetAll", new { clienteID = cliente });
            Assert.Equal(new[] { "bom", "ótimo" }, lista.Select(f => (string)f["Comentario"]).OrderBy(c => c));
            Assert.All(lista, f => Assert.Equal("F" + k, (string)f["Produto"]["Nome"]));
        }

        [Fact]
        public void Look_AProductInTwoLooks_EditAndDeleteTouchOnlyTheirOwnLinks()
        {
            var k = Chave();
            // a lookbook as the screen's new form sends it, without brand or collection
            var lookbook = site.Ok("/Lookbook/Save", new { item = new { Nome = "LB " + k } });
            // Three products P0k, P1k and P2k; their IDs are kept by index, for the Look helper.
            var produtos = Enumerable.Range(0, 3).Select(i =>
            {
                var item = site.Ok("/Produto/PrepareNew");
                item["Nome"] = item["Codigo"] = $"P{i}{k}";
                return (string)site.Ok("/Produto/Save", new { item })["ID"];
            }).ToList();
            // Saves a look in the lookbook with the products at the given indices and returns it
            // as Get reads it.
            JToken Look(string nome, params int[] indices) => SaveGet("Look", JToken.FromObject(new
            {
                Nome = nome + k,
                Lookbook = new { ID = lookbook["ID"] },
                Produtos = indices.Select(i => new { ID = produtos[i] })
            }));
            string[] Nomes(JToken look) => look["Produtos"].Select(p => (string)p["Nome"]).OrderBy(n => n).ToArray();

            // Product 1 is in both looks, so it shows whether an edit or a delete of one look
            // touches the other's links.
            var a = Look("A", 0, 1);
            var b = Look("B", 1, 2);
            Assert.Equal(new[] { "P0" + k, "P1" + k }, Nomes(a));
            Assert.Equal(new[] { "P1" + k, "P2" + k }, Nomes(b));

            ((JArray)a["Produtos"]).RemoveAt(a["Produtos"].ToList().FindIndex(p => (string)p["ID"] == produtos[0]));
            ((JArray)a["Produtos"]).Add(JToken.FromObject(new { ID = produtos[2] }));
            // Look a had product 0 swapped for product 2 above; after the save it must list P1 and
            // P2.
            a = SaveGet("Look", a);
            Assert.Equal(new[] { "P1" + k, "P2" + k }, Nomes(a));

            site.Ok("/Look/Delete", new { id = (string)a["ID"] });
            Assert.Equal(new[] { "P1" + k, "P2" + k }, Nomes(site.Ok("/Look/Get", new { id = (string)b["ID"] })));
            // After look a is deleted, product 1's Looks holds only B, so only a's link rows went.
            Assert.Equal(new[] { "B" + k }, site.Ok("/Produto/Get", new { id = produtos[1] })["Looks"].Select(l => (string)l["Nome"]));
        }

        [Fact]
        public void CategoriaFinanceira_Delete_TakesItsSubcategoryAndTheSubcategorysOwn()
        {
            var k = Chave();
            // The first level has no parent; each save's ID becomes the next level's
            // CategoriaSuperior, giving the chain A → B → C.
            Guid? superior = null;
            foreach (var nivel in new[] { "A", "B", "C" })
                superior = (Guid)site.Ok("/CategoriaFinanceira/Save", new { item = new { Codigo = nivel + k, Nome = $"Nivel {nivel} {k}", Tipo = 1, CategoriaSuperior = superior == null ? null : new { ID = superior } } })["ID"];
            // GetAll by "A"+k must match exactly one category (Single), which is then deleted.
            site.Ok("/CategoriaFinanceira/Delete", new { id = site.Ok("/CategoriaFinanceira/GetAll", new { chaves = "A" + k }).Single()["ID"] });
            // "Nivel " + k matches all three names, so a count of 0 means B and C were removed
            // along with A.
            Assert.Equal(0, site.Ok("/CategoriaFinanceira/Count", new { chaves = "Nivel " + k }).Value<int>());
        }

        [Fact]
        public void Lists_MercadoFilterAndKeysWithNullParts_FindTheirItems()
        {
            var k = Chave();
            // Markets 1, 1 and 2 give two natures in market 1; the fiscal group is a new GUID sent
            // only as a reference.
            foreach (var mercado in new[] { 1, 1, 2 })
                site.Ok("/NaturezaOperacao/Save", new { item = new { Nome = $"Natureza {mercado} {Chave()} {k}", Mercado = mercado, GrupoFiscalOperacao = new { ID = Guid.NewGuid() } } });
            Assert.Equal(2, site.Ok("/NaturezaOperacao/Count", new { chaves = k, filtro = new { Mercado = 1 } }).Value<int>());
            Assert.Equal(2, site.Ok("/NaturezaOperacao/GetAll", new { chaves = k, filtro = new { Mercado = 1 } }).Count());

            // One item and one payment are reused by the four sales and orders saved below.
            var itens = new[] { new { Sequencia = 1, Quantidade = 1, PrecoUnitario = 10, PrecoLiquido = 10, ValorTotal = 10, CodigoBarra = "789" + k } };
            var pagamentos = new[] { new { Parcela = "1", Tipo = 0, Valor = 10, Vencimento = DateTime.Today } };
            foreach (var controller in new[] { "VendaVarejo", "PedidoVarejo" })
            {
                for (var i = 0; i < 2; i++)
                    site.Ok($"/{controller}/Save", new { item = new { Nome = $"{controller} {i} {k}", Emissao = DateTime.Today, Status = 1, Filial = new { CodigoLoja = "L" + k }, Itens = itens, Pagamentos = pagamentos } });
                // Each controller gets two saves, and Count by the key must find exactly those
                // two.
                Assert.Equal(2, site.Ok($"/{controller}/Count", new { chaves = k }).Value<int>());
            }

            // Categories of Tipo 0, 1 and 4; the lookup below is expected to return only Tipo 1
            // and 4.
            foreach (var tipo in new[] { 0, 1, 4 })
            {
                var categoria = (JObject)site.Ok("/CategoriaFinanceira/PrepareNew");
                categoria["Codigo"] = $"{tipo}{k}";
                categoria["Nome"] = $"Categoria {tipo} {k}";
                categoria["Tipo"] = tipo;
                site.Ok("/CategoriaFinanceira/Save", new { item = categoria });
            }
            Assert.Equal(new[] { 1, 4 }, site.Ok("/_Lookup/GetAllCategoriaPagar", new { chaves = k }).Select(c => (int)c["Tipo"]).OrderBy(t => t));

            // Codes and names include the bool as C# formats it, "True" or "False".
            foreach (var ativo in new[] { true, false })
                site.Ok("/TipoLancamentoCaixa/Save", new { item = new { Codigo = $"{ativo}{k}", Nome = $"Tipo {ativo} {k}", Ativo = ativo, TipoMovimentacao = 1 } });
            Assert.Equal(new[] { $"Tipo True {k}" }, site.Ok("/TipoLancamentoCaixa/GetAll", new { chaves = k, ativo = true }).Select(t => (string)t["Nome"]));
            Assert.Equal(1, site.Ok("/TipoLancamentoCaixa/Count", new { chaves = k, ativo = true }).Value<int>());

            // These checks rely on seed integration services whose codes contain "L1"; exactly
            // MARCA-L1 and VENDA-L1 match.
            Assert.Equal(new[] { "MARCA-L1", "VENDA-L1" }, site.Ok("/ServicoIntegracao/GetAll", new { chaves = "L1" }).Select(s => (string)s["Codigo"]).OrderBy(c => c));
            // Sorted descending and taking one row gives VENDA-L1 ahead of MARCA-L1.
            Assert.Equal(new[] { "VENDA-L1" }, site.Ok("/ServicoIntegracao/GetAll", new { chaves = "L1", sortExpression = "Codigo desc", skip = 0, take = 1 }).Select(s => (string)s["Codigo"]));
            Assert.Contains("L1", site.Ok("/ServicoIntegracao/GetAllLoja", new { chaves = "L1" }).Select(s => (string)s["Codigo"]));
            // The random key matches no store, so the list is empty.
            Assert.Empty(site.Ok("/ServicoIntegracao/GetAllLoja", new { chaves = k }));
        }
    }
}
