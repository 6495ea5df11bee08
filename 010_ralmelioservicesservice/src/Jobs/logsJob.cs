/*
 * Defines one job type per kind of synchronized record, each a thin adapter the host drives
 * through Infra.IBase. A job keeps the ServicoIntegracao passed to its constructor and exposes it
 * both as ServicoConfig and through the ConfigService alias, which share one backing value.
 * RunAsync builds a fresh orchestrator for the job's record kind and wires in a source, a
 * destination and a finish provider, all created from the same ConfigProvider. It then returns
 * whatever statistics Synchronize reports. Between runs a job holds only the stored
 * ServicoIntegracao, and Dispose releases nothing beyond suppressing finalization.
 */
using ralmelio.entities;
using ralmelio.services.service.Providers;
using System;

namespace ralmelio.services.service.Jobs
{
    /// <summary>
    /// Pairs VarianteCoreSource, VarianteDestino and VarianteFinish under VarianteOrchestrator.
    /// Every job below has the same shape with its own record types.
    /// </summary>
    public class VarianteJob : Infra.IBase
    {
        /// <summary>
        /// Holds the integration service given at construction. It can be replaced later, directly
        /// or through ConfigService, and later reads see the new value.
        /// </summary>
        public ServicoIntegracao ServicoConfig { get; set; }

        /// <summary>
        /// Stores the argument as given, with no null check, so passing null leaves ServicoConfig
        /// null.
        /// </summary>
        public VarianteJob(ServicoIntegracao service)
        {
            this.ServicoConfig = service;
        }
        /// <summary>
        /// Only tells the runtime to skip finalization for this instance. The orchestrator and
        /// providers live in locals of RunAsync, not in fields, so there is nothing else to release
        /// here.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Alias over ServicoConfig: both properties read and write the same stored value, so a set
        /// through one is visible through the other.
        /// </summary>
        public ServicoIntegracao ConfigService
        {
            get { return this.ServicoConfig; }
            set { this.ServicoConfig = value; }
        }

        /// <summary>
        /// Runs to completion on the calling thread and returns only once Synchronize has finished.
        /// Its settings come from the configprovider argument rather than from ServicoConfig.
        /// </summary>
        public Infra.SyncOperationStatistics RunAsync(Infra.ConfigProvider configprovider)
        {
            // The orchestrator is constructed first. Then the source, destination and finish
            // providers are created and assigned in that order, all before Synchronize runs. All
            // three receive the same configprovider instance, so they see the same settings.
            VarianteOrchestrator job = new VarianteOrchestrator()
            {
                SourceProvider = new VarianteCoreSource(configprovider),
                DestinationProvider = new VarianteDestino(configprovider),
                FinishDestination = new VarianteFinish(configprovider)
            };
            // The statistics are returned as Synchronize produced them. Nothing here catches an
            // exception, so a failure during synchronization reaches the caller.
            return job.Synchronize();
        }


    }
    /// <summary>
    /// Same pattern as VarianteJob, but wired to the VarianteBasica source, destination, finish and
    /// orchestrator types.
    /// </summary>
    public class VarianteBasicaJob : Infra.IBase
    {

        public ServicoIntegracao ServicoConfig { get; set; }

        /// <summary>
        /// Like the other constructors, this stores the service unchecked.
        /// </summary>
        public VarianteBasicaJob(ServicoIntegracao service)
        {
            ServicoConfig = service;
        }
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        public ServicoIntegracao ConfigService
        {
            get { return ServicoConfig; }
            set { ServicoConfig = value; }
        }

        public Infra.SyncOperationStatistics RunAsync(Infra.ConfigProvider configprovider)
        {
            // A new orchestrator and three new providers are built on each call, so two successive
            // runs never share provider instances.
            VarianteBasicaOrchestrator job = new VarianteBasicaOrchestrator()
            {
                SourceProvider = new VarianteBasicaCoreSource(configprovider),
                DestinationProvider = new VarianteBasicaDestino(configprovider),
                FinishDestination = new VarianteBasicaFinish(configprovider)
            };
            return job.Synchronize();
        }


    }

    /// <summary>
    /// Wires the VendaVarejo providers into VendaVarejoOrchestrator; the shape is identical to the
    /// jobs above.
    /// </summary>
    public class VendaVarejoJob : Infra.IBase
    {

        public ServicoIntegracao ServicoConfig { get; set; }

