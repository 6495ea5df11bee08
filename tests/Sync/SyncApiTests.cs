using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ralmelio.bsynccore;
using ralmelio.entities;
using ralmelio.services.service.Infra;
using ralmelio.services.service.Jobs;
using ralmelio.tests.Api;
using Xunit;

namespace ralmelio.tests.Sync
{
    /// <summary>
    /// Sync jobs (010) and the runner (007) between the core API (./run.sh api, database ralmelio)
    /// and the store API (./run.sh pos, database ralmeliopos) as they run.
    /// </summary>
    [Collection("Api")]
    public class SyncApiTests
    {
        /// <summary>
        /// Used as ClassID both for the sale's [Object] row and for its [CoreSync] entry.
        /// </summary>
        static readonly Guid RetailTicket = ralmelio.data.Classe.Get("RetailTicket");
        readonly CoreApiSite core;
        readonly PosApiSite pos;

        public SyncApiTests(CoreApiSite core, PosApiSite pos)
        {
            this.core = core;
            this.pos = pos;
        }

        /// <summary>
        /// Eight hex characters of a new GUID keep codes from separate runs apart. For example, "S"
        /// gives a nine-character store code.
        /// </summary>
        static string NewCode(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// A brand saved on the core by the ERP (its SaveAsync, logged for the other destinations)
        /// and handed to every store, among them <paramref name="store"/>, a new one.
        /// </summary>
        Guid BrandSavedOnTheCore(string store, out string code)
        {
            // The store exists as a BusinessUnit before the save and GenerateLogs, so it is among
            // the stores the brand is logged for.
            core.Execute("insert into [BusinessUnit] ([ID], [StoreCode], [IsStore]) values (@p0, @p1, 1)", Guid.NewGuid(), store);
            var id = Guid.NewGuid();
            code = NewCode("M");
            core.Post<ItemChange<Marca>>("/Marca/SaveAsync", new ItemChange<Marca>
            {
                EntityID = id,
                ChangeKind = ChangeKind.Insert,
                Entity = new Marca { ID = id, Codigo = code, Nome = "Marca " + code },
                SyncIdentification = new ServicoIntegracaoOrigemDestino { Codigo = "ERP", Tipo = ServicoIntegracaoTipoOrigemDestino.Loja, RegistrosPacote = 10 },
            });
            // Runs after the save so the new brand is logged for the other destinations.
            core.Execute("exec dbo.GenerateLogs");
            return id;
        }

        [Fact]
        public void Marca_SavedOnTheCore_ReachesTheStoreThroughMarcaJob_AndIsMarkedDoneAtTheSource()
        {
            var store = NewCode("S");
            string code;
            var id = BrandSavedOnTheCore(store, out code);

            // The core is the source and the store the destination, in packages of 1000, for the
            // new store only.
            var stats = new MarcaJob(null).RunAsync(new ConfigProvider(core.Token, pos.Token, core.BaseUrl, pos.BaseUrl, 1000, ServicoIntegracaoTipoOrigemDestino.Loja, store));

            Assert.Contains(stats.SucessItems, i => i.Id == id);
            Assert.DoesNotContain(stats.ErrorItems, i => i.Id == id);
            Assert.Equal(1, Convert.ToInt32(pos.Execute("select count(0) from [Object] where [ID] = @p0 and [Code] = @p1", id, code)));
            var forStore = new ServicoIntegracaoOrigemDestino { Codigo = store, Tipo = ServicoIntegracaoTipoOrigemDestino.Loja, RegistrosPacote = 1000 };
            // Marked done at the source: the core's queue for this store no longer hands the brand
            // out.
            Assert.DoesNotContain(core.Post<List<ItemChange<Marca>>>("/Marca/GetTakeAsync", forStore), i => i.EntityID == id);
        }

        [Fact]
        public void Runner_StartedWithABatch_RunsItsServiceBetweenTheApis_AndPostsTheEventsToTheCore()
        {
            var store = NewCode("S");
            string code;
            var id = BrandSavedOnTheCore(store, out code);
            // The batch as the core holds it: one MarcaJob service from the core to the new store.
            Guid batch = Guid.NewGuid(), servico = Guid.NewGuid(), source = Guid.NewGuid(), destination = Guid.NewGuid();
            core.Execute("insert into [IntegrationEndPoint] ([ID], [Address], [AccessKey], [SecretKey]) values (@p0, @p1, 'admin', 'admin')", source, core.BaseUrl);
            core.Execute("insert into [IntegrationEndPoint] ([ID], [Address], [AccessKey], [SecretKey]) values (@p0, @p1, 'admin', 'admin')", destination, pos.BaseUrl);
            // JobID is the registry's MarcaJob entry, so this service runs that job. Rows per
            // package are 100, and both the run and error intervals are 5 minutes.
            core.Execute("insert into [IntegrationService] ([ID], [Code], [Name], [Active], [BatchID], [JobID], [SourceEndPointID], [DestinationEndPointID], [OriginCode], [OriginTypeCode], [OriginPackageRows], "
                + "[ExecutionDailyTimes], [ExecutionIntervalHour], [ExecutionIntervalMinute], [ExecutionErrorIntervalHour], [ExecutionErrorIntervalMinute]) values (@p0, @p1, @p1, 1, @p2, @p3, @p4, @p5, @p6, 0, 100, '', 0, 5, 0, 5)",
                servico, "MARCA-" + store, batch, JobRegistry.All(null).First(b => b.Service is MarcaJob).Id, source, destination, store);

            using (SyncJobTests.StartRunner(new Dictionary<string, string>
            {
                { "UrlCoreBase", core.BaseUrl + "/" }, { "UserNameCore", "admin" }, { "PasswordCore", "admin" }, { "BatchId", batch.ToString() }
            }))
            {
                // The service's last event, as the runner posted it through ServicoIntegracao/SaveAsync.
                Func<string, object> last = column => core.Execute("select e.[" + column + "] from [IntegrationService] s join [IntegrationServiceEvent] e on e.[ID] = s.[IntegrationServiceEventId] where s.[ID] = @p0", servico);
                // Polled every half second for up to two minutes. The asserts below read the
                // status again, so a timeout fails on that status.
                var until = DateTime.Now.AddSeconds(120);
                while (DateTime.Now < until && !Equals(last("StatusCode"), (int)EventoServicoIntegracaoStatus.Concluido))
                    Thread.Sleep(500);

                Assert.Equal((int)EventoServicoIntegracaoStatus.Concluido, last("StatusCode"));
                Assert.True(Convert.ToInt32(last("ProcessedRecords")) >= 1);
                Assert.Equal(0, Convert.ToInt32(last("UnprocessedRecords")));
                Assert.IsType<DateTime>(last("Startedon"));
                Assert.Equal(1, Convert.ToInt32(pos.Execute("select count(0) from [Object] where [ID] = @p0 and [Code] = @p1", id, code)));
            }
        }

        /// <summary>
        /// A sale as the store's system records it (the sale, issued now, and its change in the
        /// store's queue), naming the given operation, payment term, company, seller, price table
        /// and terminal.
        /// </summary>
        Guid SaleAtTheStore(Guid? operacao = null, Guid? condicao = null, Guid? empresa = null, Guid? vendedor = null, Guid? tabela = null, Guid? terminal = null)
        {
            var id = Guid.NewGuid();
            pos.Execute("insert into [Object] ([ID], [ClassID], [Code], [Name], [Active], [CreatedOn], [ModifiedOn]) values (@p0, @p1, @p2, @p2, 1, getdate(), getdate())",
                id, RetailTicket, NewCode("V"));
            // A null argument becomes DBNull so its column stays null. @p4 fills both OperatorID
            // and SellerID.
            pos.Execute("insert into [RetailTicket] ([ID], [SalePresetID], [PaymentTermID], [BusinessUnitID], [OperatorID], [SellerID], [PriceTableID], [CashRegisterID], [DateOfIssue]) values (@p0, @p1, @p2, @p3, @p4, @p4, @p5, @p6, @p7)",
                id, (object)operacao ?? DBNull.Value, (object)condicao ?? DBNull.Value, (object)empresa ?? DBNull.Value, (object)vendedor ?? DBNull.Value, (object)tabela ?? DBNull.Value, (object)terminal ?? DBNull.Value, DateTime.Today);
            // StatusCode 0 leaves the change pending in the store's queue. OriginCode 'L1' is the
            // store code that StoreToCore runs for.
            pos.Execute("insert into [CoreSync] ([ID], [ClassID], [ObjectID], [ActionCode], [StatusCode], [LoggedOn], [OriginTypeCode], [OriginCode]) values (newid(), @p0, @p1, @p2, 0, getdate(), 0, 'L1')",
                RetailTicket, id, (int)ChangeKind.Insert);
            return id;
        }

        /// <summary>A master record with the same ID and code in both databases (as the core's jobs keep them).</summary>
        Guid OnBoth(string table, string code, Guid? businessUnit = null) => Master(table, code, businessUnit, core, pos);

        /// <summary>
        /// The same ID goes to every site given. With a business unit the table row holds the code
        /// itself. Otherwise the code sits on an [Object] row and the table row holds only the ID.
        /// </summary>
        static Guid Master(string table, string code, Guid? businessUnit, params ApiSite[] sites)
        {
            var id = Guid.NewGuid();
            foreach (var site in sites)
                if (businessUnit.HasValue)
                    site.Execute("insert into [" + table + "] ([ID], [Code], [BusinessUnitID]) values (@p0, @p1, @p2)", id, code, businessUnit.Value);
                else
                {
                    site.Execute("insert into [Object] ([ID], [Code], [Name], [Active], [CreatedOn], [ModifiedOn]) values (@p0, @p1, @p1, 1, getdate(), getdate())", id, code);
                    site.Execute("insert into [" + table + "] ([ID]) values (@p0)", id);
                }
            return id;
        }

        /// <summary>
        /// The store is the source and the core the destination. "L1" matches the OriginCode of
        /// SaleAtTheStore's queue rows.
        /// </summary>
        static ConfigProvider StoreToCore(ApiSite pos, ApiSite core) =>
            new ConfigProvider(pos.Token, core.Token, pos.BaseUrl, core.BaseUrl, 1000, ServicoIntegracaoTipoOrigemDestino.Loja, "L1");

        [Fact]
        public void VendaVarejo_RecordedAtTheStore_ReachesTheCoreThroughVendaVarejoJob_AndIsMarkedDoneAtTheStore()
        {
            var empresa = OnBoth("BusinessPartner", NewCode("E"));
            // The terminal belongs to the same company as the sale.
            var id = SaleAtTheStore(OnBoth("SalePreset", NewCode("OV")), OnBoth("PaymentTerm", NewCode("CP")), empresa,
                OnBoth("Contact", NewCode("C")), OnBoth("PriceTable", NewCode("TP")), OnBoth("cashregister", NewCode("T"), empresa));

            var stats = new VendaVarejoJob(null).RunAsync(StoreToCore(pos, core));

            Assert.DoesNotContain(stats.ErrorItems, i => i.Id == id);
            Assert.Contains(stats.SucessItems, i => i.Id == id);
            // The sale must land on the core with the store's company kept.
            Assert.Equal(1, Convert.ToInt32(core.Execute("select count(0) from [RetailTicket] where [ID] = @p0 and [BusinessUnitID] = @p1", id, empresa)));
            // No longer returned by the store's queue, so the sale was marked done there.
            Assert.DoesNotContain(pos.Post<List<ItemChange<VendaVarejo>>>("/VendaVarejo/GetTakeAsync", new ServicoIntegracaoOrigem { RegistrosPacote = 1000 }), i => i.EntityID == id);
        }

        [Fact]
        public void VendaVarejo_TheCoreRefuses_ComesBackAsAnErrorItem_AndStaysPendingAtTheStore()
        {
            // The sale names an operation the store has and the core does not know.
            var operacao = NewCode("OV");
            // The operation is made only on the store, and the sale's other references stay null.
            var id = SaleAtTheStore(Master("SalePreset", operacao, null, pos));
            try
            {
                var stats = new VendaVarejoJob(null).RunAsync(StoreToCore(pos, core));

                // Exactly one error item is expected for the sale.
                var error = Assert.Single(stats.ErrorItems, i => i.Id == id);
                Assert.Equal(StatusProcess.Failure, error.StatusProcess);
                Assert.Contains("Registro de código " + operacao + " não encontrado em SalePreset", error.ErroMsg);
                Assert.DoesNotContain(stats.SucessItems, i => i.Id == id);
                // The sale is still returned by the store's queue after the refusal.
                Assert.Contains(pos.Post<List<ItemChange<VendaVarejo>>>("/VendaVarejo/GetTakeAsync", new ServicoIntegracaoOrigem { RegistrosPacote = 1000 }), i => i.EntityID == id);
            }
            finally
            {
                // The refused sale leaves the store's queue, or every later run of the seed's VENDA-L1 would be critical.
                pos.Execute("delete from [CoreSync] where [ObjectID] = @p0", id);
            }
        }
    }
}
