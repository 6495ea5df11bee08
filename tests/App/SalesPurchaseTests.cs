/*
 * Exercises the retail-sale chart and dynamic query, purchase and supply orders, retail-sale items
 * and receivable cards over http. Rows no screen creates are written straight into
 * AppSite.Database through Sql, and Objeto gives each one its [Object] row first. Other records go
 * through Ok calls with the JSON the screens post, and the tests check what Get, lists and counts
 * return. A random key in codes keeps sums, counts and filters to a test's own rows in the shared
 * database.
 */
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ralmelio.tests.App
{
    /// <summary>
    /// Retail-sale charts and dynamic query, purchase orders and receivable cards through the back
    /// office over http, with the JSON bodies the screens post.
    /// </summary>
    [Collection("App")]
    public class SalesPurchaseTests
    {
        /// <summary>
        /// The shared fixture of the "App" collection, injected by xUnit.
        /// </summary>
        readonly AppSite site;

        public SalesPurchaseTests(AppSite site)
        {
            this.site = site;
        }

        // Sales are made by the store's POS and reach the site's database by sync; no screen makes them.
        static void Sql(string texto, params object[] valores)
            => ralmelio.tests.Api.ApiSite.ExecuteOn(AppSite.Database, texto, valores);

        static Guid Objeto(string codigo)
        {
            var id = Guid.NewGuid();
            Sql("insert into [Object] ([ID], [Code], [Name]) values (@p0, @p1, @p1)", id, codigo);
            return id;
        }

        [Fact]
        public void VendaVarejo_ChartGrupoKeepsToThePeriod_AndDynamicQueryGroupsByStoreUnderTwoConditions()
        {
            var chave = Guid.NewGuid().ToString("N").Substring(0, 8);
            var lojas = new[] { Objeto("S1" + chave), Objeto("S2" + chave) };
            // Each store's BusinessUnit row takes the ID of its Object row and its code as
            // StoreCode.
            Sql("insert into [BusinessUnit] ([ID], [StoreCode]) values (@p0, @p1), (@p2, @p3)", lojas[0], "S1" + chave, lojas[1], "S2" + chave);
            // One product per group, G1 and G2, each with its own group object and one SKU;
            // skus[0] is in G1 and skus[1] in G2.
            var skus = new[] { "G1", "G2" }.Select(grupo =>
            {
                Guid produto = Objeto("P" + grupo + chave), sku = Guid.NewGuid();
                Sql("insert into [Product] ([ID], [MainGroupOfProductID]) values (@p0, @p1)", produto, Objeto(grupo + chave));
                Sql("insert into [SKU] ([ID], [ProductID]) values (@p0, @p1)", sku, produto);
                return sku;
            }).ToArray();
            // Each sale is a ticket with one item of quantity 1, whose Amount equals the ticket's
            // PaidAmount.
            Action<Guid, Guid, DateTime, decimal> venda = (loja, sku, emissao, valor) =>
            {
                var id = Objeto("V" + chave);
                Sql("insert into [RetailTicket] ([ID], [BusinessUnitID], [DateOfIssue], [PaidAmount]) values (@p0, @p1, @p2, @p3)", id, loja, emissao, valor);
                Sql("insert into [RetailTicketItem] ([ID], [RetailTicketID], [Sequence], [SKUID], [Qtty], [Amount], [IsCancelled], [IsChanged]) values (@p0, @p1, 1, @p2, 1, @p3, '0', '0')", Guid.NewGuid(), id, sku, valor);
            };
            // For today's period, G1 gets 130 + 20 = 150 across both stores and G2 gets 45; the
            // 200 from a year ago falls outside it.
            venda(lojas[0], skus[0], DateTime.Today, 130m);
            venda(lojas[0], skus[1], DateTime.Today, 45m);
            venda(lojas[1], skus[0], DateTime.Today, 20m);
            venda(lojas[0], skus[0], DateTime.Today.AddYears(-1), 200m);

            // The R$ series: [name, value] pairs.
            Func<int, string[]> grupos = periodo => site.Ok("/VendaVarejo/ChartGrupo", new { filtro = new { }, tipoPeriodo = periodo })[0]["data"]
                .Where(a => a.Value<string>(0).EndsWith(chave)).Select(a => a.Value<string>(0) + "=" + a.Value<decimal>(1).ToString("0.00", CultureInfo.InvariantCulture)).ToArray();
            // Period type 0 gives G1 = 150.00 and G2 = 45.00; only groups ending in this test's
            // key are kept.
            Assert.Equal(new[] { "G1" + chave + "=150.00", "G2" + chave + "=45.00" }, grupos(0));
            Assert.Empty(grupos(1));

            // Groups by store code and sums ValorPago, with one condition on the store code
            // against the key and one on count(*) against "2".
            var consulta = new
            {
                Expressoes = new[]
                {
                    new { Sequencia = 1, Rotulo = "Loja", Expressao = "[Filial.CodigoLoja]", Tipo = 0 },
                    new { Sequencia = 2, Rotulo = "Total", Expressao = "sum(ValorPago)", Tipo = 1 },
                },
                Contendo = new[]
                {
                    new { Expressao = "[Filial.CodigoLoja]", OperadorComparativo = 7, Valor1 = chave },
                    new { Expressao = "count(*)", OperadorComparativo = 3, Valor1 = "2" },
                },
            };
            var linhas = ((JArray)site.Ok("/VendaVarejo/GetConsultaAnaliticaVendaVarejo", new { filtro = new { }, consultaDinamica = consulta }))
                .OrderBy(a => a.Value<string>("Loja")).Select(a => a.Value<string>("Loja") + "=" + a.Value<decimal>("Total").ToString("0.00", CultureInfo.InvariantCulture));
            // The empty filter takes in the year-old ticket: store S1 has three tickets, 130 + 45
            // + 200 = 375, while S2's single ticket of 20 does not pass the count condition.
            Assert.Equal(new[] { "S1" + chave + "=375.00" }, linhas);
        }

        [Fact]
        public void PedidoCompra_PrepareNewSaveGet_ItemsToDeliver_AndGetByPedidoCompra()
        {
            var pedido = (JObject)site.Ok("/PedidoCompra/PrepareNew");
            // PrepareNew is expected to fill Responsavel with the signed-in user's login.
            Assert.Equal("admin", pedido.Value<string>("Responsavel"));
            pedido["Fornecedor"] = JObject.FromObject(new { Empresa = new { ID = Guid.NewGuid() } });
            pedido["Filial"] = JObject.FromObject(new { Empresa = new { ID = Guid.NewGuid() } });
            // Two items whose quantities 5 and 3 are set only on their single position's Total;
            // every quantity at item level is 0.
            var ids = new[] { Guid.NewGuid(), Guid.NewGuid() };
            pedido["Itens"] = new JArray(new[] { 5, 3 }.Select((quantidade, i) => JObject.FromObject(new
            {
                ID = ids[i], Sequencia = i + 1, PedidoCompra = new { ID = pedido["ID"] },
                Produto = new { ID = Guid.NewGuid() }, Variante = new { ID = Guid.NewGuid() }, PrecoUnitario = 10m, PrecoLiquido = 8m,
                Quantidade = new { Total = 0, Entregar = 0, Entregue = 0, Cancelada = 0 },
                Posicoes = new[] { new { ID = Guid.NewGuid(), Item = new { ID = ids[i] }, SKU = new { ID = Guid.NewGuid() }, Quantidade = new { Total = quantidade, Entregar = 0, Entregue = 0, Cancelada = 0 } } },
            })));
            // Save assigns the order's Codigo, which is used below to list its items.
            var codigo = site.Ok("/PedidoCompra/Save", new { item = pedido }).Value<string>("Codigo");

            var lido = site.Ok("/PedidoCompra/Get", new { id = pedido["ID"] });
            var itens = (JArray)lido["Itens"];
            // Get is expected to derive each item's Entregar from its positions: 5 and 3.
            Assert.Equal(new[] { 5.0, 3.0 }, itens.OrderBy(a => a.Value<int>("Sequencia")).Select(a => a["Quantidade"].Value<double>("Entregar")));
            var porPedido = (JArray)site.Ok("/PedidoCompra/GetByPedidoCompra", new { pedidoCompra = new { Codigo = codigo } });
            Assert.Equal(new[] { 5.0, 3.0 }, porPedido.OrderBy(a => a.Value<int>("Sequencia")).Select(a => a["Quantidade"].Value<double>("Total")));
            Assert.All(porPedido, a => Assert.Equal(codigo, a["PedidoCompra"].Value<string>("Codigo")));

            // Read back and saved again as it came, the order keeps its prices: 8 units at 10 less 2.
            site.Ok("/PedidoCompra/Save", new { item = lido });
            lido = site.Ok("/PedidoCompra/Get", new { id = pedido["ID"] });
            // The subtotal uses the gross unit price: 8 units × 10 = 80, not 8 × 8.
            Assert.Equal(80m, lido["Valor"].Value<decimal>("Subtotal"));
            Assert.All(lido["Itens"], a => Assert.Equal(2m, a.Value<decimal>("DescontoUnitario")));
        }

        [Fact]
        public void PedidoAbastecimento_PrepareNewByPlano_TopsUpFromThePlanBranchStock_AndShowsTheOrigins()
        {
            var chave = Guid.NewGuid().ToString("N").Substring(0, 8);
            Guid loja = Objeto("L" + chave), origem = Objeto("O" + chave), produto = Objeto("P" + chave);
            Sql("insert into [BusinessUnit] ([ID], [StoreCode]) values (@p0, @p1), (@p2, @p3)", loja, "L" + chave, origem, "O" + chave);
            Sql("insert into [Product] ([ID]) values (@p0)", produto);
            // Stock is kept per variant by the movements: 8 + 5 in the plan's branch, 20 in the origin.
            Sql("insert into [Stock] ([ID], [BusinessUnitID], [ProductID], [Qtty]) values (@p0, @p1, @p2, 8), (@p3, @p1, @p2, 5), (@p4, @p5, @p2, 20)",
                Guid.NewGuid(), loja, produto, Guid.NewGuid(), Guid.NewGuid(), origem);
            // A plan for branch loja with one product, ideal stock 15 and critical stock 5.
            var plano = site.Ok("/PlanoAbastecimento/Save", new { item = new { ID = Guid.NewGuid(), Codigo = "PA" + chave, Nome = "Plano " + chave, Ativo = true,
                Filial = new { Empresa = new { ID = loja } }, Itens = new[] { new { Produto = new { ID = produto }, EstoqueIdeal = 15, EstoqueCritico = 5 } } } });

            var item = site.Ok("/PedidoAbastecimento/PrepareNewByPlano", new { planoAbastecimento = new { ID = plano["ID"], FiltroPlano = 0 },
                filialOrigem = new { Empresa = new { ID = origem } }, filial = new { Empresa = new { ID = loja } } })["Itens"].Single();
            // SaldoLoja is 8 + 5 = 13, SaldoOrigem is 20, and the quantity to order is the ideal
            // less the branch balance, 15 − 13 = 2.
            Assert.Equal(new[] { 13.0, 20.0, 2.0 }, new[] { "SaldoLoja", "SaldoOrigem", "Qtty" }.Select(a => item.Value<double>(a)));
        }

        [Fact]
        public void VendaVarejo_SavedAgainWithAnotherItem_KeepsBoth()
        {
            var venda = JObject.FromObject(new
            {
                ID = Guid.NewGuid(), Nome = "Venda " + Guid.NewGuid().ToString("N").Substring(0, 8), Emissao = DateTime.Today, Status = 1, Filial = new { CodigoLoja = "L1" },
                Itens = new[] { new { Sequencia = 1, Quantidade = 1, PrecoUnitario = 10, PrecoLiquido = 10, ValorTotal = 10 } }, Pagamentos = new[] { new { Parcela = "1", Tipo = 0, Valor = 10, Vencimento = DateTime.Today } },
            });
            site.Ok("/VendaVarejo/Save", new { item = venda });
            // The same filter by sale ID serves GetAllItem and CountItem.
            var filtro = new { filtro = new { VendaVarejo = new { ID = venda["ID"] } } };
            // The items become the stored item, as GetAllItem returns it, plus a new sequence-2
            // item.
            venda["Itens"] = new JArray(site.Ok("/VendaVarejo/GetAllItem", filtro).Single(), JObject.FromObject(new { Sequencia = 2, Quantidade = 1, PrecoUnitario = 5, PrecoLiquido = 5, ValorTotal = 5 }));
            site.Ok("/VendaVarejo/Save", new { item = venda });
            // A count of 2 means the second save neither duplicated nor dropped the first item.
            Assert.Equal(2, site.Ok("/VendaVarejo/CountItem", filtro).Value<int>());
        }

        [Fact]
        public void CartaoReceber_ThreeInstalments_OneCardByCode_AndAReceiptLowersTheCard()
        {
            var cartao = (JObject)site.Ok("/CartaoReceber/PrepareNew");
            cartao["Nome"] = "Cartão " + Guid.NewGuid().ToString("N").Substring(0, 8);
            cartao["ValorOriginal"] = 120.50m;
            cartao["NumeroParcelas"] = 3;
            // The saved card comes back with its Codigo and its three generated instalments.
            cartao = (JObject)site.Ok("/CartaoReceber/Save", new { item = cartao });
            Assert.Equal(1, site.Ok("/CartaoReceber/Count", new { chaves = cartao["Codigo"] }).Value<int>());

            // Instalments are labelled with two digits; "01" is the first.
            var parcela = cartao["Parcelas"].Single(a => a.Value<string>("Parcela") == "01");
            // The instalment is reloaded on its own, then PrepareNewLiquidacao adds one receipt
            // entry to it.
            parcela = site.Ok("/CartaoReceber/PrepareNewLiquidacaoCartaoReceber", new { item = site.Ok("/CartaoReceber/GetParcelaCartaoReceber", new { id = parcela["ID"] }) });
            parcela["Liquidacoes"].Single()["Valor"] = 15m;
            site.Ok("/CartaoReceber/SaveParcelaCartaoReceber", new { item = parcela });

            cartao = (JObject)site.Ok("/CartaoReceber/Get", new { id = cartao["ID"] });
            // 120.50 − 15 = 105.50 is still open, both on the card and in the sum over its
            // instalments.
            Assert.Equal(105.50m, cartao.Value<decimal>("ValorEmAberto"));
            Assert.Equal(105.50m, cartao["Parcelas"].Sum(a => a.Value<decimal>("ValorEmAberto")));

            // with instalment 02 marked deleted, the one added follows 03
            cartao["Parcelas"].Single(a => a.Value<string>("Parcela") == "02")["Deleted"] = true;
            Assert.Equal("04", site.Ok("/CartaoReceber/PrepareNewParcelaCartaoReceber", new { item = cartao })["Parcelas"].Last().Value<string>("Parcela"));
        }
    }
}