        public VendaVarejoJob(ServicoIntegracao service)
        {
            ServicoConfig = service;
        }
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        public ServicoIntegracao ConfigService
        {
            get { return ServicoConfig; }
            set { ServicoConfig = value; }
        }

        /// <summary>
        /// configprovider is forwarded without a null check to all three provider constructors, so
        /// any handling of null is up to them.
        /// </summary>
        public Infra.SyncOperationStatistics RunAsync(Infra.ConfigProvider configprovider)
        {
            VendaVarejoOrchestrator job = new VendaVarejoOrchestrator()
            {
                SourceProvider = new VendaVarejoCoreSource(configprovider),
                DestinationProvider = new VendaVarejoDestino(configprovider),
                FinishDestination = new VendaVarejoFinish(configprovider)
            };
            return job.Synchronize();
        }


    }
    /// <summary>
    /// Wires the PedidoVarejo providers into PedidoVarejoOrchestrator.
    /// </summary>
    public class PedidoVarejoJob : Infra.IBase
    {

        public ServicoIntegracao ServicoConfig { get; set; }

        public PedidoVarejoJob(ServicoIntegracao service)
        {
            ServicoConfig = service;
        }
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }


        public ServicoIntegracao ConfigService
        {
            get { return ServicoConfig; }
            set { ServicoConfig = value; }
        }

