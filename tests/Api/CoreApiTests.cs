using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using ralmelio.entities;
using Xunit;

namespace ralmelio.tests.Api
{
    /// <summary>
    /// The core API (003) through its own Startup pipeline as it runs (./run.sh api):
    /// /token, bearer authorization and one master entity's sync round.
    /// </summary>
    [Collection("Api")]
    public class CoreApiTests
    {
        readonly CoreApiSite site;

        public CoreApiTests(CoreApiSite site)
        {
            this.site = site;
        }

        [Fact]
        public void Token_IsIssuedToTheSeededAdministratorAndRefusedForAWrongPassword()
        {
            var issued = site.RequestToken("admin", "admin");
            var body = JObject.Parse(issued.Content.ReadAsStringAsync().Result);
            Assert.Equal(HttpStatusCode.OK, issued.StatusCode);
            Assert.False(string.IsNullOrEmpty((string)body["access_token"]));
            Assert.Equal("bearer", (string)body["token_type"]);
            Assert.Equal("*", issued.Headers.GetValues("Access-Control-Allow-Origin").Single());

            var refused = site.RequestToken("admin", "wrong");
            Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
            Assert.Equal("invalid_grant", (string)JObject.Parse(refused.Content.ReadAsStringAsync().Result)["error"]);
        }

        [Fact]
        public void SyncCall_WithoutToken_IsRefused()
        {
            var sync = new ServicoIntegracaoOrigemDestino { Codigo = "L1", Tipo = ServicoIntegracaoTipoOrigemDestino.Loja, RegistrosPacote = 10 };
            Assert.Equal(HttpStatusCode.Unauthorized, site.Send(HttpMethod.Post, "/BandeiraCartao/GetTakeAsync", sync, null).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, site.Send(HttpMethod.Post, "/BandeiraCartao/GetTakeAsync", sync, "not-a-token").StatusCode);
        }

        [Fact]
        public void BandeiraCartao_SyncRound_SavesLogsHandsOutMarksAndDeletes()
        {
            // Two stores: the change comes from the first and is handed to the second.
            var from = "S" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var to = "S" + Guid.NewGuid().ToString("N").Substring(0, 8);
            site.Execute("insert into [BusinessUnit] ([ID], [StoreCode], [IsStore]) values (@p0, @p1, 1)", Guid.NewGuid(), to);

            var id = Guid.NewGuid();
            var saved = site.Post<ItemChange<BandeiraCartao>>("/BandeiraCartao/SaveAsync", new ItemChange<BandeiraCartao>
            {
                EntityID = id,
                ChangeKind = ChangeKind.Insert,
                Entity = new BandeiraCartao { ID = id, Codigo = from, Nome = "Bandeira " + from, CodigoAfiliacao = "1234", PercentualTaxa = 2.5f, TipoOperacao = BandeiraCartaoTipoOperacao.Crédito },
                SyncIdentification = new ServicoIntegracaoOrigemDestino { Codigo = from, Tipo = ServicoIntegracaoTipoOrigemDestino.Loja, RegistrosPacote = 10 },
            });
            Assert.True(saved.StatusProcess == StatusProcess.Success, saved.ErrorMessage);
            Assert.Equal(id, saved.Entity.ID);
            Assert.Equal(ralmelio.data.Classe.Get("CardBrand"), saved.ClassID);
            // The log filter queued the change, from the first store, for the other destinations.
            Assert.Equal(1, Convert.ToInt32(site.Execute("select count(0) from [CoreSync] where [ObjectID] = @p0 and [OriginCode] = @p1", id, from)));
            site.Execute("exec dbo.GenerateLogs");

            var forStore = new ServicoIntegracaoOrigemDestino { Codigo = to, Tipo = ServicoIntegracaoTipoOrigemDestino.Loja, RegistrosPacote = 1000 };
            var taken = site.Post<List<ItemChange<BandeiraCartao>>>("/BandeiraCartao/GetTakeAsync", forStore).SingleOrDefault(i => i.EntityID == id);
            Assert.NotNull(taken);
            Assert.Equal(from, taken.Entity.Codigo);
            Assert.Equal(ChangeKind.Insert, taken.ChangeKind);
            // The sending store is not handed its own change.
            var back = new ServicoIntegracaoOrigemDestino { Codigo = from, Tipo = ServicoIntegracaoTipoOrigemDestino.Loja, RegistrosPacote = 1000 };
            Assert.DoesNotContain(site.Post<List<ItemChange<BandeiraCartao>>>("/BandeiraCartao/GetTakeAsync", back), i => i.EntityID == id);

            taken.SyncIdentification = forStore;
            var marked = site.Post<ItemChange<BandeiraCartao>>("/BandeiraCartao/SaveStatusAsync", taken);
            Assert.True(marked.StatusProcess == StatusProcess.Success, marked.ErrorMessage);
            Assert.DoesNotContain(site.Post<List<ItemChange<BandeiraCartao>>>("/BandeiraCartao/GetTakeAsync", forStore), i => i.EntityID == id);

            var deleted = site.Post<ItemChange<BandeiraCartao>>("/BandeiraCartao/DeleteAsync", new ItemChange<BandeiraCartao> { EntityID = id, ChangeKind = ChangeKind.Excluir });
            Assert.True(deleted.StatusProcess == StatusProcess.Success, deleted.ErrorMessage);
            Assert.Equal(0, Convert.ToInt32(site.Execute("select count(0) from [Object] where [ID] = @p0", id)));
        }

