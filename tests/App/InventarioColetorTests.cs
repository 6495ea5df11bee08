using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ralmelio.tests.App
{
    /// <summary>A collector's count file imported into an inventory through the back office.</summary>
    [Collection("App")]
    public class InventarioColetorTests
    {
        readonly AppSite site;

        public InventarioColetorTests(AppSite site)
        {
            this.site = site;
        }

        [Fact]
        public void ImportarContagemColetor_ArquivoComLinhasCRLF_LeCadaCodigoComSuaQuantidade()
        {
            // Barcodes no product has: each is reported by its own code with the quantity read for it.
            string a = "A" + Guid.NewGuid().ToString("N").Substring(0, 12), b = "B" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var arquivo = new StringContent(a + "\r\n" + b + ";3\r\n" + a + "\r\n");
            arquivo.Headers.ContentType = new MediaTypeHeaderValue("text/plain");
            var form = new MultipartFormDataContent { { new StringContent(Guid.NewGuid().ToString()), "ID" }, { arquivo, "file", "contagem.txt" } };

            var json = site.Post("/Inventario/ImportarContagemColetor", form);

            Assert.True(json.Value<int>("Status") == 0, json.ToString());
            Assert.Equal(new[] { a + " 2 O produto " + a + " não pode ser encontrado.", b + " 3 O produto " + b + " não pode ser encontrado." },
                JArray.Parse(json.Value<string>("Message")).Select(e => $"{e["CodigoBarra"]} {e["Quantidade"]} {e["Excecao"]}"));
        }
    }
}