        public Infra.SyncOperationStatistics RunAsync(Infra.ConfigProvider configprovider)
        {
            // Because the initializer finishes before Synchronize is called, the orchestrator
            // never runs with a provider slot left unset by this method.
            PedidoVarejoOrchestrator job = new PedidoVarejoOrchestrator()
            {
                SourceProvider = new PedidoVarejoCoreSource(configprovider),
                DestinationProvider = new PedidoVarejoDestino(configprovider),
                FinishDestination = new PedidoVarejoFinish(configprovider)
            };
            return job.Synchronize();
        }


    }
    /// <summary>
    /// Wires the Linha providers into LinhaOrchestrator; here Dispose is declared before the
    /// constructor, which has no effect on behavior.
    /// </summary>
    public class LinhaJob: Infra.IBase
    {
        public ServicoIntegracao ServicoConfig { get; set; }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
        public LinhaJob(ServicoIntegracao service)
        {
            this.ServicoConfig = service;
        }


        public ServicoIntegracao ConfigService
        {
            get { return this.ServicoConfig; }
            set { this.ServicoConfig = value; }
        }

        /// <summary>
        /// Each call returns a fresh statistics result from a fresh orchestrator. Callers that want
        /// totals across runs must add them up themselves.
        /// </summary>
        public Infra.SyncOperationStatistics RunAsync(Infra.ConfigProvider configprovider)
        {
            LinhaOrchestrator job = new LinhaOrchestrator()
            {
                SourceProvider = new LinhaCoreSource(configprovider),
                DestinationProvider = new LinhaDestino(configprovider),
                FinishDestination = new LinhaFinish(configprovider)
            };
            return job.Synchronize();
        }

    }

    /// <summary>
    /// Wires the Grade providers into GradeOrchestrator. The constructor assigns ServicoConfig even
    /// though the property is declared below it, which is valid because declaration order does not
    /// matter for members.
    /// </summary>
    public class GradeJob : Infra.IBase
    {
        public GradeJob(ServicoIntegracao service)
        {
            this.ServicoConfig = service;
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        public ServicoIntegracao ServicoConfig { get; set; }

        public ServicoIntegracao ConfigService
        {
            get { return this.ServicoConfig; }
            set { this.ServicoConfig = value; }
        }

        /// <summary>
        /// Nothing in the job is touched while this runs, so calling it again on the same instance
        /// starts from the same state.
        /// </summary>
        public Infra.SyncOperationStatistics RunAsync(Infra.ConfigProvider configprovider)
        {
            GradeOrchestrator job = new GradeOrchestrator()
            {
                SourceProvider = new GradeCoreSource(configprovider),
                DestinationProvider = new GradeDestino(configprovider),
                FinishDestination = new GradeFinish(configprovider)
            };
            return job.Synchronize();
        }
    }

    /// <summary>
    /// Wires the Composicao providers into ComposicaoOrchestrator.
    /// </summary>
    public class ComposicaoJob : Infra.IBase
    {
        public ServicoIntegracao ServicoConfig { get; set; }

        public ComposicaoJob(ServicoIntegracao service)
        {
            ServicoConfig = service;
        }
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        public ServicoIntegracao ConfigService
        {
            get { return ServicoConfig; }
            set { ServicoConfig = value; }
        }

        public Infra.SyncOperationStatistics RunAsync(Infra.ConfigProvider configprovider)
        {
            ComposicaoOrchestrator job = new ComposicaoOrchestrator()
            {
                SourceProvider = new ComposicaoCoreSource(configprovider),
                DestinationProvider = new ComposicaoDestino(configprovider),
                FinishDestination = new ComposicaoFinish(configprovider)
            };
            return job.Synchronize();
        }


    }

    /// <summary>
    /// Wires the CodigoBarra providers into CodigoBarraOrchestrator; Dispose sits last in this
    /// class but behaves the same as elsewhere.
    /// </summary>
    public class CodigoBarraJob : Infra.IBase
    {
        public CodigoBarraJob(ServicoIntegracao service)
        {
            ServicoConfig = service;
        }

        public ServicoIntegracao ServicoConfig { get; set; }

        public ServicoIntegracao ConfigService
        {
            get { return ServicoConfig; }
            set { ServicoConfig = value; }
        }

        /// <summary>
        /// Only configprovider shapes the run; replacing ServicoConfig beforehand leaves this
        /// method's work unchanged.
        /// </summary>
        public Infra.SyncOperationStatistics RunAsync(Infra.ConfigProvider configprovider)
        {
            CodigoBarraOrchestrator job = new CodigoBarraOrchestrator()
            {
                SourceProvider = new CodigoBarraCoreSource(configprovider),
                DestinationProvider = new CodigoBarraDestino(configprovider),
                FinishDestination = new CodigoBarraFinish(configprovider)
            };
            return job.Synchronize();
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Wires the BandeiraCartao providers into BandeiraCartaoOrchestrator.
    /// </summary>
    public class BandeiraCartaoJob : Infra.IBase
    {


        public ServicoIntegracao ServicoConfig { get; set; }

        public BandeiraCartaoJob(ServicoIntegracao service)
        {
            ServicoConfig = service;
        }

        public ServicoIntegracao ConfigService
        {
            get { return ServicoConfig; }
            set { ServicoConfig = value; }
        }

        /// <summary>
        /// The finish provider is assigned last, after the source and destination have been
        /// created.
        /// </summary>
        public Infra.SyncOperationStatistics RunAsync(Infra.ConfigProvider configprovider)
        {
            BandeiraCartaoOrchestrator job = new BandeiraCartaoOrchestrator()
            {
                SourceProvider = new BandeiraCartaoCoreSource(configprovider),
                DestinationProvider = new BandeiraCartaoDestino(configprovider),
                FinishDestination = new BandeiraCartaoFinish(configprovider)
            };
            return job.Synchronize();
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Wires the Colecao providers into ColecaoOrchestrator.
    /// </summary>
    public class ColecaoJob : Infra.IBase
    {
        public ServicoIntegracao ServicoConfig { get; set; }

        public ColecaoJob(ServicoIntegracao service)
        {
            ServicoConfig = service;
        }

        public ServicoIntegracao ConfigService
        {
            get { return ServicoConfig; }
            set { ServicoConfig = value; }
        }

        /// <summary>
        /// The same configprovider reaches source, destination and finish, so all three see one set
        /// of settings for this run.
        /// </summary>
        public Infra.SyncOperationStatistics RunAsync(Infra.ConfigProvider configprovider)
        {
            ColecaoOrchestrator job = new ColecaoOrchestrator()
            {
                SourceProvider = new ColecaoCoreSource(configprovider),
                DestinationProvider = new ColecaoDestino(configprovider),
                FinishDestination = new ColecaoFinish(configprovider)
            };
            return job.Synchronize();
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Wires the CondicaoPagamento providers into CondicaoPagamentoOrchestrator.
    /// </summary>
    public class CondicaoPagamentoJob : Infra.IBase
    {
        public ServicoIntegracao ServicoConfig { get; set; }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }


        public CondicaoPagamentoJob(ServicoIntegracao service)
        {
            ServicoConfig = service;
        }

        public ServicoIntegracao ConfigService
        {
            get { return ServicoConfig; }
            set { ServicoConfig = value; }
        }

        /// <summary>
        /// Returns the orchestrator's statistics unchanged; exceptions from provider construction
        /// or synchronization pass straight through.
        /// </summary>
        public Infra.SyncOperationStatistics RunAsync(Infra.ConfigProvider configprovider)
        {
            CondicaoPagamentoOrchestrator job = new CondicaoPagamentoOrchestrator()
            {
                SourceProvider = new CondicaoPagamentoCoreSource(configprovider),
                DestinationProvider = new CondicaoPagamentoDestino(configprovider),
                FinishDestination = new CondicaoPagamentoFinish(configprovider)
            };
            return job.Synchronize();
        }
    }
    /// <summary>
    /// Wires the Produto providers into ProdutoOrchestrator.
    /// </summary>
    public class ProdutoJob: Infra.IBase
    {
        public ServicoIntegracao ServicoConfig { get; set; }

        public ProdutoJob(ServicoIntegracao service)
        {
            ServicoConfig = service;
        }
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        public ServicoIntegracao ConfigService
        {
            get { return ServicoConfig; }
            set { ServicoConfig = value; }
        }

        /// <summary>
        /// The locally built orchestrator becomes unreachable once this returns, because the job
        /// keeps no reference to it.
        /// </summary>
        public Infra.SyncOperationStatistics RunAsync(Infra.ConfigProvider configprovider)
        {
            ProdutoOrchestrator job = new ProdutoOrchestrator()
            {
                SourceProvider = new ProdutoCoreSource(configprovider),
                DestinationProvider = new ProdutoDestino(configprovider),
                FinishDestination = new ProdutoFinish(configprovider)
            };
            return job.Synchronize();
        }
    }

    /// <summary>
    /// Wires the Contato providers into ContatoOrchestrator.
    /// </summary>
    public class ContatoJob : Infra.IBase
    {

        public ServicoIntegracao ServicoConfig { get; set; }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
        public ContatoJob(ServicoIntegracao service)
        {
            ServicoConfig = service;
        }

        public ServicoIntegracao ConfigService
        {
            get { return ServicoConfig; }
            set { ServicoConfig = value; }
        }

        public Infra.SyncOperationStatistics RunAsync(Infra.ConfigProvider configprovider)
        {
            ContatoOrchestrator job = new ContatoOrchestrator()
            {
                SourceProvider = new ContatoCoreSource(configprovider),
                DestinationProvider = new ContatoDestino(configprovider),
                FinishDestination = new ContatoFinish(configprovider)
            };
            return job.Synchronize();
        }
    }

    /// <summary>
    /// Wires the TipoProduto providers into TipoProdutoOrchestrator.
    /// </summary>
    public class TipoProdutoJob : Infra.IBase
    {
        public ServicoIntegracao ServicoConfig { get; set; }

        public TipoProdutoJob(ServicoIntegracao service)
        {
            ServicoConfig = service;
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        public ServicoIntegracao ConfigService
        {
            get { return ServicoConfig; }
            set { ServicoConfig = value; }
        }

        public Infra.SyncOperationStatistics RunAsync(Infra.ConfigProvider configprovider)
        {
            TipoProdutoOrchestrator job = new TipoProdutoOrchestrator()
            {
                SourceProvider = new TipoProdutoCoreSource(configprovider),
                DestinationProvider = new TipoProdutoDestino(configprovider),
                FinishDestination = new TipoProdutoFinish(configprovider)
            };
            return job.Synchronize();
        }


    }

    /// <summary>
    /// Wires the Vendedor providers into VendedorOrchestrator, following the same construct, wire
    /// and synchronize sequence as every job in this file.
    /// </summary>
    public class VendedorJob : Infra.IBase
    {
        public ServicoIntegracao ServicoConfig { get; set; }

        public VendedorJob(ServicoIntegracao service)
        {
            ServicoConfig = service;
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        public ServicoIntegracao ConfigService
        {
            get { return ServicoConfig; }
            set { ServicoConfig = value; }
        }

        /// <summary>
        /// As in the other jobs, the three providers are created from configprovider in source,
        /// destination, finish order before Synchronize is invoked.
        /// </summary>
        public Infra.SyncOperationStatistics RunAsync(Infra.ConfigProvider configprovider)
        {
            VendedorOrchestrator job = new VendedorOrchestrator()
            {
                SourceProvider = new VendedorCoreSource(configprovider),
                DestinationProvider = new VendedorDestino(configprovider),
                FinishDestination = new VendedorFinish(configprovider)
            };
            return job.Synchronize();
        }
    }
}
