/*
 * Runs one ClassificacaoTributariaIBSCBS synchronization. It hands a source, a destination and a
 * finish provider, all built from the caller's ConfigProvider, to an orchestrator and returns the
 * statistics its Synchronize call produces.
 */
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using ralmelio.entities;
using ralmelio.services.service.Infra;
using ralmelio.services.service.Providers;
namespace ralmelio.services.service.Jobs
{
    public class ClassificacaoTributariaIBSCBSJob : IBase
    {
        public ServicoIntegracao ServicoConfig { get; set; }
        public ClassificacaoTributariaIBSCBSJob(ServicoIntegracao service)
        {
            this.ServicoConfig = service;
        }
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Alias for ServicoConfig: reading or writing either property touches the same stored
        /// value.
        /// </summary>
        public ServicoIntegracao ConfigService
        {
            get { return this.ServicoConfig; }
            set { this.ServicoConfig = value; }
        }
        public SyncOperationStatistics RunAsync(ConfigProvider configprovider)
        {
            // A fresh orchestrator is created on every call, so the job keeps no run state between
            // calls.
            var _orchestrator = new ClassificacaoTributariaIBSCBSOrchestrator
            {
                SourceProvider = new ClassificacaoTributariaIBSCBSCoreSource(configprovider),
                DestinationProvider = new ClassificacaoTributariaIBSCBSDestino(configprovider),
                FinishDestination = new ClassificacaoTributariaIBSCBSFinish(configprovider)
            };
            return _orchestrator.Synchronize();
        }
    }
}
