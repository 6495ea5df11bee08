using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using ralmelio.tests.Database;
using Xunit;
using DefaultCredentials = ralmelio.biz.Security.DefaultCredentials;

namespace ralmelio.tests.App
{
    /// <summary>
    /// The back office's shell over http (Scripts/app.js): its routes and menus from the seed, the
    /// screens they open, a screen's save of the whole item, the carrier screen and the module check.
    /// </summary>
    [Collection("App")]
    public class ShellTests
    {
        readonly AppSite site;

        public ShellTests(AppSite site)
        {
            this.site = site;
        }

        /// <summary>The text of a request with the sign-in cookie of the user given; the HTTP status must be 200.</summary>
        string Call(HttpMethod method, string path, Guid usuario, object body = null)
        {
            var response = site.Send(path, body, method, usuario);
            var text = response.Content.ReadAsStringAsync().Result;
            Assert.True(response.StatusCode == HttpStatusCode.OK, $"{path}: {(int)response.StatusCode} {text}");
            return text;
        }

        /// <summary>The Data of an action called as the system account, which must answer Status 0.</summary>
        JToken Sistema(string path, object body = null)
        {
            var json = JObject.Parse(Call(HttpMethod.Post, path, DefaultCredentials.Sistema, body ?? new { }));
            Assert.True(json.Value<int>("Status") == 0, $"{path}: {json}");
            return json["Data"];
        }

        /// <summary>What a screen's partial hands the client controller (Views/Shared/_Tela.cshtml).</summary>
        JObject Tela(string partial)
        {
            var init = Regex.Match(Call(HttpMethod.Get, partial, DatabaseFixture.Administrador), "ng-init=\"inicia\\((.*?)\\)\"");
            Assert.True(init.Success, partial);
            return JObject.Parse(WebUtility.HtmlDecode(init.Groups[1].Value));
        }

        [Fact]
        public void Shell_GetsRoutesAndMenus_AndEachEntryOpensItsScreen()
        {
            var rotas = site.Ok("/Config/GetAllRota").ToDictionary(r => (string)r["Codigo"]);
            Assert.Equal("/empresa", (string)rotas["state-empresa"]["Url"]);
            Assert.Equal("/Empresa/Index", (string)rotas["state-empresa"]["UrlTemplate"]);
            Assert.Equal("EmpresaController", (string)rotas["state-empresa"]["Controlador"]);
            Assert.Equal("/empresa/edit/:id", (string)rotas["state-empresa-edit"]["Url"]);

            var modulos = site.Ok("/Config/GetAllNavegacaoModulo");
            Assert.Equal(new[] { "Varejo", "Atacado", "Operação", "Financeiro", "Gerencial" }, modulos.Select(m => (string)m["Modulo"]));
            foreach (var modulo in modulos)
            {
                var entradas = new[] { "Principal", "Secundario", "Report" }
                    .SelectMany(tipo => site.Ok("/Config/GetAllNavegacao" + tipo, new { modulo = (string)modulo["Modulo"] })).ToList();
                Assert.Contains(entradas, n => (string)n["Tipo"] == "Principal");
                Assert.All(entradas, n => Assert.Contains((string)n["Rota"]["Codigo"], rotas.Keys));
                // the module's page and its principal screens, as ui-router fetches their partials
                foreach (var navegacao in entradas.Where(n => (string)n["Tipo"] == "Principal").Prepend(modulo))
                    Call(HttpMethod.Get, (string)rotas[(string)navegacao["Rota"]["Codigo"]]["UrlTemplate"], DatabaseFixture.Administrador);
            }
            Assert.Equal("/Empresa/GetAll", (string)Tela("/Empresa/Index")["acoes"]["getAll"]);
        }

        [Fact]
        public void Empresa_SaveOfTheWholeItem_OverAThousandMembers()
        {
            var nova = site.Ok("/Empresa/PrepareNew");
            nova["RazaoSocial"] = nova["Nome"] = "Empresa " + Guid.NewGuid().ToString("N");
            var id = (string)site.Ok("/Empresa/Save", new { item = nova })["ID"];

            // The company as Get returns it, with addresses added on the form until MVC's default limit is passed.
            var item = (JObject)site.Ok("/Empresa/Get", new { id });
            for (var i = 0; item.Descendants().OfType<JValue>().Count() <= 1000; i++)
            {
                Assert.True(i < 10);
                item = (JObject)site.Ok("/Empresa/PrepareNewEndereco", new { item });
            }
            // each address filled in as the form does; they are read back, and saved again as Get gives them
            var n = 0;
            foreach (JObject endereco in item["Enderecos"])
                endereco.Merge(JObject.FromObject(new { Tipo = 4, Linha1 = "Rua " + ++n, Linha2 = "10", Bairro = "Centro", Cidade = new { Nome = "São Paulo", CodigoIBGE = "3550308" }, Estado = new { Sigla = "SP", CodigoIBGE = "35" } }));
            Assert.Equal(id, (string)site.Ok("/Empresa/Save", new { item })["ID"]);
            Assert.Equal(id, (string)site.Ok("/Empresa/Save", new { item = site.Ok("/Empresa/Get", new { id }) })["ID"]);
            Assert.Equal(item["Enderecos"].Select(e => (string)e["Linha1"]).OrderBy(l => l), site.Ok("/Empresa/Get", new { id })["Enderecos"].Select(e => (string)e["Linha1"]).OrderBy(l => l));
        }