        /// <summary>A register of that class with the given code, stored as its Object row and its class table's row.</summary>
        void Register(string tabela, Guid id, string code)
        {
            site.Execute("insert into [Object] ([ID], [ClassID], [Code], [Name], [Active]) values (@p0, @p1, @p2, @p2, 1)", id, ralmelio.data.Classe.Get(tabela), code);
            site.Execute($"insert into [{tabela}] ([ID]) values (@p0)", id);
        }

        [Fact]
        public void TipoEntradaSaida_SentWithItsCfopCodes_PointsAtThoseNaturezas()
        {
            var code = "N" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var natureza = Guid.NewGuid();
            Register("TaxOperation", natureza, code);

            var id = Guid.NewGuid();
            var saved = site.Post<ItemChange<TipoEntradaSaida>>("/TipoEntradaSaida/SaveAsync", new ItemChange<TipoEntradaSaida>
            {
                EntityID = id,
                ChangeKind = ChangeKind.Insert,
                Entity = new TipoEntradaSaida { ID = id, Codigo = code, Nome = "Tipo " + code, TipoMovimentacao = IndicadorTipoMovimentacao.Saída, NaturezaOperacaoEstadual = new NaturezaOperacao { Codigo = code }, NaturezaOperacaoInterEstadual = new NaturezaOperacao { Codigo = code } },
                SyncIdentification = new ServicoIntegracaoOrigemDestino { Codigo = "L1", Tipo = ServicoIntegracaoTipoOrigemDestino.Loja, RegistrosPacote = 10 },
            });
            Assert.True(saved.StatusProcess == StatusProcess.Success, saved.ErrorMessage);
            Assert.Equal(natureza, saved.Entity.NaturezaOperacaoEstadual.ID);
            Assert.Equal(natureza, saved.Entity.NaturezaOperacaoInterEstadual.ID);
        }

        [Fact]
        public void NotaFiscalSAT_TwoFromTheSameBranch_AreSavedUnderTheirOwnIds()
        {
            var code = "S" + Guid.NewGuid().ToString("N").Substring(0, 8);
            foreach (var tabela in new[] { "InvoiceSerie", "TaxOperation" })
                Register(tabela, Guid.NewGuid(), code);

            var ids = new[] { Guid.NewGuid(), Guid.NewGuid() };
            foreach (var id in ids)
            {
                var saved = site.Post<ItemChange<NotaFiscal>>("/NotaFiscalSAT/SaveAsync", new ItemChange<NotaFiscal>
                {
                    EntityID = id,
                    ChangeKind = ChangeKind.Insert,
                    Entity = new NotaFiscal { ID = id, Emitente = new Empresa { Codigo = "L1" }, Destinatario = new Empresa { Codigo = "L1" }, Consumidor = new Contato(), Serie = new SerieNF { Codigo = code }, NaturezaOperacao = new NaturezaOperacao { Codigo = code }, Itens = new List<ItemNotaFiscal>(), TipoMovimentacao = IndicadorTipoMovimentacao.Saída, Origem = NotaFiscalOrigem.Venda, TipoFrete = TipoFrete.Nenhum },
                    SyncIdentification = new ServicoIntegracaoOrigemDestino { Codigo = "L1", Tipo = ServicoIntegracaoTipoOrigemDestino.Loja, RegistrosPacote = 10 },
                });
                Assert.True(saved.StatusProcess == StatusProcess.Success, saved.ErrorMessage);
                Assert.Equal(id, saved.Entity.ID);
            }
            Assert.Equal(2, Convert.ToInt32(site.Execute("select count(0) from [Invoice] where [ID] in (@p0, @p1)", ids[0], ids[1])));
        }

