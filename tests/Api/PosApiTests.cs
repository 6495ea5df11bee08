using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using ralmelio.entities;
using Xunit;

namespace ralmelio.tests.Api
{
    /// <summary>
    /// The store/POS API (004) through its Startup pipeline as it runs (./run.sh pos) against the
    /// store database: its own /token, the store's sale handed to the core and marked, a master
    /// entity received, and a delete reaching the entity it names.
    /// </summary>
    [Collection("Api")]
    public class PosApiTests
    {
        static readonly Guid RetailTicket = ralmelio.data.Classe.Get("RetailTicket");
        readonly PosApiSite site;

        public PosApiTests(PosApiSite site)
        {
            this.site = site;
        }

        /// <summary>A sale as the store's system records it: the sale and its change in the store's queue.</summary>
        Guid SaleAtTheStore()
        {
            var id = Guid.NewGuid();
            site.Execute("insert into [Object] ([ID], [ClassID], [Code], [Name], [Active], [CreatedOn], [ModifiedOn]) values (@p0, @p1, @p2, @p2, 1, getdate(), getdate())",
                id, RetailTicket, "V" + id.ToString("N").Substring(0, 8));
            site.Execute("insert into [RetailTicket] ([ID]) values (@p0)", id);
            site.Execute("insert into [CoreSync] ([ID], [ClassID], [ObjectID], [ActionCode], [StatusCode], [LoggedOn], [OriginTypeCode], [OriginCode]) values (newid(), @p0, @p1, @p2, 0, getdate(), 0, 'L1')",
                RetailTicket, id, (int)ChangeKind.Insert);
            return id;
        }

        [Fact]
        public void Token_IsIssuedByThePosApiItself()
        {
            var issued = site.RequestToken("admin", "admin");
            Assert.Equal(HttpStatusCode.OK, issued.StatusCode);
            Assert.False(string.IsNullOrEmpty((string)JObject.Parse(issued.Content.ReadAsStringAsync().Result)["access_token"]));
            Assert.Equal(HttpStatusCode.BadRequest, site.RequestToken("admin", "wrong").StatusCode);
        }

        [Fact]
        public void VendaVarejo_SavedAtTheStore_IsTakenByTheCoreAndMarked()
        {
            var id = SaleAtTheStore();
            var take = new ServicoIntegracaoOrigem { RegistrosPacote = 1000 };

            var taken = site.Post<List<ItemChange<VendaVarejo>>>("/VendaVarejo/GetTakeAsync", take).SingleOrDefault(i => i.EntityID == id);
            Assert.NotNull(taken);
            Assert.Equal(id, taken.Entity.ID);
            Assert.Equal(ChangeKind.Insert, taken.ChangeKind);

            var marked = site.Post<ItemChange<VendaVarejo>>("/VendaVarejo/SaveStatusAsync", taken);
            Assert.True(marked.StatusProcess == StatusProcess.Success, marked.ErrorMessage);
            Assert.DoesNotContain(site.Post<List<ItemChange<VendaVarejo>>>("/VendaVarejo/GetTakeAsync", take), i => i.EntityID == id);
            Assert.Equal(1, Convert.ToInt32(site.Execute("select count(0) from [CoreSyncDestinationHistory] where [ObjectID] = @p0", id)));
        }

        [Fact]
        public void Marca_DeletedAtTheStore_IsHandedOnAsADeletionAndMarked()
        {
            var id = Guid.NewGuid();
            site.Execute("insert into [CoreSync] ([ID], [ClassID], [ObjectID], [ActionCode], [StatusCode], [LoggedOn], [OriginTypeCode], [OriginCode]) values (newid(), @p0, @p1, @p2, 0, getdate(), 0, 'L1')",
                ralmelio.data.Classe.Get("Brand"), id, (int)ChangeKind.Excluir);
            var take = new ServicoIntegracaoOrigem { RegistrosPacote = 1000 };

            var taken = site.Post<List<ItemChange<Marca>>>("/Marca/GetTakeAsync", take).SingleOrDefault(i => i.EntityID == id);
            Assert.NotNull(taken);
            Assert.Equal(ChangeKind.Excluir, taken.ChangeKind);
            site.Post<ItemChange<Marca>>("/Marca/SaveStatusAsync", taken);
            Assert.DoesNotContain(site.Post<List<ItemChange<Marca>>>("/Marca/GetTakeAsync", take), i => i.EntityID == id);
        }

