using ralmelio.entities;
using System;
using System.Net.Http;

namespace ralmelio.services.service.Infra
{
    //STATUS DO ORQUESTRADOR
    public enum SyncOrchestratorState
    {
        /// <summary>
        /// Ready is the default value of this enum.
        /// </summary>
        Ready,
        Uploading,
        Downloading,
        UploadingAndDownloading,
        Canceling,
        Canceled
    }

    /// <summary>
    /// Success is the default value, so an unassigned SaveStatus reads as Success.
    /// </summary>
    public enum SaveStatus { Success, Fail }

    public enum SyncDirectionOrder
    {
        /// <summary>
        /// Efetua um Backup, onde todos os dados primeirante serão enviados ao Core
        /// </summary>
        SourceToDest,
        /// <summary>
        /// Efetua uma restauração, onde a origem será o Core e o destino o Cliente
        /// </summary>
        DestToSource
    }
    public enum ConflictResolutionPolicy
    {
        /// <summary>
        /// When conflict, source always win and destination lose
        /// </summary>
        SourceWins,

        /// <summary>
        /// When conflict, destination always win and source lose
        /// </summary>
        DestinationWins
    }

    public interface IBase
    {
        void Dispose();
        ServicoIntegracao ConfigService { get; set; }
        /// <summary>
        /// Despite the name, returns statistics synchronously.
        /// </summary>
        SyncOperationStatistics RunAsync(ConfigProvider configprovider);
    }
    public class Base
    {

        /// <summary>
        /// Pairs a service with its Guid; neither argument is checked for null or empty.
        /// </summary>
        public Base(IBase _Service, Guid _id)
        {
            Service = _Service;
            Id = _id;
        }
        public IBase Service { get; set; }
        public Guid Id { get; set; }
    }
}
