/*
 * Checks round trips through the back office over http: entities are prepared, saved and read back
 * to confirm that fields survive, and stock figures are checked after packing lists and an
 * inventory adjustment. Produto builds a two-colour, two-size product. Romaneio posts a finished
 * packing list of quantities per colour and size for that product at a branch. Estoque renders
 * that branch's stock per colour as text. Names get a random suffix from Chave, and each stock
 * test uses a new branch GUID, so rows from other runs or tests don't enter the counts.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ralmelio.tests.App
{
    /// <summary>
    /// Values the back office saves and reads back through the schema's views, and the stock the
    /// schema's procedures compute (per size, and after an inventory adjustment), over http as the
    /// screens post them.
    /// </summary>
    [Collection("App")]
    public class ReadBackTests
    {
        readonly AppSite site;

        public ReadBackTests(AppSite site)
        {
            this.site = site;
        }

        /// <summary>
        /// The prefix followed by ten hex digits of a new GUID, so that filters on it match only
        /// this run's rows.
        /// </summary>
        static string Chave(string prefixo) => prefixo + Guid.NewGuid().ToString("N").Substring(0, 10);

        [Fact]
        public void Colecao_NaturezaOperacao_PedidoVarejo_ReadBackWhatWasSaved()
        {
            var chave = Chave("C");
            // Both collections share the key as a name prefix, so the Count below must match
            // exactly these two.
            var colecao = site.Ok("/Colecao/Save", new { item = new { Nome = chave + " A", Ativo = true, Temporada = 0, CanalVenda = new { Catalogo = true } } })["ID"];
            site.Ok("/Colecao/Save", new { item = new { Nome = chave + " B", Ativo = true, Temporada = 0 } });
            Assert.Equal(2, site.Ok("/Colecao/Count", new { chaves = chave, temporada = 0 }).Value<int>());
            Assert.True(site.Ok("/Colecao/Get", new { id = colecao })["CanalVenda"].Value<bool>("Catalogo"));

            var natureza = (JObject)site.Ok("/NaturezaOperacao/PrepareNew");
            natureza["Nome"] = chave;
            natureza["Mercado"] = 1;
            // The save only needs an ID for the group; Mercado 1 is the value read back.
            natureza["GrupoFiscalOperacao"] = new JObject { ["ID"] = Guid.NewGuid() };
            var id = site.Ok("/NaturezaOperacao/Save", new { item = natureza })["ID"];
            Assert.Equal(1, site.Ok("/NaturezaOperacao/Get", new { id })["Mercado"].Value<int>());

            var empresa = (JObject)site.Ok("/Empresa/PrepareNew");
            empresa["Codigo"] = empresa["Nome"] = empresa["RazaoSocial"] = chave;
            // The new company's ID becomes the order's branch.
            var filial = site.Ok("/Empresa/Save", new { item = empresa })["ID"];
            var pedido = Guid.NewGuid();
            // Items total 80 + 30 = 110, matched by a single payment of 110.
            site.Ok("/PedidoVarejo/Save", new
            {
                item = new
                {
                    ID = pedido, Nome = chave, Emissao = DateTime.Today, Status = 0, Filial = new { Empresa = new { ID = filial } },
                    Itens = new[] { new { Sequencia = 1, Quantidade = 1, ValorTotal = 80m }, new { Sequencia = 2, Quantidade = 1, ValorTotal = 30m } },
                    Pagamentos = new[] { new { Parcela = 1, Tipo = 0, Valor = 110m, Vencimento = DateTime.Today } },
                }
            });
            var pagamentos = site.Ok("/PedidoVarejo/GetAllPagamento", new { filtro = new { PedidoVarejo = new { ID = pedido } } });
            Assert.Equal(new[] { 110m }, pagamentos.Select(a => a.Value<decimal>("Valor")));
            // The count filters on the branch company's Codigo, which is the chave, so only this
            // order matches.
            Assert.Equal(1, site.Ok("/PedidoVarejo/Count", new { filtro = new { Filial = new { Empresa = new { Codigo = chave } } } }).Value<int>());

            // Adds a third line to the order as read back and saves it again. Sorted sequences of
            // exactly 1, 2, 3 show that the first two lines were kept, neither lost nor
            // duplicated.
            var salvo = site.Ok("/PedidoVarejo/Get", new { id = pedido });
            ((JArray)salvo["Itens"]).Add(JObject.FromObject(new { Sequencia = 3, Quantidade = 1, ValorTotal = 10m }));
            site.Ok("/PedidoVarejo/Save", new { item = salvo });
            Assert.Equal(new[] { 1, 2, 3 }, site.Ok("/PedidoVarejo/Get", new { id = pedido })["Itens"].Select(i => i.Value<int>("Sequencia")).OrderBy(s => s));
        }

        [Theory]
        [InlineData("Pagar", "Fornecedor", 1)]     // Abatimento
        [InlineData("Receber", "Cliente", 10)]     // DescontoIncondicional, an abatement of receivables
        public void Fatura_AbatementOnATitulo_ReadsBackAndTotalizes(string tipo, string parte, int abatimento)
        {
            // Fatura{tipo} picks the payable or receivable controller, and parte names the
            // matching counterparty field.
            var fatura = (JObject)site.Ok($"/Fatura{tipo}/PrepareNew");
            fatura["Nome"] = Chave("F");
            fatura["ValorOriginal"] = 100m;
            // 100 over two instalments gives two titles, which the Linhas total below counts.
            fatura["NumeroParcelas"] = 2;
            fatura[parte] = new JObject { ["Empresa"] = new JObject { ["ID"] = Guid.NewGuid() } };
            var id = site.Ok($"/Fatura{tipo}/Save", new { item = fatura })["ID"];

            var titulo = site.Ok($"/Fatura{tipo}/Get", new { id })["Titulos"][0];
            // The prepare call returns the title with a liquidation at index 0, which is set to
            // the case's abatement Tipo and a value of 10.
            titulo = site.Ok($"/Fatura{tipo}/PrepareNewLiquidacaoTitulo{tipo}", new { titulo });
            titulo["Liquidacoes"][0]["Tipo"] = abatimento;
            titulo["Liquidacoes"][0]["Valor"] = 10m;
            site.Ok($"/Fatura{tipo}/SaveTitulo{tipo}", new { item = titulo });

            // 10 abated on one title of a 100 fatura shows on the fatura as ValorAbatido 10, and
            // over both titles as ValorAtualizado 100 - 10 = 90.
            Assert.Equal(10m, site.Ok($"/Fatura{tipo}/Get", new { id }).Value<decimal>("ValorAbatido"));
            var totais = site.Ok($"/Fatura{tipo}/TotalizeTitulo{tipo}", new { filtro = new { Fatura = new { ID = id } } });
            Assert.Equal(2, totais.Value<int>("Linhas"));
            Assert.Equal(10m, totais.Value<decimal>("ValorAbatido"));
            Assert.Equal(90m, totais.Value<decimal>("ValorAtualizado"));
        }

        [Theory]
        [InlineData("Pagar", "Fornecedor")]
        [InlineData("Receber", "Cliente")]
        public void Fatura_FirstDueOnThe31st_NextTituloFallsOnTheMonthsLastDay(string tipo, string parte)
        {
            var fatura = (JObject)site.Ok($"/Fatura{tipo}/PrepareNew");
            fatura["Nome"] = Chave("F");
            fatura["ValorOriginal"] = 100m;
            fatura["NumeroParcelas"] = 2;
            // With no fixed day of the month, the second due date follows from the first due date
            // alone.
            fatura["Sugestao"]["DiaVencimentoNoMes"] = null;
            fatura["Sugestao"]["PrimeiroVencimento"] = new DateTime(2027, 1, 31);
            fatura[parte] = new JObject { ["Empresa"] = new JObject { ["ID"] = Guid.NewGuid() } };
            var id = site.Ok($"/Fatura{tipo}/Save", new { item = fatura })["ID"];

            var vencimentos = site.Ok($"/Fatura{tipo}/Get", new { id })["Titulos"].Select(a => a.Value<DateTime>("VencimentoOriginal").Date).OrderBy(a => a);
            // A first due date on the 31st moves to the 28th in the following, shorter month
            // instead of running over into the month after it.
            Assert.Equal(new[] { new DateTime(2027, 1, 31), new DateTime(2027, 2, 28) }, vencimentos);
        }

        [Fact]
        public void CartaoPagar_ParcelaWithLiquidacao_ReadsBackTheLiquidacao()
        {
            var cartao = (JObject)site.Ok("/CartaoPagar/PrepareNew");
            cartao["Nome"] = Chave("K");
            // The card is saved first; the parcel is then prepared from the card object itself.
            site.Ok("/CartaoPagar/Save", new { item = cartao });

            var parcela = (JObject)site.Ok("/CartaoPagar/PrepareNewParcelaCartaoPagar", new { cartao });
            parcela["Nome"] = Chave("K");
            parcela["ValorOriginal"] = 50m;
            // A single liquidation of 20 on a 50 parcel; reading back by the parcel's ID expects
            // exactly that one value.
            parcela["Liquidacoes"] = new JArray { new JObject { ["Tipo"] = 0, ["Valor"] = 20m, ["Data"] = DateTime.Today } };
            site.Ok("/CartaoPagar/SaveParcelaCartaoPagar", new { item = parcela });

            var liquidacoes = site.Ok("/CartaoPagar/GetAllLiquidacaoCartaoPagar", new { filtro = new { Parcela = new { ID = parcela["ID"] } } });
            Assert.Equal(new[] { 20m }, liquidacoes.Select(a => a.Value<decimal>("Valor")));
        }

        /// <summary>A product of two colours on a grade of two sizes (P, M), with two media.</summary>
        JObject Produto()
        {
            var grade = new JObject { ["ID"] = Guid.NewGuid(), ["Nome"] = Chave("G"), ["Ativo"] = true };
            // Each PrepareNewPosicao call returns the grade with one more position, so two calls
            // give indexes 0 and 1 for P and M.
            grade = (JObject)site.Ok("/Grade/PrepareNewPosicao", new { item = grade });
            grade = (JObject)site.Ok("/Grade/PrepareNewPosicao", new { item = grade });
            grade["Posicoes"][0]["Codigo"] = "1"; grade["Posicoes"][0]["Nome"] = "P";
            grade["Posicoes"][1]["Codigo"] = "2"; grade["Posicoes"][1]["Nome"] = "M";
            site.Ok("/Grade/Save", new { item = grade });

            var produto = (JObject)site.Ok("/Produto/PrepareNew");
            produto["Codigo"] = Chave("P");
            produto["Nome"] = "Produto " + produto["Codigo"];
            // The grade is taken from Get, so the product carries it as saved.
            produto["Grade"] = site.Ok("/Grade/Get", new { id = grade["ID"] });
            produto["VariacaoPreco"] = 1;
            produto["VariacaoCusto"] = 2;
            // Each pass adds one variant and one media. Index i addresses the entry just added,
            // which relies on new entries being appended at the end.
            for (var i = 0; i < 2; i++)
            {
                produto = (JObject)site.Ok("/Produto/PrepareNewVariante", new { item = produto });
                produto["Variantes"][i]["Nome"] = "Cor " + i;
                produto["Variantes"][i]["Ativa"] = true;
                produto["Variantes"][i]["PeriodoVendas"] = new JObject { ["Inicio"] = DateTime.Today, ["Termino"] = DateTime.Today.AddYears(1) };
                produto = (JObject)site.Ok("/Produto/PrepareNewMidia", new { item = produto });
                produto["Midias"][i]["Titulo"] = "Foto " + i;
                produto["Midias"][i]["Url"] = $"http://127.0.0.1/{produto["Codigo"]}/{i}.jpg";
            }
            site.Ok("/Produto/Save", new { item = produto });
            // Returns the product as Get reads it, including the SKUs that callers and the SKU
            // count rely on.
            return (JObject)site.Ok("/Produto/Get", new { id = produto["ID"] });
        }

        [Fact]
        public void Produto_SaveGet_ReadsBackItsVariationsAndMedia()
        {
            var produto = Produto();

            Assert.Equal(new[] { "Foto 0", "Foto 1" }, produto["Midias"].Select(a => a.Value<string>("Titulo")));
            Assert.Equal(1, produto.Value<int>("VariacaoPreco"));
            Assert.Equal(2, produto.Value<int>("VariacaoCusto"));
            // Two variants times two sizes give four SKUs.
            Assert.Equal(4, produto["SKUs"].Count());
        }

        [Fact]
        public void TabelaPreco_PrecoProdutoOnPromotion_ReadsBackItsEnd()
        {
            var tabela = (JObject)site.Ok("/TabelaPreco/PrepareNew");
            tabela["Nome"] = Chave("T");
            var periodo = new JObject { ["Inicio"] = DateTime.Today, ["Termino"] = DateTime.Today.AddDays(7) };
            tabela["PrecosProdutos"] = new JArray(new JObject { ["ID"] = Guid.NewGuid(), ["Produto"] = new JObject { ["ID"] = Guid.NewGuid() }, ["Preco1"] = 10m, ["Promocao"] = new JObject { ["Periodo"] = periodo } });
            site.Ok("/TabelaPreco/Save", new { item = tabela });
            // Single fails unless the table holds exactly the one price saved.
            var preco = site.Ok("/TabelaPreco/GetAllPrecoProduto", new { tabelaPrecoID = tabela["ID"] }).Single();
            Assert.Equal(DateTime.Today.AddDays(7), preco["Promocao"]["Periodo"].Value<DateTime>("Termino"));
        }

        /// <summary>A finished packing list (Tipo 0 entry, 1 exit) of quantidades[colour][size].</summary>
        void Romaneio(JToken produto, Guid filial, int tipo, int[][] quantidades)
        {
            var romaneio = (JObject)site.Ok("/Romaneio/PrepareNew");
            romaneio["Tipo"] = tipo;
            romaneio["Status"] = 1;
            romaneio["Filial"] = new JObject { ["Empresa"] = new JObject { ["ID"] = filial } };
            // PrepareNewItem fills the items from the product's code. quantities[i][j] then sets
            // variant i at grade position j, which expects two items of two positions each.
            romaneio = (JObject)site.Ok("/Romaneio/PrepareNewItem", new { codigo = produto["Codigo"], romaneio })["Romaneio"];
            for (var i = 0; i < 2; i++)
                for (var j = 0; j < 2; j++)
                    romaneio["Itens"][i]["Posicoes"][j]["Quantidade"] = quantidades[i][j];
            // Prepare runs on the filled packing list, and its answer is what gets saved.
            site.Ok("/Romaneio/Save", new { item = site.Ok("/Romaneio/Prepare", new { romaneio }) });
        }

        /// <summary>The branch's stock per colour: "quantity: size=quantity ...", read as Estoque/Get shows it.</summary>
        string[] Estoque(Guid filial) =>
            site.Ok("/Estoque/GetAll", new { filtro = new { Filial = new { Empresa = new { ID = filial } } } })
                .Select(a => site.Ok("/Estoque/Get", new { id = a["ID"] }))
                .OrderBy(a => a["Variante"].Value<string>("Codigo"))
                .Select(a => a.Value<int>("Quantidade") + ":" + string.Concat(a["Posicoes"]
                    .OrderBy(p => p["SKU"]["Posicao"].Value<string>("Codigo"))
                    .Select(p => " " + p["SKU"]["Posicao"].Value<string>("Nome") + "=" + p.Value<int>("Quantidade"))))
                .ToArray();

        [Fact]
        public void Romaneio_EntryAndExit_GiveTheStockPerSize()
        {
            var produto = Produto();
            var filial = Guid.NewGuid();

            // Entry minus exit: colour 0 has P 6-2=4 and M 4-0=4, for a total of 8; colour 1 has P
            // 3-1=2 and M 5-5=0, for a total of 2.
            Romaneio(produto, filial, 0, new[] { new[] { 6, 4 }, new[] { 3, 5 } });
            Romaneio(produto, filial, 1, new[] { new[] { 2, 0 }, new[] { 1, 5 } });

            Assert.Equal(new[] { "8: P=4 M=4", "2: P=2 M=0" }, Estoque(filial));
        }

        [Fact]
        public void Inventario_Adjustment_ListsStockCountAndDifference_AndMovesTheStock()
        {
            var produto = Produto();
            var filial = Guid.NewGuid();
            // Stock before the count is 5+3=8 for colour 0 and 4+3=7 for colour 1.
            Romaneio(produto, filial, 0, new[] { new[] { 5, 3 }, new[] { 4, 3 } });

            var inventario = (JObject)site.Ok("/Inventario/PrepareNew");
            inventario["Filial"] = new JObject { ["Empresa"] = new JObject { ["ID"] = filial } };
            // Here PrepareNewItem answers with the inventory itself, not wrapped as the packing
            // list's answer is.
            inventario = (JObject)site.Ok("/Inventario/PrepareNewItem", new { codigo = produto["Codigo"], inventario });
            // Counts of 5+2=7 and 2+4=6 give adjustments of P 0, M -1 (total -1) for colour 0 and
            // P -2, M +1 (total -1) for colour 1.
            var contagem = new[] { new[] { 5, 2 }, new[] { 2, 4 } };
            for (var i = 0; i < 2; i++)
                for (var j = 0; j < 2; j++)
                    inventario["Itens"][i]["Posicoes"][j]["Quantidade"] = contagem[i][j];
            var id = site.Ok("/Inventario/Save", new { item = inventario })["ID"];

            Assert.True(site.Ok("/Inventario/GenerateRomaneioAjusteInventario", new { id }).Value<bool>("IndicaAjustado"));

            // take 20 is well above the two expected rows, so paging cannot cut them off.
            var ajustes = site.Ok("/Inventario/GetAllItemAjusteInventario", new { filtro = new { Inventario = new { ID = id } }, take = 20 })
                .OrderBy(a => a["Variante"].Value<string>("Codigo"))
                .Select(a => $"{a["Quantidades"]["EstoqueNaData"]}/{a["Quantidades"]["Contagem"]}/{a["Quantidades"]["Ajuste"]}:" + string.Concat(a["Posicoes"]
                    .OrderBy(p => p["SKU"]["Posicao"].Value<string>("Codigo"))
                    .Select(p => " " + p["SKU"]["Posicao"].Value<string>("Nome") + "=" + p["Quantidades"]["Ajuste"])));
            Assert.Equal(new[] { "8/7/-1: P=0 M=-1", "7/6/-1: P=-2 M=1" }, ajustes);
            // After the adjustment, each colour's stock equals its count.
            Assert.Equal(new[] { "7: P=5 M=2", "6: P=2 M=4" }, Estoque(filial));
        }
    }
}