        [Fact]
        public void Estoque_SavedAgainAsItCameBack_KeepsItsLastEntryDate()
        {
            var code = "P" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var produto = Guid.NewGuid();
            Register("Product", produto, code);
            site.Execute("insert into [ProductVariant] ([ID], [ProductID], [Code]) values (@p0, @p1, 'V1')", Guid.NewGuid(), produto);

            var estoque = new Estoque { ID = Guid.NewGuid(), Filial = new Filial { Empresa = new Empresa { Codigo = "L1" } }, Produto = new Produto { Codigo = code }, Variante = new Variante { Codigo = "V1" }, Quantidade = 3, UltimaEntrada = new Entrada { Emissao = new DateTime(2026, 12, 1) }, Posicoes = new List<PosicaoEstoque>() };
            foreach (var vez in new[] { 1, 2 })
            {
                var saved = site.Post<ItemChange<Estoque>>("/Estoque/SaveAsync", new ItemChange<Estoque> { EntityID = estoque.ID, ChangeKind = ChangeKind.Insert, Entity = estoque, SyncIdentification = new ServicoIntegracaoOrigemDestino { Codigo = "L1", Tipo = ServicoIntegracaoTipoOrigemDestino.Loja, RegistrosPacote = 10 } });
                Assert.True(saved.StatusProcess == StatusProcess.Success, saved.ErrorMessage);
                Assert.Equal(new DateTime(2026, 12, 1), saved.Entity.UltimaEntrada.Emissao);
                estoque = saved.Entity;
                estoque.Filial.Empresa.Codigo = "L1";
                estoque.Posicoes = new List<PosicaoEstoque>();
            }
        }

        [Fact]
        public void TabelaPreco_SentWithoutAName_IsRefused()
        {
            var id = Guid.NewGuid();
            var saved = site.Post<ItemChange<TabelaPreco>>("/TabelaPreco/SaveAsync", new ItemChange<TabelaPreco> { EntityID = id, ChangeKind = ChangeKind.Insert, Entity = new TabelaPreco { ID = id, Codigo = "T" + id.ToString("N").Substring(0, 8), Nome = "" } });
            Assert.Contains("nome da tabela de preço", saved.ErrorMessage);
            Assert.Equal(0, Convert.ToInt32(site.Execute("select count(0) from [Object] where [ID] = @p0", id)));
        }

        [Fact]
        public void HelpPage_ListsTheApiActions()
        {
            var index = site.Send(HttpMethod.Get, "/Help", null, null);
            var html = index.Content.ReadAsStringAsync().Result;
            Assert.True(index.StatusCode == HttpStatusCode.OK, html);
            Assert.Contains("/Help/Api/POST-BandeiraCartao-SaveAsync", html);
            Assert.Contains("GET ServicoIntegracao/GetByBatchIdAsync/{id}", html);

            var api = site.Send(HttpMethod.Get, "/Help/Api/POST-BandeiraCartao-SaveAsync", null, null);
            Assert.Equal(HttpStatusCode.OK, api.StatusCode);
            Assert.Contains("application/json", api.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void ServicoIntegracao_GetByBatchIdAsync_ListsTheBatchsActiveServices()
        {
            var batch = Guid.NewGuid();
            var active = Guid.NewGuid();
            site.Execute("insert into [IntegrationService] ([ID], [Code], [Name], [Active], [BatchID], [OriginTypeCode], [OriginPackageRows]) values (@p0, @p1, @p1, 1, @p2, 0, 50)", active, "SI" + active.ToString("N").Substring(0, 8), batch);
            site.Execute("insert into [IntegrationService] ([ID], [Code], [Name], [Active], [BatchID]) values (@p0, @p1, @p1, 0, @p2)", Guid.NewGuid(), "SI-inactive", batch);

            var response = site.Send(HttpMethod.Get, "/ServicoIntegracao/GetByBatchIdAsync/" + batch, null, site.Token);
            var text = response.Content.ReadAsStringAsync().Result;
            Assert.True(response.StatusCode == HttpStatusCode.OK, text);
            var services = JArray.Parse(text);
            Assert.Equal(active, (Guid)services.Single()["ID"]);
            Assert.Equal(50, (int)services.Single()["Origem"]["RegistrosPacote"]);
        }
    }
}