        /// <summary>A grade of two sizes, P and M, saved and read back as the product screen takes it.</summary>
        JToken Grade(string chave)
        {
            var grade = (JObject)site.Ok("/Grade/PrepareNewPosicao", new { item = new { ID = Guid.NewGuid(), Nome = "G" + chave, Ativo = true } });
            grade = (JObject)site.Ok("/Grade/PrepareNewPosicao", new { item = grade });
            grade["Posicoes"][0]["Codigo"] = grade["Posicoes"][0]["Nome"] = "P";
            grade["Posicoes"][1]["Codigo"] = grade["Posicoes"][1]["Nome"] = "M";
            site.Ok("/Grade/Save", new { item = grade });
            return site.Ok("/Grade/Get", new { id = grade["ID"] });
        }

        [Fact]
        public void Produto_ABarcodeThenAVariantAsTheScreenLeavesItAndItsBarcodes_SavedReadBackAndSavedAgain()
        {
            var chave = Guid.NewGuid().ToString("N").Substring(0, 8);

            // first one barcode typed, no variant yet (the empty list reaches the save as null)
            var produto = (JObject)site.Ok("/Produto/PrepareNew");
            produto["Codigo"] = "P" + chave;
            produto["Nome"] = "Produto " + chave;
            produto["Grade"] = Grade(chave);
            produto = (JObject)site.Ok("/Produto/PrepareNewCodigoBarra", new { item = produto });
            produto["CodigosBarra"][0]["Codigo"] = "7" + chave;
            var id = site.Ok("/Produto/Save", new { item = produto })["ID"];

            // then a variant as the screen leaves it (no name, sales period without dates) and its barcodes per size
            produto = (JObject)site.Ok("/Produto/PrepareNewVariante", new { item = site.Ok("/Produto/Get", new { id }) });
            site.Ok("/Produto/Save", new { item = site.Ok("/Produto/GenerateCodigoBarra", new { item = produto }) });
            site.Ok("/Produto/Save", new { item = site.Ok("/Produto/Get", new { id }) });

            var lido = site.Ok("/Produto/Get", new { id });
            Assert.Single(lido["Variantes"]);
            Assert.Equal(3, lido["CodigosBarra"].Count());
            Assert.Contains(lido["CodigosBarra"], c => (string)c["Codigo"] == "7" + chave);

            // the typed barcode removed while the product is in development: gone, the others stay
            foreach (var codigo in lido["CodigosBarra"])
                codigo["Deleted"] = (string)codigo["Codigo"] == "7" + chave;
            site.Ok("/Produto/Save", new { item = lido });
            Assert.Equal(lido["CodigosBarra"].Where(c => !(bool)c["Deleted"]).Select(c => (string)c["Codigo"]),
                site.Ok("/Produto/Get", new { id })["CodigosBarra"].Select(c => (string)c["Codigo"]));
            Assert.Equal(JTokenType.Null, site.Ok("/CodigoBarra/Get", new { codigoBarra = "7" + chave }).Type);
        }