        [Fact]
        public void CondicaoPagamento_WhoseSaveFails_KeepsItsStoredInstalments()
        {
            var id = Guid.NewGuid();
            var code = "C" + id.ToString("N").Substring(0, 8);
            var change = new ItemChange<CondicaoPagamento>
            {
                EntityID = id,
                ChangeKind = ChangeKind.Insert,
                Entity = new CondicaoPagamento
                {
                    ID = id, Codigo = code, Nome = "Condição " + code, InicioEm = DateTime.Today, TerminoEm = DateTime.Today.AddYears(1),
                    ValorMinimo = 0, PercentualDesconto = 0, Mercado = Mercado.Consumidor,
                    Parcelas = new List<ParcelaPagamento> { new ParcelaPagamento { ID = Guid.NewGuid(), Codigo = "1", Percentual = 100, PrazoEmDias = 30, Tipo = TipoPagamento.Dinheiro } },
                },
            };
            Assert.True(site.Post<ItemChange<CondicaoPagamento>>("/CondicaoPagamento/SaveAsync", change).StatusProcess == StatusProcess.Success);

            // A save that fails (here on the missing name) leaves the stored instalment in place.
            change.Entity.Nome = null;
            Assert.Equal(StatusProcess.ProcessedBusinessError, site.Post<ItemChange<CondicaoPagamento>>("/CondicaoPagamento/SaveAsync", change).StatusProcess);
            Assert.Equal(1, Convert.ToInt32(site.Execute("select count(0) from [PaymentMethod] where [PaymentTermID] = @p0", id)));
        }

        [Fact]
        public void BandeiraCartao_FromTheCore_IsSavedAtTheStore()
        {
            var id = Guid.NewGuid();
            var code = "B" + id.ToString("N").Substring(0, 8);
            var saved = site.Post<ItemChange<BandeiraCartao>>("/BandeiraCartao/SaveAsync", new ItemChange<BandeiraCartao>
            {
                EntityID = id,
                ChangeKind = ChangeKind.Insert,
                Entity = new BandeiraCartao { ID = id, Codigo = code, Nome = "Bandeira " + code, CodigoAfiliacao = "1234", PercentualTaxa = 2.5f, TipoOperacao = BandeiraCartaoTipoOperacao.Crédito },
                SyncIdentification = new ServicoIntegracaoOrigemDestino { Tipo = ServicoIntegracaoTipoOrigemDestino.Loja, Codigo = "L1", RegistrosPacote = 10 },
            });
            Assert.True(saved.StatusProcess == StatusProcess.Success, saved.ErrorMessage);
            Assert.Equal(ralmelio.data.Classe.Get("CardBrand"), saved.ClassID);
            Assert.Equal(1, Convert.ToInt32(site.Execute("select count(0) from [Object] where [ID] = @p0 and [Code] = @p1", id, code)));
        }

        [Fact]
        public void ComposicaoImposto_FromTheCoreWithoutItems_IsSavedAtTheStore()
        {
            var id = Guid.NewGuid();
            var code = "N" + id.ToString("N").Substring(0, 8);
            var natureza = Guid.NewGuid();
            site.Execute("insert into [Object] ([ID], [ClassID], [Code], [Name], [Active]) values (@p0, @p1, @p2, @p2, 1)", natureza, ralmelio.data.Classe.Get("TaxOperation"), code);
            site.Execute("insert into [TaxOperation] ([ID]) values (@p0)", natureza);
            var saved = site.Post<ItemChange<ComposticaoImposto>>("/ComposicaoImposto/SaveAsync", new ItemChange<ComposticaoImposto>
            {
                EntityID = id,
                ChangeKind = ChangeKind.Insert,
                Entity = new ComposticaoImposto { ID = id, Codigo = code, Nome = "Composição " + code, Criterios = new ComposticaoImpostoCriterios { NaturezaOperacao = new NaturezaOperacao { Codigo = code } } },
                SyncIdentification = new ServicoIntegracaoOrigemDestino { Tipo = ServicoIntegracaoTipoOrigemDestino.Loja, Codigo = "L1", RegistrosPacote = 10 },
            });
            Assert.True(saved.StatusProcess == StatusProcess.Success, saved.ErrorMessage);
            Assert.Equal(ralmelio.data.Classe.Get("TaxComposition"), saved.ClassID);
        }

        [Fact]
        public void VendaVarejo_DeleteAsync_RemovesTheSale()
        {
            var id = SaleAtTheStore();
            var deleted = site.Post<ItemChange<VendaVarejo>>("/VendaVarejo/DeleteAsync", new ItemChange<VendaVarejo> { EntityID = id, ChangeKind = ChangeKind.Excluir });
            Assert.True(deleted.StatusProcess == StatusProcess.Success, deleted.ErrorMessage);
            Assert.Equal(0, Convert.ToInt32(site.Execute("select count(0) from [Object] where [ID] = @p0", id)));
        }
    }
}
