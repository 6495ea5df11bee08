using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;
using Xunit;

namespace ralmelio.tests.Api
{
    /// <summary>The store API's customer types (TipoCliente): saved at the store, taken by the core's job and marked.</summary>
    [Collection("Api")]
    public class PosTipoClienteTests
    {
        readonly PosApiSite site;

        public PosTipoClienteTests(PosApiSite site)
        {
            this.site = site;
        }

        [Fact]
        public void TipoCliente_SavedAtStoreL1_IsTakenAndMarkedDone()
        {
            // Two customer types, so the take must hand out both and not just the first.
            var ids = new[] { Guid.NewGuid(), Guid.NewGuid() };
            foreach (var id in ids)
            {
                var saved = site.Post<ItemChange<TipoCliente>>("/TipoCliente/SaveAsync", new ItemChange<TipoCliente>
                {
                    EntityID = id, ChangeKind = ChangeKind.Insert, Entity = new TipoCliente { ID = id, Codigo = "T" + id.ToString("N").Substring(0, 8), Nome = "Tipo " + id, Ativo = true, Mercado = Mercado.Varejo },
                    SyncIdentification = new ServicoIntegracaoOrigemDestino { Codigo = "L1", Tipo = ServicoIntegracaoTipoOrigemDestino.Loja, RegistrosPacote = 10 },
                });
                Assert.True(saved.StatusProcess == StatusProcess.Success, saved.ErrorMessage);
            }
            var take = new ServicoIntegracaoOrigem { RegistrosPacote = 1000 };

            // The queue is shared with other tests, so only these two IDs are kept.
            var taken = site.Post<List<ItemChange<TipoCliente>>>("/TipoCliente/GetTakeAsync", take).Where(i => ids.Contains(i.EntityID)).ToList();

            // Both sides are sorted, as the take's order is not asserted.
            Assert.Equal(ids.OrderBy(i => i), taken.Select(i => i.Entity.ID).OrderBy(i => i));
            foreach (var item in taken)
                Assert.True(site.Post<ItemChange<TipoCliente>>("/TipoCliente/SaveStatusAsync", item).StatusProcess == StatusProcess.Success);
            // Once each has been marked, neither comes back in a later take.
            Assert.DoesNotContain(site.Post<List<ItemChange<TipoCliente>>>("/TipoCliente/GetTakeAsync", take), i => ids.Contains(i.EntityID));
        }
    }
}