        [Fact]
        public void Produto_AVariantDeletedWhileTheOtherVariantsCodesAreSwitchedOffAndOneTyped_TakesItsCodesAlong()
        {
            var chave = Guid.NewGuid().ToString("N").Substring(0, 8);

            // variants 001 and 002 (named, as deleting one asks) and their barcodes per size
            var produto = (JObject)site.Ok("/Produto/PrepareNew");
            produto["Codigo"] = produto["Nome"] = "P" + chave;
            produto["Grade"] = Grade(chave);
            produto = (JObject)site.Ok("/Produto/PrepareNewVariante", new { item = site.Ok("/Produto/PrepareNewVariante", new { item = produto }) });
            foreach (var variante in produto["Variantes"])
                variante["Nome"] = "Cor " + variante["Codigo"];
            var id = site.Ok("/Produto/Save", new { item = site.Ok("/Produto/GenerateCodigoBarra", new { item = produto }) })["ID"];

            // in one save: 001 deleted, 002's codes switched off and a code typed
            produto = (JObject)site.Ok("/Produto/Get", new { id });
            var primeira = produto["Variantes"].First(v => (string)v["Codigo"] == "001");
            primeira["Deleted"] = true;
            foreach (var codigo in produto["CodigosBarra"])
                codigo["Ativo"] = (string)codigo["SKU"]["Variante"]["ID"] == (string)primeira["ID"];
            produto = (JObject)site.Ok("/Produto/PrepareNewCodigoBarra", new { item = produto });
            produto["CodigosBarra"].Last()["Codigo"] = "8" + chave;
            site.Ok("/Produto/Save", new { item = produto });

            Assert.Equal(new[] { "8" + chave + " True", $"P{chave}002M False", $"P{chave}002P False" },
                site.Ok("/Produto/Get", new { id })["CodigosBarra"].Select(c => c["Codigo"] + " " + c["Ativo"]).OrderBy(c => c));
            // 001's codes are gone: not found, and another product takes one
            Assert.Equal(JTokenType.Null, site.Ok("/CodigoBarra/Get", new { codigoBarra = $"P{chave}001M" }).Type);
            var outro = (JObject)site.Ok("/Produto/PrepareNewCodigoBarra", new { item = site.Ok("/Produto/PrepareNew") });
            outro["Codigo"] = outro["Nome"] = "Q" + chave;
            outro["CodigosBarra"][0]["Codigo"] = $"P{chave}001M";
            site.Ok("/Produto/Save", new { item = outro });
        }

        [Fact]
        public void Transportadora_ListsOnlyCarriers_AndAddStartsACarrier()
        {
            var chave = Guid.NewGuid().ToString("N");
            var empresa = site.Ok("/Empresa/PrepareNew");
            empresa["RazaoSocial"] = empresa["Nome"] = "Empresa " + chave;
            site.Ok("/Empresa/Save", new { item = empresa });

            var add = Tela("/Transportadora/Add");
            var transportadora = site.Ok((string)add["acoes"]["prepareNew"]);
            Assert.True((bool)transportadora["IndicaTransportadora"]);
            transportadora["RazaoSocial"] = transportadora["Nome"] = "Transportadora " + chave;
            site.Ok((string)add["acoes"]["save"], new { item = transportadora });

            var lista = Tela("/Transportadora/Index");
            var filtro = new JObject { ["chaves"] = chave, ["skip"] = 0, ["take"] = 20 };
            filtro.Merge(lista["parametros"]);
            Assert.Equal(new[] { "Transportadora " + chave }, site.Ok((string)lista["acoes"]["getAll"], filtro).Select(e => (string)e["Nome"]));
            Assert.Equal(1, (int)site.Ok((string)lista["acoes"]["count"], filtro));
        }

        [Fact]
        public void CheckModulos_FindsARouteUnderSeveralMainModules()
        {
            var chave = Guid.NewGuid().ToString("N");
            var rotas = new[] { "a", "b" }.Select(n =>
            {
                var rota = Sistema("/Rota/PrepareNew");
                rota["Codigo"] = "state-" + n + chave;
                rota["Url"] = "/" + n + chave;
                rota["UrlTemplate"] = "/Home/Index";
                rota["Controlador"] = "HomeController";
                return Sistema("/Rota/Save", new { item = rota });
            }).ToList();
            // the first route under three main-module entries, the second only under another module
            var modulos = new[] { "M1", "M2", "M3", "X" };
            var navegacoes = modulos.Select(m =>
            {
                var navegacao = Sistema("/Navegacao/PrepareNew");
                navegacao["Nome"] = m + chave;
                navegacao["Modulo"] = m + chave;
                navegacao["ModuloPrincipal"] = m == "X" ? "Y" + chave : m + chave;
                navegacao["Rota"]["Codigo"] = rotas[m == "X" ? 1 : 0]["Codigo"];
                return Sistema("/Navegacao/Save", new { item = navegacao });
            }).ToList();
            try
            {
                // a saved route's template is lower-cased (Rota.Prepare), and still opens its screen
                Call(HttpMethod.Get, (string)rotas[0]["UrlTemplate"], DatabaseFixture.Administrador);
                var check = Sistema("/Config/CheckModulos");
                Func<string, string[]> nossas = lista => check[lista].Select(r => (string)r["Codigo"]).Where(c => c.EndsWith(chave)).ToArray();
                Assert.Equal(new[] { "state-a" + chave }, nossas("comNavegacaoDuplicada"));
                Assert.Equal(new[] { "state-a" + chave }, nossas("comModuloPrincipal"));
                Assert.Equal(new[] { "state-b" + chave }, nossas("semModuloPrincipal"));
            }
            finally
            {
                navegacoes.ForEach(n => Sistema("/Navegacao/Delete", new { id = n["ID"] }));
                rotas.ForEach(r => Sistema("/Rota/Delete", new { id = r["ID"] }));
            }
        }
    }
}
