using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ralmelio.biz.infra;
using Command = ralmelio.data.Command;
using ralmelio.entities;
using ralmelio.tests.Api;
using Xunit;

namespace ralmelio.tests.Sync
{
    /// <summary>
    /// The core's hand-out of the changes logged in [CoreSync] to the stores (dbo.GenerateLogs): run
    /// on the core database on a schedule by the SQL Server stand-in, as SQL Server Agent would
    /// (run.sh's SQLSERVER_JOBS), and from biz by LogController.GenerateLogProc.
    /// </summary>
    [Collection("Api")]
    public class CoreLogHandOutTests
    {
        readonly CoreApiSite core;
        readonly PosApiSite pos;

        public CoreLogHandOutTests(CoreApiSite core, PosApiSite pos)
        {
            this.core = core;
            this.pos = pos;
        }

        static bool Until(Func<bool> condition, int seconds)
        {
            for (var until = DateTime.Now.AddSeconds(seconds); !condition() && DateTime.Now < until;)
                Thread.Sleep(500);
            return condition();
        }

        [Fact]
        public void Marcas_SentToTheCoreByTheErp_ReachStoreL1_ThroughTheScheduledHandOutAndTheSeededBatch()
        {
            var ids = new[] { Guid.NewGuid(), Guid.NewGuid() };
            foreach (var id in ids)
                core.Post<ItemChange<Marca>>("/Marca/SaveAsync", new ItemChange<Marca>
                {
                    EntityID = id, ChangeKind = ChangeKind.Insert, Entity = new Marca { ID = id, Codigo = "E" + id.ToString("N").Substring(0, 8), Nome = "Marca do ERP" },
                    SyncIdentification = new ServicoIntegracaoOrigemDestino { Codigo = "ERP", Tipo = ServicoIntegracaoTipoOrigemDestino.Loja, RegistrosPacote = 10 },
                });
            // Nothing here runs dbo.GenerateLogs: the schedule hands the brands to the seed's store L1.
            Func<string, bool> forL1 = table => ids.All(id => Convert.ToInt32(core.Execute("select count(0) from [" + table + "] where [ObjectID] = @p0 and [DestinationCode] = 'L1'", id)) == 1);
            Assert.True(Until(() => forL1("CoreSyncDestination"), 60));

            // The runner as run.sh sync starts it, with the seeded batch (MARCA-L1 among its services),
            // until it has marked them done at the core.
            using (SyncJobTests.StartRunner(new Dictionary<string, string>
            {
                { "UrlCoreBase", core.BaseUrl + "/" }, { "UserNameCore", "admin" }, { "PasswordCore", "admin" }, { "BatchId", "3b5e7a1c-2d4f-4e8a-9c6b-1a2b3c4d5e6f" }
            }))
                Assert.True(Until(() => forL1("CoreSyncDestinationHistory"), 120));
            Assert.All(ids, id => Assert.Equal(1, Convert.ToInt32(pos.Execute("select count(0) from [Object] where [ID] = @p0", id))));
        }
    }

    [Collection("Database")]
    public class LogControllerTests
    {
        [Fact]
        public void GenerateLogProc_HandsTheLoggedChangesToTheStores()
        {
            var store = "S" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Command.ExecuteNonQuery("insert into [BusinessUnit] ([ID], [StoreCode], [IsStore]) values (@p0, @p1, 1)", Guid.NewGuid(), store);
            var ids = new[] { Guid.NewGuid(), Guid.NewGuid() };
            foreach (var id in ids)
                new ralmelio.biz.CoreSync<ItemChange<object>>().GenerateLog(ralmelio.data.Classe.Get("Brand"), id, ChangeKind.Insert,
                    new ServicoIntegracaoOrigemDestino { Codigo = "ERP", Tipo = ServicoIntegracaoTipoOrigemDestino.Loja });

            LogController.GenerateLogProc();

            Assert.All(ids, id => Assert.Equal(1, Command.ExecuteScalar("select count(0) from [CoreSyncDestination] where [ObjectID] = @p0 and [DestinationCode] = @p1", id, store).ToInt32()));
        }
    }
}
